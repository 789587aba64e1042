/*
 * Loads one content page for a given Slug from the data service and exposes it as SlugPage, which
 * raises a change notification once the await in Load completes.
 */
using System;
using System.Threading.Tasks;
using ZalneNex.Shared.Models;
using ZalneNex.Shared.Services;

namespace ZalneNex.Shared.ViewModels
{
    public class SlugViewModel : RfBaseViewModel
    {
        Page slugPage;

        public async Task Load(Slug page)
        {
            SlugPage = await ServiceLocator.GetService<DataService>().GetSlugPage(page);
        }

        public Page SlugPage
        {
            get
            {
                return slugPage;
            }
            set
            {
                SetProperty(ref slugPage, value);
            }
        }

    }
}
