/*
 * Field rule allowing only digits and spaces, where the optional flag lets an empty field pass.
 */
using Android.Widget;
using System.Text.RegularExpressions;

namespace ZalneNex.Droid.Source.UI.Utils.Validation.Validators
{
    class DigitsAndSpacesEditTextValidator : EditTextValidator
    {
        public DigitsAndSpacesEditTextValidator(EditText editText, bool isOptional) : base(editText, isOptional) { 
        }

        public override bool Validate()
        {
            // The trimmed text is written back into the field, so the user sees it too.
            _editText.Text = _editText.Text.Trim();
            
            if (!_isOptional && string.IsNullOrEmpty(_editText.Text))
            {
                SetErrorMessage("Erforderliches Feld");
                return false;
            }
            else if (!IsValid(_editText.Text))
            {
                SetErrorMessage("Falsches Format");
                return false;
            }

            HideErrorMessage();
            return true;
        }

        private bool IsValid(string text)
        {
            // The * lets an empty string match; "12 34" passes, "12-34" fails.
            return Regex.Match(text, @"^[\d ]*$").Success;
        }
    }
}
