using System.ComponentModel;

namespace Cylerio.CommonLibrary.DataObjects
{
    /// <summary>
    /// Base for objects that report property changes by name.
    /// </summary>
    public class NotifyPropertyChangedObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
