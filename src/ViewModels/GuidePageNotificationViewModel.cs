/*
 * Backs one step of the popup guide tour with two commands: next replaces the current popup with
 * GuidePageTrips, and previous replaces it with GuidePageMenu. Each command is built on the first
 * read of its property and cached in a field, so every binding gets the same instance. Both use
 * PopupNavigation the same way: they start popping the shown popup, then await pushing the new one
 * with animation, and send any exception to HandleException.GlobalError.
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
    /// Guide page notification view model.
    /// </summary>
    internal class GuidePageNotificationViewModel : BaseViewModel
    {
        #region Commands
        /// <summary>
        /// These stay null until the matching property getter first runs; nothing else assigns
        /// them.
        /// </summary>
        Command cmdForGuide2=null;
        Command cmdForPrevious2=null;
        #endregion

        #region Constructor
        public GuidePageNotificationViewModel()
        {

        }
        #endregion

        #region Property
        /// <summary>
        /// Gets the command next setup.
        /// </summary>
        /// <value>The command for setup.</value>
        public Command CommandForGuide2
        {
            get
            {
                if (cmdForGuide2 == null)
                {
                    cmdForGuide2 = new Command(async () =>
                    {
                        try
                        {
                            // The pop is not awaited, so the push below starts while the current
                            // popup is still going away; only a synchronous throw from the pop or
                            // a failure of the awaited push reaches the catch.
                            _ = PopupNavigation.Instance.PopAsync(true);
                            await PopupNavigation.Instance.PushAsync(new GuidePageTrips(), true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });
                }
                return cmdForGuide2;
            }
        }

        /// <summary>
        /// Gets the command for previous setting page.
        /// </summary>
        /// <value>The command for previous.</value>
        public Command CommandForPrevious2
        {
            get
            {

                if (cmdForPrevious2 == null)
                {
                    cmdForPrevious2 = new Command(async () =>
                    {
                        try
                        {
                            _ = PopupNavigation.Instance.PopAsync(true);
                            await PopupNavigation.Instance.PushAsync(new GuidePageMenu(), true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });
                }
                return cmdForPrevious2;
            }
        }
        #endregion
    }
}
