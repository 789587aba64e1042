using System.IO;
using System.Threading.Tasks;
using Xunit;
using ZalneNex.Shared.Services;

namespace ZalneNex.Tests
{
	public class BuildTests
	{
		[Fact]
		public async Task DataServiceFallsBackFromTheDeviceCacheToTheBundledData()
		{
			TestApp.Services(backend: false);
			File.WriteAllText(Path.Combine(TestApp.Home, "suppliers.json"), "{\"result\":{\"data\":[{\"uid\":1,\"title\":\"Nur im Cache\"}]}}");
			var data = ServiceLocator.GetService<DataService>();
			await data.RefreshData(true);

			Assert.Equal(8, (await data.GetLocations()).Count);
			Assert.Equal("Nur im Cache", Assert.Single(await data.GetSuppliers()).Title);
		}
	}
}
