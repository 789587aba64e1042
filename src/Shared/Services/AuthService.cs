using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.Services
{
    /// <summary>
    /// Signs the user in and out against the backend; tokens, login state and the user's links are
    /// kept in SettingsService.
    /// </summary>
    public class AuthService : IServiceBase
    {
        ApiService api;
        SettingsService settings;

        public event Action<bool> OnLoginStatusChanged;

        public void Initialize()
        {
            api = ServiceLocator.GetService<ApiService>();
            settings = ServiceLocator.GetService<SettingsService>();
        }

        public bool IsLoggedIn => settings.IsLoggedIn;

        /// <summary>
        /// A refused login leaves the user signed out and raises no event.
        /// </summary>
        public async Task Login(string username, string password)
        {
            var req = new Request<AccessTokenRequest>(Constants.METHOD_ACCESS_TOKEN, new AccessTokenRequest(Constants.AppToken, username, password));
            var tokens = await api.Load<AccessTokenRespone>(req.ToJson(), false);
            if (tokens == null || string.IsNullOrEmpty(tokens.AccessToken))
            {
                return;
            }
            settings.Tokens = tokens;
            settings.IsLoggedIn = true;
            await LoadLinks();
            OnLoginStatusChanged?.Invoke(true);
        }

        public void Logout()
        {
            settings.IsLoggedIn = false;
            settings.Tokens = null;
            settings.UserInfoJson = string.Empty;
            OnLoginStatusChanged?.Invoke(false);
        }

        /// <summary>
        /// The signed-in user's data, also kept as JSON in SettingsService.UserInfoJson; null when
        /// signed out or the backend gives nothing.
        /// </summary>
        public async Task<UserData> GetCurrentUserInfo()
        {
            if (!IsLoggedIn)
            {
                return null;
            }
            var req = new Request<object>(Constants.METHOD_USER_INFO, new object());
            var user = await api.Load<UserData>(req.ToJson(), true);
            if (user != null)
            {
                settings.UserInfoJson = JsonConvert.SerializeObject(user);
            }
            return user;
        }

        async Task LoadLinks()
        {
            var req = new Request<LinkRequest>(Constants.METHOD_USER_LINKS, new LinkRequest());
            var response = await api.Load<LinkResponse>(req.ToJson(), true) ?? LinkResponse.CreateDefault();
            foreach (var link in response.Links)
            {
                switch (link.Slug)
                {
                    case "shop": settings.ShopUrl = link.Uri; break;
                    case "shop-pad": settings.ShopUrlPad = link.Uri; break;
                    case "filter-finder": settings.FilterFinderUrl = link.Uri; break;
                    case "deals": settings.DealsUrl = link.Uri; break;
                    case "pro-finder": settings.ProFinderUrl = link.Uri; break;
                }
            }
        }
    }
}
