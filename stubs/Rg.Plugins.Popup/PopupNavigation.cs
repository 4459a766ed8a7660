// Stand-in for Rg.Plugins.Popup's navigation service: a stack of popups that the host shows above the
// current page.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        private sealed class PopupStackNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => stack;

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                // Parented to the main page, so the popup's Navigation reaches the app's navigation.
                page.Parent = Application.Current?.MainPage;
                stack.Add(page);
                // Shown above the page below it, which stays shown too.
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                // The popup keeps its parent, so a command that closes it and then navigates still
                // reaches the app's navigation.
                if (stack.Count > 0)
                {
                    var page = stack[stack.Count - 1];
                    stack.RemoveAt(stack.Count - 1);
                    page.SendDisappearing();
                }
                return Task.CompletedTask;
            }
        }
    }
}
