using Android.Net;

namespace ZalneNex.Shared.Utils
{
    /// <summary>
    /// Answers whether the device has a connected network; Initialize must run first.
    /// </summary>
    public static class NetworkHelper
    {
        static ConnectivityManager connectivity;

        public static void Initialize(ConnectivityManager cm)
        {
            connectivity = cm;
        }

        public static bool Connected()
        {
            return connectivity.ActiveNetworkInfo?.IsConnected ?? false;
        }
    }
}
