/*
 * Backs the settings step of the popup guide tour: next moves on to GuidePageMore, and previous
 * returns to GuidePageProfile, so this step sits between those two in the chain. Both commands are
 * created on the first read of their property and kept in fields. Each one begins popping the
 * shown popup without waiting, awaits the animated push of the target page, and passes any
 * exception to HandleException.GlobalError.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using TorsaNor.Views;
using Rg.Plugins.Popup.Pages;
using TorsaNor.Utilities;

namespace TorsaNor.ViewModels
{
    internal class GuidePageSettingsViewModel : BaseViewModel
    {
        #region Commands
        Command cmdForGuide6 =null;
        Command cmdForPrevious6=null;
        #endregion
        #region Constructor
        public GuidePageSettingsViewModel()
        {
            
        }
        #endregion
        #region Property
        /// <summary>
        /// Gets the command next setup.
        /// </summary>
        /// <value>The command for setup.</value>
        public Command CommandForGuide6
        {
            get
            {
                if (cmdForGuide6 == null)
                {
                    cmdForGuide6 = new Command(async () =>
                    {
                        try
                        {
                            // The pop is fire-and-forget, so the push is not held back until it
                            // finishes, and a later fault of the pop task is not seen by this
                            // catch.
                            _ = PopupNavigation.Instance.PopAsync(true);
                            await PopupNavigation.Instance.PushAsync(new GuidePageMore(), true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });
                }
                return cmdForGuide6;
            }
        }

        /// <summary>
        /// Gets the command for previous setting page.
        /// </summary>
        /// <value>The command for previous.</value>
        public Command CommandForPrevious6
        {
            get
            {

                // Lazily created; the field keeps the instance for all later reads.
                if (cmdForPrevious6 == null)
                {
                    cmdForPrevious6 = new Command(async () =>
                    {
                        try
                        {
                            _ = PopupNavigation.Instance.PopAsync(true);
                            await PopupNavigation.Instance.PushAsync(new GuidePageProfile(), true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });
                }
                return cmdForPrevious6;
            }
        }
        #endregion
    }
}
