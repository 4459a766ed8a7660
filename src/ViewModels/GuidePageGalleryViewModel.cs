/*
 * Backs the gallery step of the guided tour. Its commands replace the current popup with either
 * the next step, GuidePageProfile, or the previous one, GuidePageTrips.
 */
using TorsaNor.Utilities;
using TorsaNor.Views;
using System;
using Rg.Plugins.Popup.Pages;
using InnovativeResource = TorsaNor.InnovativeResource.InnovativeResource;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    internal class GuidePageGalleryViewModel : BaseViewModel
    {
        private Xamarin.Forms.Command cmdForGuide4;
        private Xamarin.Forms.Command cmdForPrevious4;
        public GuidePageGalleryViewModel()
        {

        }
        public Command CommandForGuide4
        {
            get
            {
                // Both commands are built on first read and cached in their fields. Exceptions
                // from either command go to GlobalError.
                return cmdForGuide4 ?? (cmdForGuide4 = new Xamarin.Forms.Command(async () =>
                {
                    try
                    {

                        PopupNavigation.Instance.PopAsync();
                        // Going forward also updates the hamburger menu margin and hides the
                        // flyout before the profile step appears. Going back does neither.
                        ContainerMainViewModel.UpdateHamburgerMenuMargin();
                        ContainerMainViewModel.hideFlyoutMenu.Invoke();
                        await PopupNavigation.Instance.PushAsync(new GuidePageProfile()).ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        HandleException.GlobalError(ex);
                    }
                }));
            }

        }
        public Command CommandForPrevious4
        {
            get
            {
                return cmdForPrevious4 ?? (cmdForPrevious4 = new Xamarin.Forms.Command(async () =>
                {
                    try
                    {
                        // The top popup is removed and the trips step is pushed in its place.
                        PopupNavigation.Instance.PopAsync();
                        await PopupNavigation.Instance.PushAsync(new GuidePageTrips()).ConfigureAwait(true);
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
