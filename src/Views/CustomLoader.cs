/*
 * Wraps a black ActivityIndicator in a ContentView whose one bindable flag shows and spins it
 * together. The property-changed callback and the constructor both go through Show.
 */
using Xamarin.Forms;

namespace TorsaNor.Views
{
    /// <summary>
    /// A spinner shown while its page is busy: one flag drives both its visibility and its running.
    /// </summary>
    public class CustomLoader : ContentView
    {
        public static readonly BindableProperty IsVisibleAndIsRunningProperty =
            BindableProperty.Create(nameof(IsVisibleAndIsRunning), typeof(bool), typeof(CustomLoader), false,
                propertyChanged: (loader, oldValue, newValue) => ((CustomLoader)loader).Show((bool)newValue));

        private readonly ActivityIndicator activityIndicator = new ActivityIndicator { Color = Color.Black };

        public CustomLoader()
        {
            Content = activityIndicator;
            // The default false raises no change callback, so without this call the view would
            // start out visible.
            Show(false);
        }

        public bool IsVisibleAndIsRunning
        {
            get => (bool)GetValue(IsVisibleAndIsRunningProperty);
            set => SetValue(IsVisibleAndIsRunningProperty, value);
        }

        private void Show(bool busy)
        {
            IsVisible = busy;
            activityIndicator.IsRunning = busy;
        }
    }
}
