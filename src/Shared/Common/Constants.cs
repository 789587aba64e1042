/*
 * Fixed strings that the shared services build requests from: the default backend endpoint, the
 * app token, the method names put into Request.Method, and links to web pages.
 */
namespace ZalneNex.Shared.Common
{
    /// <summary>
    /// Backend URL, app token and the method names sent in every API request.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// ApiService uses this only when the environment variable ZALNENEX_API_URL is unset;
        /// HeadRequest also rewrites links on this host to the backend in use.
        /// </summary>
        public const string ApiUrl = "https://api.zalnenex.de/rpc";
        /// <summary>
        /// Sent in the request body of both the login call and the token refresh call, not as a
        /// header.
        /// </summary>
        public const string AppToken = "zn-app-4f2a9c";
        public const string ForgotPasswordUrl = "https://www.zalnenex.de/passwort-vergessen";

        /// <summary>
        /// Each value becomes the method field of a Request posted to the single API endpoint.
        /// </summary>
        public const string METHOD_FIND_LOCATIONS = "locations.find";
        public const string METHOD_FIND_SUPPLIERS = "suppliers.find";
        public const string METHOD_FIND_PROMO = "promotions.find";
        public const string METHOD_FIND_NEWS = "news.find";
        public const string METHOD_FIND_PAGE_BY_SLUG = "pages.findBySlug";
        public const string METHOD_FIND_VIDEOS = "videos.find";
        public const string METHOD_SHOP_GET_URI = "shop.getUri";
        public const string METHOD_FIND_ARTICLE_BY_NUMBER = "articles.findByNumber";
        public const string METHOD_APOOINTMENT_REQUEST = "appointments.request";
        public const string METHOD_NAVIGATION_GEOCODE_ADDRESS = "navigation.geocodeAddress";
        public const string METHOD_NAVIGATION_TRAVEL_TIME_DISTANCE = "navigation.travelTimeDistance";
        public const string METHOD_ACCESS_TOKEN = "auth.accessToken";
        public const string METHOD_REFRESH_TOKEN = "auth.refreshToken";
        public const string METHOD_USER_INFO = "user.info";
        public const string METHOD_USER_LINKS = "user.links";
        public const string PriceListUrl = "https://www.zalnenex.de/preisliste";
        public const string HeatingUrl = "https://www.zalnenex.de/heizungsfinder";
        public const string ForumUrl = "https://forum.zalnenex.de/handwerk";
    }
}
