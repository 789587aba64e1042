/*
 * Keeps field and validator pairs, added per field by the rule methods, and checks them all at
 * once. One field may carry several validators; RemoveAllValidatorsForView clears their error
 * messages before dropping them, so no stale error stays visible.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using ZalneNex.Droid.Source.UI.Utils.Validation.Validators;

namespace ZalneNex.Droid.Source.UI.Utils
{
    public class FormValidator
    {
        List<KeyValuePair<Android.Views.View, IValidator>> _validators = new List<KeyValuePair<Android.Views.View, IValidator>>();

        public void NotEmpty(EditText editText)
        {
            _validators.Add(new KeyValuePair<Android.Views.View, IValidator>(editText, new NotEmptyEditTextValidator(editText)));
        }

        public void Email(EditText editText, bool isOptional = false)
        {
            _validators.Add(new KeyValuePair<Android.Views.View, IValidator>(editText, new EmailEditTextValidator(editText, isOptional)));
        }

        /// <summary>
        /// Customer numbers and phone numbers share the same digits-and-spaces rule.
        /// </summary>
        public void CustomerNumber(EditText editText, bool isOptional = false)
        {
            _validators.Add(new KeyValuePair<Android.Views.View, IValidator>(editText, new DigitsAndSpacesEditTextValidator(editText, isOptional)));
        }

        public void Phone(EditText editText, bool isOptional = false)
        {
            _validators.Add(new KeyValuePair<Android.Views.View, IValidator>(editText, new DigitsAndSpacesEditTextValidator(editText, isOptional)));
        }

        public bool Validate()
        {
            bool ret = true;

            foreach (var validator in _validators)
            {
                // &= does not short-circuit, so every validator runs and shows its own error even
                // after a failure; an empty list yields true.
                ret &= validator.Value.Validate();
            }

            return ret;
        }

        public void RemoveAllValidatorsForView(Android.Views.View v)
        {
            _validators.Where(x => x.Key == v).ToList().ForEach(x => x.Value.Clear());
            _validators.RemoveAll(x => x.Key == v);
        }
    }
}
