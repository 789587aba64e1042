/*
 * Validates an e-mail field: the text is trimmed back into the field, a required field must not be
 * empty, and IsValidEmail judges the format. That check first converts the part after the @ to its
 * ASCII form through DomainMapper, which signals failure in the shared invalid flag, then matches
 * the whole address against a pattern. Either regex running past its timeout counts as invalid.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Android.Widget;

namespace ZalneNex.Droid.Source.UI.Utils.Validation.Validators
{
    class EmailEditTextValidator : EditTextValidator
    {
        public EmailEditTextValidator(EditText editText, bool isOptional) : base(editText, isOptional) { }
        
        public override bool Validate()
        {
            _editText.Text = _editText.Text.Trim();

            if (!_isOptional && string.IsNullOrEmpty(_editText.Text))
            {
                SetErrorMessage("Erforderliches Feld");
                return false;
            }
            else if (!IsValidEmail(_editText.Text))
            {
                SetErrorMessage("Falsches Format");
                return false;
            }

            HideErrorMessage();
            return true;
        }
        
        /// <summary>
        /// Set by DomainMapper during Regex.Replace and read right after it; reset at the start of
        /// every IsValidEmail call.
        /// </summary>
        private bool invalid = false;

        public bool IsValidEmail(string strIn)
        {
            invalid = false;
            
            // Tests the field, not strIn: an empty field counts as well-formed, leaving rejection
            // to the required check.
            if (string.IsNullOrEmpty(_editText.Text))
                return true;

            // Use IdnMapping class to convert Unicode domain names.
            try
            {
                strIn = Regex.Replace(strIn, @"(@)(.+)$", DomainMapper,
                                      RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }

            if (invalid)
                return false;

            // Return true if strIn is in valid e-mail format.
            try
            {
                return Regex.IsMatch(strIn,
                      @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                      @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                      RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        private string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            // Group 1 is the @ and group 2 the domain; they are rejoined after conversion, and a
            // domain IdnMapping rejects keeps its text while the flag fails the check.
            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                invalid = true;
            }
            return match.Groups[1].Value + domainName;
        }
    }
}
