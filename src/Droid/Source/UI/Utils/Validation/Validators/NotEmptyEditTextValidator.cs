/*
 * Required-field rule: trims the field in place and shows an error when nothing is left, so "   "
 * fails while " a " becomes "a" and passes.
 */
using Android.Widget;

namespace ZalneNex.Droid.Source.UI.Utils.Validation.Validators
{
    class NotEmptyEditTextValidator : EditTextValidator
    {
        public NotEmptyEditTextValidator(EditText editText) : base(editText, false)
        { }
        
        public override bool Validate()
        {
            _editText.Text = _editText.Text.Trim();

            if (string.IsNullOrEmpty(_editText.Text))
            {
                SetErrorMessage("Erforderliches Feld");
                return false;
            }

            HideErrorMessage();
            return true;
        }
        
    }
}
