/*
 * Clickable text span that keeps a link string and, when tapped, only hands that string to
 * ClickHandler subscribers, leaving any navigation to them.
 */
using System;
using Android.Text.Util;
using Android.Views;
using Android.Util;
using Android.Text.Style;
using Android.Graphics;

namespace ZalneNex.Droid.Source.UI.Utils
{
    public class LinkClickSpan : ClickableSpan
    {
        public string _link;
        public event EventHandler<string> ClickHandler;

        public LinkClickSpan(String link)
        {
            _link = link;
        }

        public override void OnClick(View widget)
        {
            ClickHandler?.Invoke(this, _link);
        }
    }
}
