/*
 * Internal contract for a validator with a bool Validate and a Clear method.
 */
#region


#endregion

namespace ZalneNex.Droid.Source.UI.Utils.Validation.Validators
{
    internal interface IValidator
    {
        bool Validate();
        void Clear();
    }
}
