using Newtonsoft.Json;

namespace ZalneNex.Shared.Common
{
    /// <summary>
    /// One API call: the method name and its parameters, posted as {"method": ..., "params": ...}.
    /// </summary>
    public class Request<T>
    {
        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("params")]
        public T Params { get; set; }

        public Request(string method, T @params)
        {
            Method = method;
            Params = @params;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// The server's envelope; Result is null when the call was refused or failed.
    /// </summary>
    public class Response<T>
    {
        [JsonProperty("result")]
        public T Result { get; set; }
    }
}
