using System.ComponentModel;

namespace Utils
{
    /// <summary>
    /// Base class of the view models: raises PropertyChanged for the bindings of the views.
    /// </summary>
    public abstract class AbstractModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when the value of a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event with the given property name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
