using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Android;
using StbImageWriteSharp;
using Xunit;

namespace ZalneNex.Tests
{
	public class AppointmentTests
	{
		[Fact]
		public void AFilledFormWithOneAttachmentReachesTheBackend()
		{
			var jpg = Path.Combine(Directory.CreateTempSubdirectory("zalnenex").FullName, "bad.jpg");
			using (var f = File.Create(jpg))
				new ImageWriter().WriteJpg(new byte[64 * 48 * 3], 64, 48, ColorComponents.RedGreenBlue, f, 90);
			TestApp.Start();
			Device.Tap("main_appointment");
			foreach (var (id, text) in new[] { ("endCustomerFirstNameText", "Erika"), ("endCustomerLastNameText", "Muster"), ("endCustomerPhoneText", "0221 123456"),
				("endCustomerEmailText", "erika@example.de"), ("customerNumberText", "100234"), ("companyText", "Bad GmbH") })
				Device.Type(id, text);
			Device.Tap("guestBathroomCheckBox");
			Device.Tap("mainBathroomCheckBox");
			Device.Tap("attachFileBtn");
			Device.ChooserResult(jpg);
			Assert.Contains("attachmentLabel: bad.jpg", TestApp.Screen());
			var sent = TestApp.BackendOutput.Count;
			Device.Tap("sendBtn");

			Assert.Contains("[dialog] Die Anfrage wurde erfolgreich gesendet", TestApp.Screen());
			Assert.True(SpinWait.SpinUntil(() => TestApp.BackendOutput.Count > sent, 5000));
			var request = JsonNode.Parse(TestApp.BackendOutput.Last())["request"];
			Assert.Equal(1011, (int)request["locationType"]);
			Assert.Equal("Muster", (string)request["client"]["last_name"]);
			Assert.Equal("100234", (string)request["artisan"]["customer_number"]);
			Assert.Equal("Hauptbad, Gäste-WC", (string)request["interests"]);
			Assert.StartsWith(DateTime.Today.ToString("yyyy-MM-dd"), (string)request["preferredDate"]);
			Assert.Equal("image/jpeg", (string)Assert.Single(request["attachments"].AsArray())["mime"]);
		}
	}
}
