/*
 * Draws the letters A to Z down a narrow vertical strip and reports which letter the user touches.
 * Measuring, drawing and touch mapping all divide the view's height into 26 slots based on the
 * same LETTERS array. Each touch event that lands on a slot raises OnLetterSelectedEvent with that
 * slot's letter.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;

using EventArgs = System.EventArgs;

namespace ZalneNex.Droid.Source.UI.Suppliers.List.View
{
    public class AlphabetScrollbar : Android.Views.View
    {
        private static readonly char[] LETTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();

        private Paint _letterPaint;

        public event EventHandler<char> OnLetterSelectedEvent;

        public AlphabetScrollbar(Context context) : base(context)
        {
            Init();
        }

        public AlphabetScrollbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        private void Init()
        {
            // Custom Views skip OnDraw unless this flag is cleared.
            SetWillNotDraw(false);

            _letterPaint = new Paint(PaintFlags.AntiAlias);
            // 12 sp scales with the user's font size setting.
            _letterPaint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 12, Resources.DisplayMetrics);
            _letterPaint.Color = new Color(ContextCompat.GetColor(Context, Resource.Color.yellow));
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Under AtMost the width becomes the widest letter plus horizontal padding, capped at
            // the offered size; Exactly and Unspecified keep the default measuring.
            if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.AtMost)
            {
                var suggestedWidth = 0f;
                foreach (var letter in LETTERS)
                {
                    suggestedWidth = Math.Max(suggestedWidth, _letterPaint.MeasureText(letter.ToString()) + PaddingLeft + PaddingRight);
                }
                base.OnMeasure(MeasureSpec.MakeMeasureSpec(Math.Min((int)suggestedWidth, MeasureSpec.GetSize(widthMeasureSpec)), MeasureSpecMode.Exactly), heightMeasureSpec);
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            var totalLetterHeight = (int)(LETTERS.Length * _letterPaint.TextSize);
            totalLetterHeight = totalLetterHeight + (int)_letterPaint.TextSize; // add %1 letter_height on top

            // Integer division spreads the leftover height over the 25 gaps. Example with 12 px
            // text and 624 px height: total = 26*12 + 12 = 324, spacing = (624 - 324) / 25 = 12,
            // so the baselines fall at i*24 + 12, with A at 12 and Z at 612.
            var letterSpacing = (MeasuredHeight - totalLetterHeight) / (LETTERS.Length - 1);

            var availableWidth = MeasuredWidth - PaddingLeft - PaddingRight;

            for (var i = 0; i < LETTERS.Length; i++)
            {
                var letter = LETTERS[i].ToString();
                var letterWidth = _letterPaint.MeasureText(letter);

                canvas.DrawText(letter, PaddingLeft + ((availableWidth - letterWidth) * .5f), (i * (_letterPaint.TextSize + letterSpacing)) + _letterPaint.TextSize, _letterPaint);
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Maps y to a slot by its fraction of the height: y 300 of 624 gives 300/624*26 =
            // 12.5, which truncates to 12, so 'M'. A y just above the top truncates to 0, so 'A';
            // a y past the bottom gives 26 or more and is ignored.
            var letterIndex = (int)(((e.GetY()) / (MeasuredHeight * 1f)) * LETTERS.Length);

            if (letterIndex >= 0 && letterIndex < LETTERS.Length)
            {
                OnLetterSelectedEvent?.Invoke(this, LETTERS[letterIndex]);
            }
            // Returning true claims the gesture, so move events keep arriving and dragging along
            // the strip fires the event for each letter passed.
            return true;
        }
    }
}
