/*
 * Shows one news item. GetInstance stores the news id in the fragment arguments, and the presenter
 * factory builds a NewsDetailPresenter from that id. SetNews writes into the views looked up in
 * OnCreateView, so it needs the view to exist first.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Square.Picasso;
using ZalneNex.Droid.Source.UI.Base.Fragments;

namespace ZalneNex.Droid.Source.UI.News.Detail
{
	/// <summary>
	/// One news item with title, date, image and its HTML text.
	/// </summary>
	public class NewsDetailFragment : BaseFragment<IPresenterContract<IViewContract>, IViewContract>, IViewContract
	{
		private TextView _title;
		private TextView _date;
		private ImageView _image;
		private TextView _text;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_news_detail, container, false);
			_title = view.FindViewById<TextView>(Resource.Id.newsDetailTitle);
			_date = view.FindViewById<TextView>(Resource.Id.newsDetailDate);
			_image = view.FindViewById<ImageView>(Resource.Id.newsDetailImage);
			_text = view.FindViewById<TextView>(Resource.Id.newsDetailText);
			return view;
		}

		public void SetNews(NewsFeedItemModel item)
		{
			_title.Text = item.Title;
			// Uses a fixed day.month.year pattern with two-digit day and month and a four-digit
			// year.
			_date.Text = item.Date.ToString("dd.MM.yyyy");
			// The item text is HTML and is shown as styled text, not with its tags.
			_text.TextFormatted = Html.FromHtml(item.Text);
			Picasso.With(Context).Load(item.ImageUrl).Into(_image);
		}

		bool IViewContract.IsTablet() => IsTablet();

		public static NewsDetailFragment GetInstance(int newsId)
		{
			var fragment = new NewsDetailFragment();
			var args = new Bundle();
			// The id is kept in the arguments, which Android restores when it recreates the
			// fragment, so the factory still finds it then.
			args.PutInt("_newsId", newsId);
			fragment.Arguments = args;
			return fragment;
		}

		protected override Func<Context, IPresenterContract<IViewContract>> GetPresenterFactory()
		{
			// The context passed in is not used; the presenter gets only the id.
			return appContext => new NewsDetailPresenter(Arguments.GetInt("_newsId"));
		}

		protected override IViewContract GetPresenterView() => this;
	}
}
