// Stand-in for the CoolBottomSheet package: a layout that holds its main content above its bottom
// sheet. The sizing and swipe settings are kept and not acted on; there is no screen to swipe.
using Xamarin.Forms;

namespace CoolBottomSheet
{
    public class BottomSheet : StackLayout
    {
        private View contentMainPage;
        private View contentBottomSheet;

        public double PercentageHeightMainPage { get; set; }

        public double PercentageLockMainPageTranslation { get; set; }

        public double PercentageHideBottomSheet { get; set; }

        public double PercentageExpandBottomSheet { get; set; }

        public double MinPercentageBottomSheetSwipe { get; set; }

        public double MaxPercentageBottomSheetSwipe { get; set; }

        public double CornerRadiusBottomSheet { get; set; }

        public Color BackgroundBottomSheetColor { get; set; }

        public string BottomButtonText { get; set; }

        public bool IsBottomButtonEnable { get; set; }

        public View ContentMainPage
        {
            get => contentMainPage;
            set => contentMainPage = Replace(contentMainPage, value, true);
        }

        public View ContentBottomSheet
        {
            get => contentBottomSheet;
            set => contentBottomSheet = Replace(contentBottomSheet, value, false);
        }

        private View Replace(View old, View value, bool first)
        {
            if (old != null)
            {
                Children.Remove(old);
            }
            if (value != null)
            {
                Children.Insert(first ? 0 : Children.Count, value);
            }
            return value;
        }
    }
}
