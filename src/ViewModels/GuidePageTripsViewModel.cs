/*
 * Backs the trips step of the popup guide tour, between GuidePageNotifications and
 * GuidePageGallery: next opens the gallery popup, and previous reopens the notifications popup.
 * The two commands are created on the first read of their property and reused after that. Both
 * start removing the current popup without awaiting it, await the animated push of the target
 * page, and hand any exception to HandleException.GlobalError.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using TorsaNor.Views;
using Rg.Plugins.Popup.Pages;
using TorsaNor.Utilities;

namespace TorsaNor.ViewModels
{
    /// <summary>
    /// Guide page trips view model.
    /// </summary>
    internal class GuidePageTripsViewModel : BaseViewModel
    {
        #region Commands
        Command cmdForGuide3=null;
        Command cmdForPrevious3=null;
        #endregion

        #region Constructor
        public GuidePageTripsViewModel()
        {
            
        }
        #endregion
        #region Property

        /// <summary>
        /// Gets the command next setup.
        /// </summary>
        /// <value>The command for setup.</value>
        public Command CommandForGuide3
        {
            get
            {
                // Created only once; the field holds it for every later binding.
                if (cmdForGuide3 == null)
                {
                    cmdForGuide3 = new Command(async () =>
                    {
                        try
                        {
                            _ = PopupNavigation.Instance.PopAsync(true);
                            await PopupNavigation.Instance.PushAsync(new GuidePageGallery(), true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }


                    });
                }
                return cmdForGuide3;
            }
        }

        /// <summary>
        /// Gets the command for previous setting page.
        /// </summary>
        /// <value>The command for previous.</value>
        public Command CommandForPrevious3
        {
            get
            {

                if (cmdForPrevious3 == null)
                {
                    cmdForPrevious3 = new Command(async () =>
                    {
                        try
                        {
                            // This is not awaited, so the push starts at once, and only exceptions
                            // thrown synchronously by the pop or by the awaited push reach the
                            // catch.
                            _ = PopupNavigation.Instance.PopAsync(true);
                            await PopupNavigation.Instance.PushAsync(new GuidePageNotifications(), true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });
                }
                return cmdForPrevious3;
            }
        }
        #endregion
    }
}
