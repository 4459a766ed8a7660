using System.Text.RegularExpressions;

namespace TorsaNor.Behaviors
{
    /// <summary>
    /// Colours the entry's text red while it is not an e-mail address, by the pattern the view models check.
    /// </summary>
    public class EmailValidatorBehavior : EntryValidatorBehavior
    {
        private static readonly Regex EmailPattern = new Regex("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\\]?)$");

        protected override bool IsValid(string text) => text != null && EmailPattern.IsMatch(text);
    }
}
