/*
 * Backs a guide popup whose only command closes it and opens the notifications step,
 * GuidePageNotifications, in its place.
 */
using TorsaNor.Utilities;
using TorsaNor.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
namespace TorsaNor.ViewModels
{
    class GuidePageMenuViewModel : BaseViewModel
    {
        private Xamarin.Forms.Command cmdForGuide;
        public GuidePageMenuViewModel()
        {

        }
        public Command CommandForGuide
        {
            get
            {
                // Built on first read and cached, so the binding keeps a single instance.
                // Exceptions go to GlobalError.
                return cmdForGuide ?? (cmdForGuide = new Xamarin.Forms.Command(async () =>
                {
                    try
                    {
                        PopupNavigation.Instance.PopAsync();
                        await PopupNavigation.Instance.PushAsync(new GuidePageNotifications()).ConfigureAwait(true);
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
