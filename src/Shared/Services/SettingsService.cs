/*
 * Stores app settings in the cross-platform settings store, each property under its own key with a
 * default for when it is unset. Objects such as the tokens are stored as JSON strings through
 * GetJsonObject and SetJsonObject. Link getters return a stored URL only while AuthService reports
 * a login, and fall back to built-in defaults otherwise. Initialize must run before any property
 * is used, because the store and AuthService are fetched there; AuthService must already be
 * registered in the ServiceLocator by then.
 */
using System;
using Newtonsoft.Json;
using ZalneNex.Shared.Common;
using ZalneNex.Shared.Models;
using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace ZalneNex.Shared.Services
{
    public class SettingsService : IServiceBase
    {
        private ISettings appSettings;
        private AuthService authsvc;

        /// <summary>
        /// These defaults are returned by the link getters when the user is logged out or nothing
        /// is stored.
        /// </summary>
        private const string defaultShopUrl = "https://shop.example/a/login.html";
        private const string defaultShopUrlPad = "https://shop.example/FIS(bD1kZSZjPTAwMQ==)/FISESALES/login.htm?s_guid=00163E6F202D1ED6A2F65FEC03F6E48F7.9549638531170785E-01";
        private const string defaultFilterFinderUrl = "http://filter.example/";
        private const string defaultDealsUrl = "http://deals.example/login";
        private const string realityMobileUrl = "examplerealitymobile://";

        #region "Init"

        public void Initialize()
        {
            this.appSettings = CrossSettings.Current;
            this.authsvc = ServiceLocator.GetService<AuthService>();
            // A password saved in plain text by an earlier version is removed from the store.
            this.appSettings.AddOrUpdateValue<string>("pwd", null);
        }

        #endregion

        #region "General settings"

        public bool IsTablet
        {
            get => this.appSettings.GetValueOrDefault("isTab", false);
            set => this.appSettings.AddOrUpdateValue("isTab", value);
        }

        public AccessTokenRespone Tokens
        {
            // Each read deserializes a new object, so changing the returned object is not saved
            // until it is assigned back. Returns null when nothing is stored.
            get => this.GetJsonObject<AccessTokenRespone>("tokens");
            set => this.SetJsonObject("tokens", value);
        }

        public string UserInfoJson
        {
            get => this.appSettings.GetValueOrDefault("userInfo", string.Empty);
            set => this.appSettings.AddOrUpdateValue("userInfo", value);
        }

        public DateTime LastRefresh
        {
            // DateTime.MinValue means no refresh has been stored.
            get => this.appSettings.GetValueOrDefault("lastRefresh", DateTime.MinValue);
            set => this.appSettings.AddOrUpdateValue("lastRefresh", value);
        }

        public string DebugId
        {
            get
            {
                string debugId = this.appSettings.GetValueOrDefault("debugId", string.Empty);
                if (string.IsNullOrEmpty(debugId))
                {
                    // Created on first read as 32 hex digits without hyphens ("N" format) and
                    // stored, so later reads and launches return the same id.
                    debugId = Guid.NewGuid().ToString("N");
                    this.appSettings.AddOrUpdateValue("debugId", debugId);
                }
                return debugId;
            }
        }

		public bool AppLaunched
		{
            get => this.appSettings.GetValueOrDefault("launched", false);
            set => this.appSettings.AddOrUpdateValue("launched", value);
        }

        #endregion

        #region "User"

        public bool IsLoggedIn
        {
            // This is only the stored flag; the link getters ask AuthService.IsLoggedIn instead.
            get => this.appSettings.GetValueOrDefault("login", false);
            set => this.appSettings.AddOrUpdateValue("login", value);
        }

        public string UserMail
        {
            get => this.appSettings.GetValueOrDefault("umail", string.Empty);
            set => this.appSettings.AddOrUpdateValue("umail", value);
        }

        public string UserNumber
        {
            get => this.appSettings.GetValueOrDefault("unumber", string.Empty);
            set => this.appSettings.AddOrUpdateValue("unumber", value);
        }

        public string UserCompany
        {
            get => this.appSettings.GetValueOrDefault("ucompany", string.Empty);
            set => this.appSettings.AddOrUpdateValue("ucompany", value);
        }

        public string Username
        {
            get => this.appSettings.GetValueOrDefault("uname", string.Empty);
            set => this.appSettings.AddOrUpdateValue("uname", value);
        }

        /// <summary>
        /// Held for this run only and never written to the settings store; the saved tokens keep
        /// the user signed in.
        /// </summary>
        public string Password { get; set; } = string.Empty;

        #endregion

        #region "Settings-Scrreen"
        public bool GATrackingEnabled
        {
            // The key is the property name taken through nameof, so renaming the property changes
            // the key and drops the stored value. The default is true.
            get => this.appSettings.GetValueOrDefault(nameof(this.GATrackingEnabled), true);
            set => this.appSettings.AddOrUpdateValue(nameof(this.GATrackingEnabled), value);
        }

        public bool GATracking_AcceptedLocationTracking
        {
            get => this.appSettings.GetValueOrDefault(nameof(this.GATracking_AcceptedLocationTracking), false);
            set => this.appSettings.AddOrUpdateValue(nameof(this.GATracking_AcceptedLocationTracking), value);
        }
        #endregion "Settings-Scrreen"

        #region "Links"

        public string ShopUrl
        {
            get
            {
                var uri = this.appSettings.GetValueOrDefault("shopUri", string.Empty);
                // For example, a stored shopUri is ignored while logged out and defaultShopUrl is
                // returned. The default is also returned when logged in with nothing stored.
                if (this.authsvc.IsLoggedIn && !string.IsNullOrEmpty(uri))
                {
                    return uri;
                }
                return SettingsService.defaultShopUrl;
            }
            set => this.appSettings.AddOrUpdateValue("shopUri", value);
        }

        public string ShopUrlPad
        {
            get
            {
                var uri = this.appSettings.GetValueOrDefault("shopUriPad", string.Empty);
                if (this.authsvc.IsLoggedIn && !string.IsNullOrEmpty(uri))
                {
                    return uri;
                }
                return SettingsService.defaultShopUrlPad;
            }
            set => this.appSettings.AddOrUpdateValue("shopUriPad", value);
        }

        public string FilterFinderUrl
        {
            get
            {
                var uri = this.appSettings.GetValueOrDefault("filterFinderUrl", string.Empty);
                if (this.authsvc.IsLoggedIn && !string.IsNullOrEmpty(uri))
                {
                    return uri;
                }
                return SettingsService.defaultFilterFinderUrl;
            }
            set => this.appSettings.AddOrUpdateValue("filterFinderUrl", value);
        }

        public string DealsUrl
        {
            get
            {
                var uri = this.appSettings.GetValueOrDefault("dealsUrl", string.Empty);
                if (this.authsvc.IsLoggedIn && !string.IsNullOrEmpty(uri))
                {
                    return uri;
                }
                return SettingsService.defaultDealsUrl;
            }
            set => this.appSettings.AddOrUpdateValue("dealsUrl", value);
        }

        public string ProFinderUrl
        {
            get
            {
                var uri = this.appSettings.GetValueOrDefault("proFindUrl", string.Empty);
                if (this.authsvc.IsLoggedIn && !string.IsNullOrEmpty(uri))
                {
                    return uri;
                }
                // Unlike the other links, there is no default URL, so the result is an empty
                // string when logged out or unset.
                return string.Empty;
            }
            set => this.appSettings.AddOrUpdateValue("proFindUrl", value);
        }

        public string RealityMobileUrl
        {
            // A constant with no setter; it is never read from or written to the store.
            get => SettingsService.realityMobileUrl;
        }

        #endregion

        #region "Push Notifications"

        public bool TrackingEnabled
        {
            // This is the flag AndroidTrackingService checks before each screen hit. It uses a
            // different key from GATrackingEnabled, and its default is true.
            get => this.appSettings.GetValueOrDefault("trackingEnabled", true);
            set => this.appSettings.AddOrUpdateValue("trackingEnabled", value);
        }

        public bool PushEnabled
        {
            get => this.appSettings.GetValueOrDefault("pushEnabled", true);
            set => this.appSettings.AddOrUpdateValue("pushEnabled", value);
        }

        #endregion

        #region "serialized Object Support"

        public T GetJsonObject<T>(string key)
        {
            // A missing key reads as an empty string and yields default(T), which is null for
            // class types.
            var jsonStr = this.appSettings.GetValueOrDefault(key, string.Empty);
            if (!string.IsNullOrEmpty(jsonStr))
            {
                return JsonConvert.DeserializeObject<T>(jsonStr);
            }
            return default(T);
        }

        public void SetJsonObject(string key, object objToSerialize)
        {
            // A null object is stored as the JSON text "null", which GetJsonObject reads back as
            // null for class types.
            var jsonStr = JsonConvert.SerializeObject(objToSerialize);
            this.appSettings.AddOrUpdateValue(key, jsonStr);
        }

        #endregion
    }
}
