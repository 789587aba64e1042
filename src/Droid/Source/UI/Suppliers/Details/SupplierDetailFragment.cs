/*
 * Shows one supplier's hotlines and notes in a RecyclerView. It uses the two-column adapter when
 * the isTablet resource is true and the single-column one otherwise. GetInstance stores the
 * supplier UID in the arguments. OnCreateView reads the UID back, loads the supplier from
 * DataService, fills the adapter, and turns its email and phone taps into send-mail and dial
 * intents.
 */
using System;
using Android.OS;
using ZalneNex.Droid.Source.UI.Base.Fragments;
using ZalneNex.Droid.Source.UI.Base.Presenters;
using Android.Support.V7.Widget;
using Android.Views;
using ZalneNex.Shared.Services;
using ZalneNex.Shared.Models;
using ZalneNex.Droid.Source.UI.Suppliers.Details.View;
using Android.Widget;

namespace ZalneNex.Droid.Source.UI.Suppliers.Details
{
    public class SupplierDetailFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
    {
        private Supplier supplier;
        private RecyclerView.Adapter adapter;
        private int _supId;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Both adapters implement ISupplierDetailListAdapter, so the rest of the method does
            // not depend on which one is chosen.
            adapter = Resources.GetBoolean(Resource.Boolean.isTablet) ? (RecyclerView.Adapter)new SupplierDetailListTwoColumnsAdapter() : (RecyclerView.Adapter)new SupplierDetailListAdapter();
            var view = inflater.Inflate(Resource.Layout.suppliers_detail_fragment, container, false);
            var title = view.FindViewById<TextView>(Resource.Id.tv_title);

            var dataService = ServiceLocator.GetService<DataService>();

            // Without arguments, or when no supplier matches the id, the list stays empty and the
            // title is left unchanged.
            if (Arguments != null)
            {
                _supId = Arguments.GetInt("_supId");
                supplier = dataService.GetSuppliers(_supId);
                if (supplier != null)
                {
                    if (adapter is ISupplierDetailListAdapter)
                    {
                        var sadapter = adapter as ISupplierDetailListAdapter;
                        sadapter.Initialize(supplier);
                        sadapter.OnEmailSendClickEvent += SupplierAdapter_OnEmailSendClickEvent;
                        sadapter.OnPhoneCallClickEvent += SupplierAdapter_OnPhoneCallClickEvent;
                    }
                    title.Text = supplier.Title;
                }


            }

            // The list is vertical and not reversed in both modes; the two-column adapter builds
            // its columns inside each row instead of through the layout manager.
            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler_view);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
            recyclerView.SetAdapter(adapter);
            return view;
        }

        private void SupplierAdapter_OnPhoneCallClickEvent(object sender, SupplierHotline e)
        {
            try
            {
                // ACTION_DIAL opens the dialer with the first number filled in but does not place
                // the call; any exception here is caught and the tap then does nothing.
                Android.Net.Uri intentUri = Android.Net.Uri.Parse("tel:" + e.PhoneNumbers[0]);
                Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionDial, intentUri);
                StartActivity(intent);
            }
            catch (Exception)
            {
            }
        }

        private void SupplierAdapter_OnEmailSendClickEvent(object sender, SupplierHotline e)
        {
            try
            {
                // Only the first address is passed as recipient; the message/rfc822 type and the
                // chooser let the user pick a mail app.
                Android.Content.Intent emailIntent = new Android.Content.Intent(Android.Content.Intent.ActionSend);
                emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, new[] { e.Emails[0] }); // recipients
                emailIntent.SetType("message/rfc822");
                StartActivity(Android.Content.Intent.CreateChooser(emailIntent, "Send mail..."));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The supplier is passed by UID, not as an object, so OnCreateView looks it up again from
        /// DataService.
        /// </summary>
        public static SupplierDetailFragment GetInstance(Supplier sup)
        {
            var fragment = new SupplierDetailFragment();
            var arguments = new Bundle();
            arguments.PutInt("_supId", sup.UID);
            fragment.Arguments = arguments;
            return fragment;
        }

        /// <summary>
        /// The factory ignores the context it is given.
        /// </summary>
        protected override Func<Android.Content.Context, IPresenterContract<IViewContract>> GetPresenterFactory()
        {
            return appContext =>
            {
                return new SupplierDetailPresenter();
            };
        }

        protected override IViewContract GetPresenterView()
        {
            return this;
        }

        /// <summary>
        /// Returns 0 until OnCreateView has read the arguments.
        /// </summary>
        public int GetSupplierId()
        {
            return _supId;
        }
    }
}
