using System.ComponentModel;
using System.Windows;

namespace ValneTia.GUI
{
    /// <summary>
    /// Base of the add-in's view models: a DependencyObject, so it can hold dependency properties,
    /// that tells bound views when a property changes.
    /// </summary>
    public class ViewModel : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
