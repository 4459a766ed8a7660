/*
 * Backs a popup whose only action is closing itself: CommandForCancel runs OnCancelPopUpClick,
 * which pops the top popup from the Rg.Plugins popup stack and passes any failure to the shared
 * error handler.
 */
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorsaNor.ViewModels
{
    public class AboutusViewModel : BaseViewModel
    {
        #region Public 

        #region Commands Declaration
        Command cmdForCancel;
        #endregion
        #endregion

        #region Constructor
        public AboutusViewModel()
        {

        }
        #endregion

        #region Commands Implementation
        public Command CommandForCancel
        {
            get
            {
                // Built on first read and then reused, so every binding to this property gets the
                // same Command instance.
                return cmdForCancel ?? (cmdForCancel = new Command(async () => await OnCancelPopUpClick().ConfigureAwait(true)));
            }
        }
        #endregion
        public static async Task OnCancelPopUpClick()
        {
            try
            {
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }
    }
}
