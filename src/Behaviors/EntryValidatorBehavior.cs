using Xamarin.Forms;

namespace TorsaNor.Behaviors
{
    /// <summary>
    /// Colours the entry's text red while it is not valid: here, while it holds nothing but blanks.
    /// </summary>
    public class EntryValidatorBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        protected virtual bool IsValid(string text) => !string.IsNullOrWhiteSpace(text);

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            ((Entry)sender).TextColor = IsValid(e.NewTextValue) ? Color.Default : Color.Red;
        }
    }
}
