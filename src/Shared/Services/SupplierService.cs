/*
 * Loads the supplier list, first from a cached JSON file and then from the API. The API result is
 * kept when there is one, otherwise the cached one. Initialize must run before Load so the
 * ApiService and FileService are fetched from the ServiceLocator.
 */
using Newtonsoft.Json;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalneNex.Shared.Services
{
    public class SupplierService : IServiceBase
    {
        ApiService api;
        FileService file;

        string cacheFile = "suppliers.json";

        SupplierResponse response = null;
        List<Supplier> suppliers = new List<Supplier>();

        public void Initialize()
        {
            this.api = ServiceLocator.GetService<ApiService>();
            this.file = ServiceLocator.GetService<FileService>();
        }

        public async Task Load()
        {
            if (this.file.FileExists(cacheFile))
            {
                string data = await this.file.ReadFile(cacheFile);
                // The cached response is replaced by the API result below; when the API returns
                // null, the cached response is kept.
                this.response = JsonConvert.DeserializeObject<Response<SupplierResponse>>(data)?.Result;
            }

            var req = new Request<SupplierRequest>(Constants.METHOD_FIND_SUPPLIERS, new SupplierRequest());
            response = await this.api.Load<SupplierResponse>(req.ToJson(), true) ?? response;

            // If neither the cache nor the API yields a response, suppliers keeps its previous
            // value, which starts as an empty list.
            if (response != null)
            {
                this.suppliers = response.Suppliers;
            }
        }
    }
}
