/*
 * Gives view models change notification: SetProperty stores a new value and raises PropertyChanged
 * with the calling property's name, unless the value equals the old one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZalneNex.Shared.ViewModels
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when a property's value changes.
    /// </summary>
    public class RfBaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            // The field is assigned before the event is raised, so handlers that read the property
            // see the new value.
            field = value;
            RaisePropertyChanged(name);
        }

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
