/*
 * Each setter stores its value and then raises PropertyChanged by name, so bound pages refresh.
 */
using System.ComponentModel;

namespace PridaRio
{
    /// <summary>
    /// Base for the view models: the title and icon of the page, the busy state the pages bind to,
    /// and whether a list may load.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        string title;
        string icon;
        bool isBusy;
        /// <summary>
        /// Starts true, so lists may load until a view model turns it off.
        /// </summary>
        bool canLoadMore = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return title; }
            // No equality check is made, so setting the same value still notifies.
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Icon
        {
            get { return icon; }
            set
            {
                icon = value;
                OnPropertyChanged("Icon");
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
                // IsNotBusy has no setter of its own, so its change is announced here, or bindings
                // to it would keep the old value.
                OnPropertyChanged("IsNotBusy");
            }
        }

        public bool IsNotBusy => !IsBusy;

        public bool CanLoadMore
        {
            get { return canLoadMore; }
            set
            {
                canLoadMore = value;
                OnPropertyChanged("CanLoadMore");
            }
        }

        public void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes this a no-op while nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
