/*
 * Base for the view models: SetProperty stores a new value and raises PropertyChanged with the
 * caller's property name only when the value differs. The constructor flag subscribes the instance
 * to CultureManager.CultureChanged so subclasses can react through OnCultureChanged.
 */
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Expand.Managers;

namespace Expand
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableObject()
        {
        }

        public ObservableObject(bool listenCultureChanges)
        {
            if (listenCultureChanges)
                CultureManager.CultureChanged += (sender, culture) => OnCultureChanged(culture);
        }

        protected virtual void OnCultureChanged(CultureInfo culture)
        {
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so reference types compare by their own Equals and setting null
            // over null raises nothing.
            if (Equals(field, value))
                return false;

            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
