using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.Services
{
    /// <summary>
    /// Posts Request&lt;T&gt; JSON to the backend's one URL and reads the Response&lt;T&gt; envelope.
    /// The URL is Constants.ApiUrl unless the environment variable ZALNENEX_API_URL is set.
    /// </summary>
    public class ApiService : IServiceBase
    {
        static readonly HttpClient client = new HttpClient();
        static Task<AccessTokenRespone> renewal;

        string url;
        SettingsService settings;

        public void Initialize()
        {
            url = Environment.GetEnvironmentVariable("ZALNENEX_API_URL") ?? Constants.ApiUrl;
            settings = ServiceLocator.GetService<SettingsService>();
        }

        /// <summary>
        /// Returns the response text, or an empty string on any failure, a refused call (null result)
        /// included. With withToken the signed-in user's access token goes along as a Bearer header.
        /// </summary>
        public async Task<string> LoadString(string json, bool withToken)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
                var token = withToken ? await GetAccessToken() : null;
                if (token != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
                using (var response = await client.SendAsync(request))
                {
                    var text = response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : string.Empty;
                    return text != string.Empty && JsonConvert.DeserializeObject<Response<object>>(text).Result != null ? text : string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The whole envelope, or null when the call failed or its answer is no envelope.
        /// </summary>
        public async Task<Response<T>> LoadResponse<T>(string json, bool withToken)
        {
            var text = await LoadString(json, withToken);
            try
            {
                return string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<Response<T>>(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<T> Load<T>(string json, bool withToken)
        {
            var response = await LoadResponse<T>(json, withToken);
            return response != null ? response.Result : default(T);
        }

        /// <summary>
        /// The status code of a HEAD request; ServiceUnavailable when no answer came. A link on the
        /// backend's host (Constants.ApiUrl) is asked of the backend in use.
        /// </summary>
        public async Task<HttpStatusCode> HeadRequest(string url)
        {
            try
            {
                url = url.Replace(new Uri(Constants.ApiUrl).GetLeftPart(UriPartial.Authority), new Uri(this.url).GetLeftPart(UriPartial.Authority));
                using (var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, url)))
                {
                    return response.StatusCode;
                }
            }
            catch (Exception)
            {
                return HttpStatusCode.ServiceUnavailable;
            }
        }

        /// <summary>
        /// Null when signed out; an expired access token is first renewed with the refresh token,
        /// and null is returned when that fails. Calls that find it expired while a renewal is
        /// under way wait for that renewal instead of sending the refresh token again.
        /// </summary>
        async Task<string> GetAccessToken()
        {
            var tokens = settings.Tokens;
            if (!ServiceLocator.GetService<AuthService>().IsLoggedIn || tokens == null)
            {
                return null;
            }
            if (!tokens.IsAccessTokenValid())
            {
                var mine = new TaskCompletionSource<AccessTokenRespone>();
                var running = Interlocked.CompareExchange(ref renewal, mine.Task, null);
                if (running == null)
                {
                    tokens = settings.Tokens;
                    if (tokens != null && !tokens.IsAccessTokenValid())
                    {
                        var req = new Request<AccessTokenRefreshRequest>(Constants.METHOD_REFRESH_TOKEN, new AccessTokenRefreshRequest(Constants.AppToken, tokens.RefreshToken));
                        tokens = await Load<AccessTokenRespone>(req.ToJson(), false);
                        if (tokens != null && !string.IsNullOrEmpty(tokens.AccessToken))
                        {
                            settings.Tokens = tokens;
                        }
                    }
                    renewal = null;
                    mine.SetResult(tokens);
                }
                tokens = await (running ?? mine.Task);
                if (tokens == null || string.IsNullOrEmpty(tokens.AccessToken))
                {
                    return null;
                }
            }
            return tokens.AccessToken;
        }
    }
}
