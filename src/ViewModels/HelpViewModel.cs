/*
 * Closes the help popup: CommandForCancel, created once and cached, awaits the static
 * OnCancelPopUpClick, which pops the top PopupNavigation page with animation and sends any failure
 * to HandleException.GlobalError. Unlike the guide view models, this class does not derive from
 * BaseViewModel.
 */
using System;
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    public class HelpViewModel
    {
        #region Commands

        Command cmdForCancel = null;
        #endregion
        #region constructor
        public HelpViewModel()
        {

        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the on cancel for help pop up.
        /// </summary>
        /// <value>The on cancel for help pop up.</value>
        public Command CommandForCancel
        {
            get
            {
                if (cmdForCancel == null)
                {
                    cmdForCancel = new Command(async () =>
                    {
                        await OnCancelPopUpClick();
                    });
                }
                return cmdForCancel;
            }
        }

        /// <summary>
        /// Raises the on cancel pop up click event.
        /// </summary>
        public static async System.Threading.Tasks.Task OnCancelPopUpClick()
        {
            // The method is static, so a caller can close the top popup without an instance;
            // whatever popup is on top is removed, not necessarily the help one.
            try
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
        #endregion
    }
}
