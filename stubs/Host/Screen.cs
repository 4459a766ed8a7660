// Stand-in for the phone's screen: what is shown, read off the Xamarin.Forms element tree as a numbered
// list of the visible elements, and the touches a phone's renderers would turn into events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace TorsaNor.Host
{
    /// <summary>One line of the screen: its number, its text, and what a touch on it does.</summary>
    public sealed class ScreenItem
    {
        internal ScreenItem(int depth, string text, Element element)
        {
            Depth = depth;
            Text = text;
            Element = element;
        }

        public int Number { get; internal set; }

        public int Depth { get; }

        public string Text { get; }

        public Element Element { get; }

        internal Action Tap { get; set; }

        internal Action<string> Type { get; set; }

        internal Action<string> Pick { get; set; }

        internal Action Toggle { get; set; }

        public override string ToString() => $"{new string(' ', Depth * 2)}{Number,3}  {Text}";
    }

    /// <summary>The screen as it stands: the shown page's elements, and the alert above them if any.</summary>
    public sealed class Screen
    {
        private static readonly ConditionalWeakTable<object, View> ItemViews = new ConditionalWeakTable<object, View>();

        private readonly List<ScreenItem> items = new List<ScreenItem>();

        private Screen(Page page, AlertArgumentsView alert)
        {
            Page = page;
            Alert = alert;
            if (page != null)
            {
                // Laid out on a phone-sized screen, so that sizes, and what they move, are known; the
                // platform lays out only what it has taken on.
                TakeOn(page);
                page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
                Add(page, 0, false);
            }
            for (var i = 0; i < items.Count; i++)
            {
                items[i].Number = i + 1;
            }
        }

        public Page Page { get; }

        public AlertArgumentsView Alert { get; }

        public IReadOnlyList<ScreenItem> Items => items;

        public ScreenItem this[int number] => number >= 1 && number <= items.Count ? items[number - 1] : throw new ArgumentException($"There is no element {number} on the screen.");

        /// <summary>The first element whose text holds the given text.</summary>
        public ScreenItem Find(string text) =>
            items.FirstOrDefault(i => i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            ?? throw new ArgumentException($"Nothing on the screen reads \"{text}\".\n{this}");

        public bool Shows(string text) => items.Any(i => i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            || (Alert != null && Alert.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);

        public override string ToString()
        {
            var text = new StringBuilder();
            text.AppendLine($"== {Page?.GetType().Name ?? "(nothing shown)"} ==");
            foreach (var item in items)
            {
                text.AppendLine(item.ToString());
            }
            if (Alert != null)
            {
                text.AppendLine(Alert.ToString());
            }
            return text.ToString();
        }

        /// <summary>What a phone shows: the top popup, else the top modal page, else the main page's current page.</summary>
        internal static Screen Read(Application app, AlertArgumentsView alert)
        {
            Page page = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.LastOrDefault();
            page ??= app?.MainPage?.Navigation.ModalStack.LastOrDefault();
            page ??= app?.MainPage;
            while (page is NavigationPage navigation && navigation.CurrentPage != null)
            {
                page = navigation.CurrentPage;
            }
            return new Screen(page, alert);
        }

        private static void TakeOn(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            foreach (var child in element.LogicalChildren)
            {
                TakeOn(child);
            }
        }

        private ScreenItem Line(int depth, string text, Element element)
        {
            var item = new ScreenItem(depth, text, element);
            items.Add(item);
            return item;
        }

        private void Add(Element element, int depth, bool inTap)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                // One touch here fires every tap recognizer on the view at once, including any
                // that require two or more taps, which a single touch on a phone would not set
                // off.
                Line(depth, "[tap] " + Caption(view), view).Tap = () => taps.ForEach(t => t.SendTapped(view));
                depth++;
                inTap = true;
            }
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    // Inside something tappable, the text is already in its caption.
                    if (!inTap && !string.IsNullOrWhiteSpace(text))
                    {
                        Line(depth, text.Trim(), label);
                    }
                    return;
                case Button button:
                    Line(depth, "[button] " + (button.Text ?? Source(button.ImageSource)), button).Tap = button.SendClicked;
                    return;
                case ImageButton imageButton:
                    Line(depth, "[button] " + Source(imageButton.Source), imageButton).Tap = imageButton.SendClicked;
                    return;
                case Image image:
                    var source = Source(image.Source);
                    if (!inTap && !string.IsNullOrEmpty(source))
                    {
                        Line(depth, "(image " + source + ")", image);
                    }
                    return;
                case Entry entry:
                    Line(depth, $"[entry] {entry.Placeholder}: {Masked(entry.Text, entry.IsPassword)}", entry).Type = t => Typed(entry, () => entry.Text = t);
                    return;
                case Editor editor:
                    Line(depth, $"[editor] {editor.Placeholder}: {editor.Text}", editor).Type = t => Typed(editor, () => editor.Text = t);
                    return;
                case SearchBar search:
                    Line(depth, $"[search] {search.Placeholder}: {search.Text}", search).Type = t => Typed(search, () => search.Text = t);
                    return;
                case Switch toggle:
                    Line(depth, "[switch " + (toggle.IsToggled ? "on" : "off") + "]", toggle).Toggle = () => toggle.IsToggled = !toggle.IsToggled;
                    return;
                case Picker picker:
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)";
                    Line(depth, $"[picker] {picker.Title}: {chosen}  ({string.Join(" | ", picker.Items)})", picker).Pick = choice => Typed(picker, () =>
                    {
                        var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, choice, StringComparison.OrdinalIgnoreCase)));
                        picker.SelectedIndex = index >= 0 ? index : throw new ArgumentException($"The picker offers no \"{choice}\".");
                    });
                    return;
                case DatePicker datePicker:
                    Line(depth, "[date] " + datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), datePicker).Type = t =>
                        Typed(datePicker, () => datePicker.Date = DateTime.ParseExact(t, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return;
                case TimePicker timePicker:
                    Line(depth, "[time] " + timePicker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture), timePicker).Type = t =>
                        Typed(timePicker, () => timePicker.Time = TimeSpan.ParseExact(t, @"h\:mm", CultureInfo.InvariantCulture));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                    {
                        Line(depth, "(busy)", busy);
                    }
                    return;
                case ProgressBar progress:
                    Line(depth, $"[progress {progress.Progress:P0}]", progress);
                    return;
                case Map map:
                    AddMap(map, depth);
                    return;
                case ListView list:
                    AddList(list, depth);
                    return;
                case CollectionView collection:
                    AddCollection(collection, depth);
                    return;
                case SwipeView swipe:
                    foreach (var swipeItem in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }.Where(s => s != null).SelectMany(s => s).OfType<SwipeItem>())
                    {
                        Line(depth, "[swipe] " + (swipeItem.Text ?? Source(swipeItem.IconImageSource)), swipeItem).Tap = swipeItem.OnInvoked;
                    }
                    Add(swipe.Content, depth, inTap);
                    return;
            }
            var children = element.LogicalChildren.ToList();
            for (var i = 0; i < children.Count; i++)
            {
                // Here an earlier grid child is hidden only by a later layout that fills its cells
                // and has not been moved. On a phone, whatever is drawn over a child hides it,
                // including other views and partial overlaps.
                if (!(element is Grid) || !children.Skip(i + 1).Any(above => Covers(above, children[i])))
                {
                    Add(children[i], depth, inTap);
                }
            }
        }

        /// <summary>
        /// A later child of a grid hides an earlier one when it is a layout that fills the same cells
        /// and has not been moved aside, as the main page covers a flyout menu until it slides away.
        /// </summary>
        private static bool Covers(Element above, Element under) =>
            above is Layout layout && under is View view && layout.IsVisible
            && layout.HorizontalOptions.Alignment == LayoutAlignment.Fill && layout.VerticalOptions.Alignment == LayoutAlignment.Fill
            && layout.TranslationX == 0 && layout.TranslationY == 0
            && Grid.GetRow(layout) <= Grid.GetRow(view) && Grid.GetRow(layout) + Grid.GetRowSpan(layout) >= Grid.GetRow(view) + Grid.GetRowSpan(view)
            && Grid.GetColumn(layout) <= Grid.GetColumn(view) && Grid.GetColumn(layout) + Grid.GetColumnSpan(layout) >= Grid.GetColumn(view) + Grid.GetColumnSpan(view);

        private void AddMap(Map map, int depth)
        {
            var camera = map.Camera == null ? "" : $" at {map.Camera.Target}" + (map.Camera.Zoom.HasValue ? $" zoom {map.Camera.Zoom}" : "");
            var region = map.VisibleRegion == null ? "" : $", showing {map.VisibleRegion.Radius.Meters:0} m around {map.VisibleRegion.Center}";
            Line(depth, $"[map {map.MapType}{(map.IsTrafficEnabled ? ", traffic" : "")}{camera}{region}]", map);
            foreach (var pin in map.Pins)
            {
                Line(depth + 1, $"pin {pin.Label} | {pin.Address} at {pin.Position}{(pin == map.SelectedPin ? " (selected)" : "")}", map);
            }
            foreach (var line in map.Polylines.Distinct())
            {
                var ends = line.Positions.Count == 0 ? "" : $" from {line.Positions.First()} to {line.Positions.Last()}";
                Line(depth + 1, $"line {line.StrokeColor.ToHex()} of {line.Positions.Count} points{ends}", map);
            }
        }

        private void AddList(ListView list, int depth)
        {
            var cells = list.TemplatedItems;
            for (var index = 0; index < cells.Count; index++)
            {
                var cell = cells[index];
                var row = index;
                var caption = cell is ViewCell viewCell ? Caption(viewCell.View) : (cell as TextCell)?.Text;
                Line(depth, "[row] " + caption, cell).Tap = () => list.NotifyRowTapped(row, cell);
                if (cell is ViewCell withView && withView.View != null)
                {
                    Add(withView.View, depth + 1, false);
                }
            }
        }

        private void AddCollection(CollectionView collection, int depth)
        {
            if (collection.ItemsSource == null)
            {
                return;
            }
            foreach (var item in collection.ItemsSource)
            {
                // Each item keeps its view from one reading to the next, as a phone keeps a realized cell.
                var view = ItemViews.GetValue(item, key =>
                {
                    var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(key, collection) : collection.ItemTemplate;
                    var created = (View)template.CreateContent();
                    created.BindingContext = key;
                    created.Parent = collection;
                    return created;
                });
                var line = Line(depth, "[item] " + Caption(view), view);
                if (collection.SelectionMode != SelectionMode.None)
                {
                    line.Tap = () => collection.SelectedItem = item;
                }
                Add(view, depth + 1, false);
            }
        }

        /// <summary>The texts inside a view, to name what a tap on it would touch.</summary>
        private static string Caption(Element element)
        {
            var words = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                {
                    return;
                }
                switch (e)
                {
                    case Label label when !string.IsNullOrWhiteSpace(label.FormattedText?.ToString() ?? label.Text):
                        words.Add((label.FormattedText?.ToString() ?? label.Text).Trim());
                        return;
                    case Image image when !string.IsNullOrEmpty(Source(image.Source)):
                        words.Add(Source(image.Source));
                        return;
                }
                foreach (var child in e.LogicalChildren)
                {
                    Collect(child);
                }
            }
            if (element != null)
            {
                Collect(element);
            }
            var caption = string.Join(" · ", words);
            return caption.Length > 90 ? caption.Substring(0, 87) + "..." : caption;
        }

        private static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            null => null,
            _ => source.GetType().Name,
        };

        private static string Masked(string text, bool isPassword) => isPassword && text != null ? new string('•', text.Length) : text;

        /// <summary>A typed value arrives as on a phone: the field gets the focus, changes, and loses the focus.</summary>
        private static void Typed(VisualElement element, Action change)
        {
            element.SetValue(VisualElement.IsFocusedPropertyKey, true);
            change();
            element.SetValue(VisualElement.IsFocusedPropertyKey, false);
        }
    }

    /// <summary>An alert the app shows above the page, with its buttons.</summary>
    public sealed class AlertArgumentsView
    {
        private readonly Xamarin.Forms.Internals.AlertArguments arguments;

        internal AlertArgumentsView(Xamarin.Forms.Internals.AlertArguments arguments) => this.arguments = arguments;

        public string Title => arguments.Title;

        public string Message => arguments.Message;

        public IReadOnlyList<string> Buttons => new[] { arguments.Accept, arguments.Cancel }.Where(b => b != null).ToList();

        /// <summary>Presses one of the alert's buttons.</summary>
        internal void Answer(string button)
        {
            if (arguments.Accept != null && string.Equals(button, arguments.Accept, StringComparison.OrdinalIgnoreCase))
            {
                arguments.SetResult(true);
            }
            else if (arguments.Cancel != null && string.Equals(button, arguments.Cancel, StringComparison.OrdinalIgnoreCase))
            {
                arguments.SetResult(false);
            }
            else
            {
                throw new ArgumentException($"The alert has no button \"{button}\"; answer one of: {string.Join(", ", Buttons)}.");
            }
        }

        public override string ToString() => $"!! ALERT: {Title} | {Message}  [{string.Join("] [", Buttons)}]";
    }
}
