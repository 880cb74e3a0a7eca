/*
 * Holds update progress for binding: status text, percentage, error message and current version.
 * Update passes this view model to the ICheckForUpdate service, which can set those properties as
 * it works. A non-null version it returns becomes Version.
 */
using System;
using Xamarin.Forms;

namespace PridaRio
{
    public class UpdateViewModel : BaseViewModel
    {
        string _status;
        double _progressPercentage;
        string _errorMessage;
        DatabaseVersion _version;

        public UpdateViewModel()
        {
            IsBusy = false;
            Title = "Update";
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        public double ProgressPercentage
        {
            get { return _progressPercentage; }
            set
            {
                _progressPercentage = value;
                OnPropertyChanged("ProgressPercentage");
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public DatabaseVersion Version
        {
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged("Version");
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions.
        /// </summary>
        public async void Update()
        {
            var updatedVersion = await DependencyService.Get<ICheckForUpdate>().Update(this);
            // A null result leaves Version unchanged.
            if(updatedVersion != null)
            {
                Version = updatedVersion;
            }
        }
    }
}
