// Stand-in for WixWPF (a WiX Burn WPF bootstrapper library that no package registry serves): the
// members the installer UI calls, written from its callers.
using System.ComponentModel;

namespace WixWPF
{
    /// <summary>
    /// Base of the installer's view models: property change notification for WPF bindings.
    /// </summary>
    public abstract class BaseBAObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnPropertiesChanged(params string[] propertyNames)
        {
            foreach (string propertyName in propertyNames)
            {
                OnPropertyChanged(propertyName);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
