/*
 * Backs the first popup of the guide tour with two actions: continue swaps the welcome popup for
 * GuidePageMenu, and skip closes it and marks the guide as done. Skip sets both setup flags on the
 * shared ConstantsFiels user configuration and writes true to the IsGuideTour preference.
 * LoginViewModel reads that preference and pushes GuidePageWelcome after login only while it is
 * false. Both commands are created lazily and cached in fields.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using TorsaNor.Views;
using Rg.Plugins.Popup.Pages;
using TorsaNor.Utilities;
using TorsaNor.InnovativeResource;

namespace TorsaNor.ViewModels
{
    internal class GuidePageWelcomeViewModel : BaseViewModel
    {
        #region Commands
        Command cmdForGuideWelcome=null;
        Command cmdForSkip=null;
        #endregion

        #region Ctor
        public GuidePageWelcomeViewModel()
        {
            
        }
        #endregion
        #region Property

        /// <summary>
        /// Gets the command for guide welcome.
        /// </summary>
        /// <value>The command for guide welcome.</value>
        public Command CommandForGuideWelcome
        {
            get
            {
                if(cmdForGuideWelcome==null)
                {
                    cmdForGuideWelcome = new Command(async () =>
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
                return cmdForGuideWelcome;
            }
        }

        /// <summary>
        /// Gets the command for skip.
        /// </summary>
        /// <value>The command for skip.</value>
        public Command CommandForSkip
        {
            get
            {
                if(cmdForSkip==null)
                {
                    cmdForSkip = new Command(async () =>
                    {
                        try
                        {
                            // Here the pop is awaited, so the flags below are written only after
                            // the popup has closed; if the pop throws, none of them are set.
                            await PopupNavigation.Instance.PopAsync(true);
                            ConstantsFiels.GetCongigurationList.User.HasCompletedMobileSetup = true;
                            ConstantsFiels.GetCongigurationList.User.completeMobileSetup = true;
                            // This is stored in Preferences, so it outlives the configuration
                            // object that LoginViewModel replaces on each login.
                            Preferences.Set(InnovativeResource.InnovativeResource.IsGuideTour, true);
                        }
                        catch (Exception ex)
                        {
                            HandleException.GlobalError(ex);
                        }
                    });
                }
                return cmdForSkip;
            }
        }
        #endregion
    }
}
