/*
 * Backs the profile step of the popup guide tour: next moves on to GuidePageSettings, and previous
 * goes back to GuidePageGallery. Commands are created lazily on the first property read and
 * cached, so repeated bindings share one instance. Each command starts popping the current popup
 * without awaiting it, awaits pushing the target page, and reports any exception through
 * HandleException.GlobalError.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using TorsaNor.Views;
using Rg.Plugins.Popup.Pages;
using TorsaNor.Utilities;

namespace TorsaNor.ViewModels
{
    internal class GuidePageProfileViewModel : BaseViewModel
    {
        #region Commands
        Command cmdForGuide5=null;
        Command cmdForPrevious5=null;
        #endregion

        #region Constructor
        public GuidePageProfileViewModel()
        {
            
        }
        #endregion
        #region Property
        /// <summary>
        /// Gets the command next setup.
        /// </summary>
        /// <value>The command for setup.</value>
        public Command CommandForGuide5
        {
            get
            {
                // Built once; later reads return the cached command.
                if (cmdForGuide5 == null)
                {
                    cmdForGuide5 = new Command(async () =>
                    {
                        try
                        {
                            _ = PopupNavigation.Instance.PopAsync(true);
                            await PopupNavigation.Instance.PushAsync(new GuidePageSettings(), true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });
                }
                return cmdForGuide5;
            }
        }

        /// <summary>
        /// Gets the command for previous setting page.
        /// </summary>
        /// <value>The command for previous.</value>
        public Command CommandForPrevious5
        {
            get
            {

                if (cmdForPrevious5 == null)
                {
                    cmdForPrevious5 = new Command(async () =>
                    {
                        try
                        {
                            _ = PopupNavigation.Instance.PopAsync(true);
                            // Unlike the other guide steps, going back from here first calls these
                            // two ContainerMainViewModel members, in this order, before the
                            // gallery popup is pushed; if either throws, the catch reports it and
                            // the push never happens.
                            ContainerMainViewModel.UpdateHamburgerMenuMargin();
                            ContainerMainViewModel.hideFlyoutMenu.Invoke();
                            await PopupNavigation.Instance.PushAsync(new GuidePageGallery(), true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });
                }
                return cmdForPrevious5;
            }
        }
        #endregion
    }
}
