using System.ComponentModel;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// MVVM base of the view-models: raises PropertyChanged for the property named by the caller.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
