/*
 * Code-behind for a popup page that lists contacts and has two time pickers. On construction it
 * turns off iOS accessibility scaling of named font sizes for the whole application, then builds
 * the XAML. A swipe-delete removes a contact and, on success, reloads the page: it closes the
 * popup, refreshes the shared configuration list and pushes a new instance. The pickers switch to
 * a resource time format once focused.
 */
using TorsaNor.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using TorsaNor.InnovativeResource;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using ListView = Xamarin.Forms.ListView;
using Rg.Plugins.Popup.Services;
using TorsaNor.Services;
using TorsaNor.Models;
using TorsaNor.Utilities;

namespace TorsaNor.Views
{
    public partial class AccountPage : PopupPage
    {
        public AccountPage()
        {
            Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>()
.SetEnableAccessibilityScalingForNamedFontSizes(false);
            InitializeComponent();    
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            var listView = sender as ListView;
            if (listView != null)
            {
                // Clearing the selection right away keeps a tapped row from staying highlighted.
                listView.SelectedItem = null;
            }
            return;
        }

        async void OnDelete(object sender, EventArgs e)
        {
            try
            {
                // The swiped row's BindingContext is its Contact, whose Id is deleted; success is
                // then read from Helper.IsStatusCode, not from a return value.
                await DeleteContactService.DeleteContactDelete(((sender as SwipeItem).BindingContext as Contact
).Id).ConfigureAwait(true);
                if (Helper.IsStatusCode)
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterContactDeleteMessageKey,InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    // The popup is closed, the configuration list refreshed and only then a new
                    // AccountPage pushed, so the new page is built after the refresh.
                    await PopupNavigation.Instance.PopAsync().ConfigureAwait(true);
                    ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);
                    await PopupNavigation.Instance.PushAsync(new AccountPage()).ConfigureAwait(true);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage,InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
                
            }
            catch (Exception ex) when(ex is NullReferenceException || ex is InvalidOperationException)
            {
                HandleException.GlobalError(ex);
            }
        }

        void FromTime_Focused(object sender, FocusEventArgs e)
        {
            // The format is set on focus, not at construction.
            FromTime.Format = InnovativeResource.InnovativeResource.TimeFormatKey;
        }

        void ToTime_Focused(object sender, FocusEventArgs e)
        {
            ToTime.Format = InnovativeResource.InnovativeResource.TimeFormatKey;
        }
    }
}
