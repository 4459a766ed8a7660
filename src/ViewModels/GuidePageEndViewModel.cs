/*
 * Backs the last popup of the guided tour. Finishing closes the popup and records that mobile
 * setup is done. Going back replaces the popup with GuidePageMore.
 */
using TorsaNor.Utilities;
using TorsaNor.Views;
using System;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Essentials;

namespace TorsaNor.ViewModels
{
    using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
    class GuidePageEndViewModel : BaseViewModel
    {

        private Xamarin.Forms.Command cmdForGuide8;
        private Xamarin.Forms.Command cmdForPrevious8;
        public GuidePageEndViewModel()
        {

        }
        public Command CommandForGuide8
        {
            get
            {
                return cmdForGuide8 ?? (cmdForGuide8 = new Xamarin.Forms.Command(async () =>
                {
                    try
                    {

                        // ConfigureAwait(false) lets the rest of this lambda run off the UI
                        // thread. The statements that follow touch only the shared user
                        // configuration and Preferences.
                        await PopupNavigation.Instance.PopAsync().ConfigureAwait(false);
                        // Both setup flags on the shared user object are set. The IsGuideTour
                        // preference keeps the finished state across app restarts.
                        ConstantsFiels.GetCongigurationList.User.HasCompletedMobileSetup = true;
                        ConstantsFiels.GetCongigurationList.User.completeMobileSetup = true;
                        Preferences.Set(InnovativeResource.IsGuideTour, true);
                    }
                    catch (Exception ex)
                    {
                        HandleException.GlobalError(ex);
                    }
                }));
            }
        }

        public Command CommandForPrevious8
        {
            get
            {
                return cmdForPrevious8 ?? (cmdForPrevious8 = new Xamarin.Forms.Command(async () =>
                {
                    try
                    {

                        PopupNavigation.Instance.PopAsync();
                        // The menu margin is updated and the flyout hidden before the previous
                        // guide page is pushed.
                        ContainerMainViewModel.UpdateHamburgerMenuMargin();
                        ContainerMainViewModel.hideFlyoutMenu.Invoke();
                        await PopupNavigation.Instance.PushAsync(new GuidePageMore()).ConfigureAwait(true);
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
