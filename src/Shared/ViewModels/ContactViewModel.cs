/*
 * Loads the clerk assigned to the signed-in user for the contact settings screen; if no user info
 * comes back, Contact stays null.
 */
using System;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;
using System.Threading.Tasks;

namespace ZalneNex.Shared.ViewModels
{
    public class ContactViewModel : RfBaseViewModel
    {
        private Clerk contact;
        private AuthService authsvc = ServiceLocator.GetService<AuthService>();

        public async Task Load()
        {
            ServiceLocator.GetService<TrackingService>().TrackScreen(TrackingScreen.EINSTELLUNGEN_ANSPRECHPARTNER);
            var ui = await authsvc.GetCurrentUserInfo();
            Contact = ui?.Clerk;
        }

        public Clerk Contact {
            get => contact;
            set => SetProperty(ref contact, value);
        }

        /// <summary>
        /// Computed from the auth service on each read.
        /// </summary>
        public bool IsLoggedIn => authsvc.IsLoggedIn;
    }
}
