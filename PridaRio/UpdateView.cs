/*
 * Builds a code-only page that starts a guide data update and shows its progress. The constructor
 * first makes an UpdateViewModel the binding context, since every later binding and handler
 * reaches it through ViewModel. Clicking the button calls Update, and the busy, progress and error
 * state the view model reports back drives visibility, the progress bar and an alert. Version
 * details come from bindings filled by a database read at the end of the constructor, and the app
 * version comes from a platform service.
 */
using System;
using System.Threading.Tasks;
using PridaRio.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace PridaRio
{
    /// <summary>
    /// Shows the current guide data version and starts a manual update; visibility follows the view
    /// model's busy state.
    /// </summary>
    public class UpdateView : BaseView
    {
        ProgressBar _progress;
        /// <summary>
        /// Returns null whenever BindingContext is not an UpdateViewModel, so the constructor sets
        /// the context before any use.
        /// </summary>
        public UpdateViewModel ViewModel => BindingContext as UpdateViewModel;
        public UpdateView()
        {

            // Must come before the ViewModel accesses below, which would otherwise be null.
            BindingContext = new UpdateViewModel();


            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(15, 10, 15, 15),
                Spacing = 10
            };

            var logo = new Image()
            {
                Source = ImageSource.FromFile("Logo.png"),
                HeightRequest = 120,
                Aspect = Aspect.AspectFit
            };

            stack.Children.Add(logo);
            stack.Children.Add(new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "This will check for updates and download the latest guide data from VALVITO.",
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center
            });

            var updateButton = new Button
            {
                Text = "Check for Updates"
            };
            stack.Children.Add(updateButton);

            var updateLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "Checking for Updates...",
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // ErrorMessage is expected as "title|message"; text without a '|' makes msg[1] throw.
            ViewModel.PropertyChanged += async (sender, e) =>
            {
                // Other property changes are left to the bindings set at the end of the
                // constructor.
                if (e.PropertyName == "ErrorMessage")
                {
                    // A null or empty value means the error was cleared, so no alert is shown.
                    if (!string.IsNullOrEmpty(ViewModel.ErrorMessage))
                    {
                        // For example, "Update failed|No connection" gives the title "Update
                        // failed" and the message "No connection"; any further segments are
                        // dropped.
                        var msg = ViewModel.ErrorMessage.Split('|');
                        // The alert is marshalled to the main thread because the view model may
                        // raise this from a background thread.
                        await MainThread.InvokeOnMainThreadAsync(async () => await DisplayAlert(msg[0], msg[1], "Ok"));
                    }
                }
            };

            stack.Children.Add(updateLabel);

            updateButton.Clicked += (sender, args) =>
            {
                // Results reach the UI only through the bound properties and the ErrorMessage
                // handler above.
                ViewModel.Update();
            };

            // Starts at zero until the ProgressPercentage binding supplies a value.
            _progress = new ProgressBar() { Progress = 0 };
            stack.Children.Add(_progress);

            var grid = new Grid() { VerticalOptions = LayoutOptions.FillAndExpand };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            // Grid.Children.Add takes the column and then the row, so captions go in column 0 and
            // their values in column 1.
            grid.Children.Add(new Label
            {
                Text = "Current FRG Version:"
            }, 0, 0);
            var versionLabel = new Label();
            // Binds through Version, so the label is empty until the current version is loaded.
            versionLabel.SetBinding(Label.TextProperty, "Version.Version");
            grid.Children.Add(versionLabel, 1, 0);

            grid.Children.Add(new Label
            {
                Text = "FRG Version Date:"
            }, 0, 1);
            var versionDateLabel = new Label();
            versionDateLabel.SetBinding(Label.TextProperty, "Version.PublishDate");
            grid.Children.Add(versionDateLabel, 1, 1);

            grid.Children.Add(new Label
            {
                Text = "App version:"
            }, 0, 2);
            // Read once and assigned as plain text, not bound, so it is not updated while the view
            // exists.
            var appVersion = DependencyService.Get<IAppVersionProvider>().AppVersion;
            var appVersionLabel = new Label
            {
                Text = appVersion
            };
            grid.Children.Add(appVersionLabel, 1, 2);

            stack.Children.Add(grid);

            // Development builds tint the page pink and add a warning at the bottom of the stack,
            // so pre-release data is easy to spot.
            if (App.IsDevelopment)
            {
                BackgroundColor = Color.Pink;
                stack.Children.Add(new Label
                {
                    Text = "Using Pre-release FRG data",
                    TextColor = Color.Red
                });
            }


            // The stack inherits the page's binding context once it becomes the page content,
            // which is what the string-path bindings below resolve against.
            Content = stack;

            // Button and progress are mutually exclusive: only one of IsBusy and IsNotBusy is
            // shown.
            updateButton.SetBinding(IsVisibleProperty, "IsNotBusy");
            updateLabel.SetBinding(IsVisibleProperty, "IsBusy");
            _progress.SetBinding(IsVisibleProperty, "IsBusy");
            _progress.SetBinding(ProgressBar.ProgressProperty, "ProgressPercentage");

            // The version is read on the main thread without blocking it, so the label fills in
            // once the database returns it.
            _ = MainThread.InvokeOnMainThreadAsync(async () => ViewModel.Version = await App.Database.GetCurrentVersion());
        }
    }
}
