/*
 * View model for a popup menu whose bound image strings are copied once from the statically
 * imported resource class at construction, and whose commands each run one static or instance
 * handler. Most handlers close the current popup through Rg.Plugins.Popup's PopupNavigation and
 * then may open another popup page (about, feedback), while one opens a help web page in the
 * system browser instead. Sign-out also clears the stored login flag and opens the login page on
 * the Navigation field, which the owner must set before that command runs. Exceptions in every
 * handler go to HandleException.GlobalError rather than propagating to the caller.
 */
using System;
using System.Threading.Tasks;
using TorsaNor.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using static TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.ViewModels {
    public class MorePageViewModel : BaseViewModel {

        /// <summary>
        /// Image values come from the static resource members; a failure while reading them is
        /// reported through GlobalError, so construction itself does not throw.
        /// </summary>
        public MorePageViewModel() {
            try {
                CancelImage = PopUpCancelImage;
                AboutusImage = PopUpAboutusImage;
                HelpImage = PopUpHelpImage;
                SingOutImage = PopUpSignOutImage;
            } catch (Exception e) {
                HandleException.GlobalError(e);
            }
        }

        string cancelImage;
        /// <summary>
        /// Each setter raises PropertyChanged with the property's name so bound images refresh when
        /// a value is replaced.
        /// </summary>
        public string CancelImage {
            get {
                return cancelImage;
            }
            set {
                cancelImage = value;
                OnPropertyChanged("CancelImage");
            }
        }

        string aboutusImage;
        public string AboutusImage {
            get {
                return aboutusImage;
            }
            set {
                aboutusImage = value;
                OnPropertyChanged("AboutusImage");
            }
        }

        string helpImage;
        public string HelpImage {
            get {
                return helpImage;
            }
            set {
                helpImage = value;
                OnPropertyChanged("HelpImage");
            }
        }

        string singOutImage;
        public string SingOutImage {
            get {
                return singOutImage;
            }
            set {
                singOutImage = value;
                OnPropertyChanged("SingOutImage");
            }
        }

        /// <summary>
        /// Only OnSignOutClick uses this; if it is still null when sign-out runs, the push throws,
        /// GlobalError receives it, and no login page appears.
        /// </summary>
        internal INavigation Navigation;

        Command cmdForCancel;
        /// <summary>
        /// Commands are created on first read and cached in the backing field, so repeated binding
        /// reads get the same instance; ConfigureAwait(true) resumes on the captured context so UI
        /// work after the await stays on that thread.
        /// </summary>
        public Command CommandForCancelPopUp {
            get {
                return cmdForCancel ?? (cmdForCancel = new Command(async () => await OnCancelClick().ConfigureAwait(true)));
            }
        }

        Command cmdForAboutus;
        public Command CommandForAboutUs {
            get {
                return cmdForAboutus ?? (cmdForAboutus = new Command(async () => await OnAboutUsClick().ConfigureAwait(true)));
            }
        }

        Command cmdForHelp;
        public Command CommandForHelp {
            get {
                return cmdForHelp ?? (cmdForHelp = new Command(async () => await OnHelpClick().ConfigureAwait(true)));
            }
        }

        Command cmdForOpenWebsite_help;

        public Command CommandForOpenWebsite_help {
           
            get {
                return cmdForOpenWebsite_help ?? (cmdForOpenWebsite_help = new Command(async () => await OpenBrowser_help().ConfigureAwait(true)));
            }
        }

       
        /// <summary>
        /// Opens the help page with BrowserLaunchMode.SystemPreferred, leaving the choice of in-app
        /// or external browser to the platform; failures such as no available browser go to
        /// GlobalError.
        /// </summary>
        public static async Task OpenBrowser_help() {

            try {
                await Browser.OpenAsync(url: "https://portal.tracker.example/help-mobile-app", mode: BrowserLaunchMode.SystemPreferred);
            } catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        Command cmdForSignOut;
        public Command CommandForSignOut {
            get {
                return cmdForSignOut ?? (cmdForSignOut = new Command(async () => await OnSignOutClick().ConfigureAwait(true)));
            }
        }

        Command cmdForFeedback;
        public Command CommandForFeedback {
            get {
                return cmdForFeedback ?? (cmdForFeedback = new Command(async () => await OnFeedbackClick().ConfigureAwait(true)));
            }
        }

        /// <summary>
        /// The pop is awaited, so an error from removing the popup (for example, an empty popup
        /// stack) is caught here.
        /// </summary>
        public static async Task OnCancelClick() {
            try {
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            } catch (Exception ex) {
                HandleException.GlobalError(ex);
            }
        }

        public static async Task OnAboutUsClick() {
            try {
                PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false);
                // The about page is pushed as a new popup with animation enabled, replacing the
                // menu on screen.
                await PopupNavigation.Instance.PushAsync(new Views.AboutPage(), true).ConfigureAwait(true);
            } catch (Exception ex) {
                HandleException.GlobalError(ex);
            }
        }

        public static async Task OnHelpClick() {
            try {
                PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false);
            } catch (Exception ex) {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Order matters: the login flag is written to Preferences as IsLoginFalse under IsLoginKey
        /// before the login page is shown, so the stored state reads as logged out even if the push
        /// fails.
        /// </summary>
        public async Task OnSignOutClick() {
            try {
                PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false);
                Preferences.Set(IsLoginKey, IsLoginFalse);
                // The login page is wrapped in a NavigationPage so it has its own navigation stack
                // when shown modally.
                await Navigation.PushModalAsync(new NavigationPage(new Views.LoginPage())).ConfigureAwait(true);
            } catch (Exception ex) {
                HandleException.GlobalError(ex);
            }
        }

        public static async Task OnFeedbackClick() {
            try {
                PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
                // Opens the feedback page as a new popup after the menu is removed.
                await PopupNavigation.Instance.PushAsync(new Views.FeedbackPage()).ConfigureAwait(true);
            } catch (Exception ex) {
                HandleException.GlobalError(ex);
            }
        }

    }
}
