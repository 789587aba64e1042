// Stand-in for the Square.Picasso binding: the target ImageView shows the url, instead of the image being downloaded.
using Android.Content;
using Android.Widget;

namespace Square.Picasso
{
	public class Picasso : Java.Lang.Object
	{
		static readonly Picasso _instance = new Picasso();

		public static Picasso With(Context context) => _instance;

		public RequestCreator Load(string path) => new RequestCreator(path);
	}

	public class RequestCreator : Java.Lang.Object
	{
		readonly string _path;

		internal RequestCreator(string path) { _path = path; }

		/// <summary>A null path loads nothing and clears the view.</summary>
		public void Into(ImageView target)
		{
			target.Image = _path;
		}
	}
}
