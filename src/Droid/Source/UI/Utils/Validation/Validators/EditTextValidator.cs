/*
 * Base for field validators: holds the field and its optional flag and leaves Validate to
 * subclasses. An error goes to the field's direct parent when that is a TextInputLayout, otherwise
 * to the EditText's own error; hiding follows the same choice, so both always act on the same
 * place.
 */
using Android.Support.Design.Widget;
using Android.Widget;

namespace ZalneNex.Droid.Source.UI.Utils.Validation.Validators
{
    abstract class EditTextValidator : IValidator
    {
        protected EditText _editText;
        protected bool _isOptional;

        public EditTextValidator(EditText editText, bool isOptional)
        {
            _editText = editText;
            _isOptional = isOptional;
        }

        protected void SetErrorMessage(string message)
        {
            TextInputLayout textInputLayout = _editText.Parent as TextInputLayout;

            if (textInputLayout != null)
            {
                textInputLayout.ErrorEnabled = true;
                textInputLayout.Error = message;
            }
            else
            {
                _editText.Error = message;
            }
        }

        protected void HideErrorMessage()
        {
            TextInputLayout textInputLayout = _editText.Parent as TextInputLayout;

            if (textInputLayout != null)
            {
                textInputLayout.ErrorEnabled = false;
                textInputLayout.Error = null;
            }
            else
            {
                _editText.Error = null;
            }
        }
       
        public abstract bool Validate();

        /// <summary>
        /// Removes a shown error without validating; FormValidator calls it before dropping a
        /// validator.
        /// </summary>
        public void Clear() {
            this.HideErrorMessage();
        }
    }
}
