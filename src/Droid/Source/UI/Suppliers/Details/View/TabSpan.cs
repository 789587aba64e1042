/*
 * Invisible span that pads the text before it to a fixed pixel offset: GetSize returns the desired
 * width minus the measured width of everything before the span, and Draw paints nothing.
 */
using Android.Graphics;
using Android.Text.Style;
using Android.Text;
using Java.Lang;

namespace ZalneNex.Droid.Source.UI.Suppliers.Details.View
{
    public class TabSpan : ReplacementSpan
    {
        private int _desiredWidth;

        public TabSpan(int desiredWidth) : base()
        {
            _desiredWidth = desiredWidth;
        }

        public override void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint)
        {
        }

        public override int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm)
        {
            return _desiredWidth - (int)paint.MeasureText(text.SubSequence(0, start));
        }
    }
}
