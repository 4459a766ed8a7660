/*
 * Backs one step of the guided tour. The next command opens GuidePageEnd and the previous command
 * opens GuidePageSettings, each replacing the current popup.
 */
using TorsaNor.Utilities;
using TorsaNor.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
namespace TorsaNor.ViewModels
{
    class GuidePageMoreViewModel : BaseViewModel
    {
        private Xamarin.Forms.Command cmdForGuide7;
        private Xamarin.Forms.Command cmdForPrevious7;
        public GuidePageMoreViewModel()
        {

        }
        public Command CommandForGuide7
        {
            get
            {
                return cmdForGuide7 ?? (cmdForGuide7 = new Xamarin.Forms.Command(async () =>
                {
                    try
                    {
                        PopupNavigation.Instance.PopAsync();
                        // Only the forward step updates the hamburger menu margin and hides the
                        // flyout before GuidePageEnd appears.
                        ContainerMainViewModel.UpdateHamburgerMenuMargin();
                        ContainerMainViewModel.hideFlyoutMenu.Invoke();
                        await PopupNavigation.Instance.PushAsync(new GuidePageEnd()).ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        HandleException.GlobalError(ex);
                    }
                }));
            }

        }
        public Command CommandForPrevious7
        {
            get
            {
                return cmdForPrevious7 ?? (cmdForPrevious7 = new Xamarin.Forms.Command(async () =>
                {
                    try
                    {
                        // The settings step replaces this popup without changing the menu or the
                        // flyout.
                        PopupNavigation.Instance.PopAsync();
                        await PopupNavigation.Instance.PushAsync(new GuidePageSettings()).ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        HandleException.GlobalError(ex);
                    }
                }));
            }
        }
    }
}
