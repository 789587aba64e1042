/*
 * Drives the appointment inquiry form through the simulated device and checks what reaches the
 * backend. The three screen tests start the app, fill the customer fields, tap send and read the
 * screen text. After a successful send they parse the last entry of TestApp.BackendOutput. They
 * count that output before sending and wait for it to grow, so an earlier entry is never taken for
 * this request. The last test skips the screens: it feeds a named pipe to the presenter's private
 * encoder through reflection, using PipeView as a stub view.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using StbImageWriteSharp;
using Xunit;
using ZalneNex.Droid.Source.UI.Appointment.Inquiry;

namespace ZalneNex.Tests
{
	public class AppointmentTests
	{
		[Fact]
		public void AFilledFormWithOneAttachmentReachesTheBackend()
		{
			// A 64 by 48 RGB buffer of zeros, 9216 bytes, is written as a real JPEG at quality 90,
			// so the attachment is a valid image with a .jpg name.
			var jpg = Path.Combine(Directory.CreateTempSubdirectory("zalnenex").FullName, "bad.jpg");
			using (var f = File.Create(jpg))
				new ImageWriter().WriteJpg(new byte[64 * 48 * 3], 64, 48, ColorComponents.RedGreenBlue, f, 90);
			TestApp.Start();
			Device.Tap("main_appointment");
			foreach (var (id, text) in new[] { ("endCustomerFirstNameText", "Erika"), ("endCustomerLastNameText", "Muster"), ("endCustomerPhoneText", "0221 123456"),
				("endCustomerEmailText", "erika@example.de"), ("customerNumberText", "100234"), ("companyText", "Bad GmbH") })
				Device.Type(id, text);
			// The guest bathroom is ticked before the main one, yet the request lists "Hauptbad,
			// Gäste-WC", so the interests keep a fixed order rather than tap order.
			Device.Tap("guestBathroomCheckBox");
			Device.Tap("mainBathroomCheckBox");
			Device.Tap("attachFileBtn");
			Device.ChooserResult(jpg);
			Assert.Contains("attachmentLabel: bad.jpg", TestApp.Screen());
			var sent = TestApp.BackendOutput.Count;
			Device.Tap("sendBtn");
			// The send runs asynchronously; waiting up to 20 seconds for any dialog covers both
			// success and failure before the screen is read.
			Device.WaitFor(() => Device.Dialog != null, 20000);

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

		[Fact]
		public void TheAttachmentLimitsTheBathCentreAndTheDayShapeTheRequest()
		{
			var dir = Directory.CreateTempSubdirectory("zalnenex").FullName;
			// Each file gets its size from SetLength with mb shifted left by 20 bits: 15 gives
			// 15,728,640 bytes and 6 gives 6,291,456, the size the request reports for the data.
			string Sized(string name, int mb) { var path = Path.Combine(dir, name); using (var f = File.Create(path)) f.SetLength(mb << 20); return path; }
			TestApp.Start();
			Device.Tap("main_appointment");
			Fill();
			Device.Tap("locationContainer");
			// Picking the second location sets the header to Dortmund and the sent locationType to
			// 1031; the first test leaves the default, which sends 1011.
			Device.Tap("title_view", 1);
			Device.Tap("dateContainer");
			// A past date is refused: the field still shows today afterwards.
			Device.PickDate(2020, 3, 5);
			Assert.Contains("dateText: " + DateTime.Today.ToString("dd.MM.yyyy"), TestApp.Screen());
			Device.Tap("dateContainer");
			Device.PickDate(DateTime.Today.Year + 1, 3, 5);
			foreach (var (name, mb) in new[] { ("plan.pdf", 15), ("angebot.pdf", 6) })
			{
				Device.Tap("attachFileBtn");
				Device.ChooserResult(Sized(name, mb));
			}
			// 15 MB plus 6 MB makes 21 MB, over the 20 MB cap, so the second file is refused with
			// this dialog.
			Assert.Contains("[dialog] Fehler Die Größe der Anhänge darf 20 MB nicht überschreiten.", TestApp.Screen());
			Device.PressDialogButton("positive");
			var sent = TestApp.BackendOutput.Count;
			Device.Tap("sendBtn");
			// The remaining 15 MB file is over 10 MB, so sending first asks for confirmation;
			// answering Nein sends nothing, as the unchanged count below shows.
			Assert.Contains("[dialog] Die ausgewählten Anhänge sind über 10 MB groß", TestApp.Screen());
			Device.PressDialogButton("Nein");
			// Tapping the label removes plan.pdf, which leaves room for the 6 MB file; the single
			// attachment in the request proves the removal.
			Device.Tap("attachmentLabel");
			Device.Tap("attachFileBtn");
			Device.ChooserResult(Path.Combine(dir, "angebot.pdf"));
			Assert.Matches("header: TERMINANFRAGE DORTMUND\n(.*\n)*attachmentLabel: angebot.pdf\nattachmentSize: 6 MB\nattachFileBtn", TestApp.Screen());
			Assert.Equal(sent, TestApp.BackendOutput.Count);
			Device.Tap("sendBtn");
			Device.WaitFor(() => Device.Dialog != null, 20000);

			Assert.Contains("[dialog] Die Anfrage wurde erfolgreich gesendet", TestApp.Screen());
			Assert.True(SpinWait.SpinUntil(() => TestApp.BackendOutput.Count > sent, 5000));
			var request = JsonNode.Parse(TestApp.BackendOutput.Last())["request"];
			Assert.Equal(1031, (int)request["locationType"]);
			Assert.StartsWith((DateTime.Today.Year + 1) + "-03-05T00:00:00", (string)request["preferredDate"]);
			Assert.Equal("<6291456 bytes base64>", (string)Assert.Single(request["attachments"].AsArray())["data"]);
		}

		[Fact]
		public void ACopyNeedsTheSendersEmailAndAnOfflineOrFailedSendKeepsTheInput()
		{
			// With the backend off every send fails, which lets the loop check that a failed send
			// keeps the form as typed.
			TestApp.Start(backend: false);
			Device.Tap("main_appointment");
			Fill();
			Device.Tap("sendCopyCheckBox");
			Device.Tap("sendBtn");
			// Ticking sendCopyCheckBox makes emailText required, and validation stops the send
			// before any dialog.
			Assert.Contains("!Erforderliches Feld\n  emailText", TestApp.Screen());
			Assert.Null(Device.Dialog);
			Device.Type("emailText", "info@bad-gmbh.de");
			Device.Connected = false;
			Device.Tap("sendBtn");
			Assert.Contains("[dialog] Keine Internetverbindung", TestApp.Screen());
			Device.PressDialogButton("positive");
			Device.Connected = true;
			// Two rounds show that after a failure the form stays usable for another attempt.
			for (var i = 0; i < 2; i++)
			{
				Device.Tap("sendBtn");
				var screen = TestApp.Screen();
				Assert.Contains("[dialog] Fehler Beim senden der Anfrage ist ein Fehler aufgetreten", screen);
				Assert.Contains("endCustomerFirstNameText: [Erika]", screen);
				Assert.Contains("emailText: [info@bad-gmbh.de]", screen);
				Assert.Contains("sendCopyCheckBox: [x]", screen);
				Assert.DoesNotContain("Anfrage wird gesendet", screen);
				Device.PressDialogButton("positive");
			}
		}

		[Fact]
		public async Task AnAttachmentThatArrivesInPiecesIsEncodedWhole()
		{
			TestApp.Services();
			var pipe = Path.Combine(Directory.CreateTempSubdirectory("zalnenex").FullName, "plan.pdf");
			// mkfifo returns 0 on success; opening a FIFO for writing blocks until a reader opens
			// it, so the writer runs on its own task.
			Assert.Equal(0, mkfifo(pipe, 0x180));
			// Byte values run from 1 to 251 and repeat every 251 bytes, so a piece that is
			// dropped, repeated or misplaced changes the decoded array.
			var data = Enumerable.Range(0, 300000).Select(i => (byte)(i % 251 + 1)).ToArray();
			_ = Task.Run(() => File.WriteAllBytes(pipe, data));
			var presenter = new AppointmentInquiryPresenter();
			presenter.OnViewAttached(new PipeView(), true);
			var encode = typeof(AppointmentInquiryPresenter).GetMethod("EncodeAttachmentToBase64", BindingFlags.NonPublic | BindingFlags.Instance);
			// The attachment points at the pipe through a file URI and declares the full 300,000
			// bytes the writer delivers.
			var attachment = new AttachmentModel { Path = Android.Net.Uri.FromFile(new Java.IO.File(pipe)).ToString(), SizeInBytes = data.Length };
			Assert.Equal(data, Convert.FromBase64String(await (Task<string>)encode.Invoke(presenter, new object[] { attachment })));
		}

		/// <summary>Makes a named pipe; it hands its content out in pieces of at most its capacity, as a content provider's pipe does.</summary>
		[DllImport("libc", SetLastError = true)]
		private static extern int mkfifo(string path, uint mode);

		/// <summary>
		/// Stub view whose only working member, GetContentResolver, gives the presenter a resolver.
		/// </summary>
		private sealed class PipeView : IViewContract
		{
			public void SetInquiryModel(InquiryModel model) { }
			public ContentResolver GetContentResolver() => new ContentResolver();
			public void ShowSuccessOverlay() { }
			public void ShowErrorOverlay() { }
			public void ShowNoInternetError() { }
			public void ShowLoadingOverlay() { }
		}

		private static void Fill()
		{
			foreach (var (id, text) in new[] { ("endCustomerFirstNameText", "Erika"), ("endCustomerLastNameText", "Muster"), ("endCustomerPhoneText", "0221 123456"),
				("endCustomerEmailText", "erika@example.de"), ("customerNumberText", "100234"), ("companyText", "Bad GmbH") })
				Device.Type(id, text);
		}
	}
}
