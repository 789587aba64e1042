/*
 * Builds a row in code: a TextView with the layout's android:text, followed by a Switch; Checked
 * and CheckedChange pass straight through to that switch.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace ZalneNex.Droid.Source.UI.Base.Views
{
    /// <summary>
    /// List row with the layout's android:text and a switch; tapping the row flips the switch.
    /// </summary>
    public class SingleTextSwitchListItem : LinearLayout
    {
        private readonly Switch _switch;

        public SingleTextSwitchListItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            AddView(new TextView(context) { Text = attrs?.GetAttributeValue("http://schemas.android.com/apk/res/android", "text") });
            _switch = new Switch(context);
            AddView(_switch);
            // A tap anywhere on the row flips the switch, which raises CheckedChange just as a tap
            // on the switch itself does.
            Click += (s, e) => _switch.Checked = !_switch.Checked;
        }

        public bool Checked
        {
            get => _switch.Checked;
            set => _switch.Checked = value;
        }

        public event EventHandler<CompoundButton.CheckedChangeEventArgs> CheckedChange
        {
            add => _switch.CheckedChange += value;
            remove => _switch.CheckedChange -= value;
        }
    }
}
