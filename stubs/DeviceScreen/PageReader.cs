// The device screen stand-in (the host's part: no Android device exists here): reads what a page shows, as numbered lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;

namespace DeviceScreen
{
    /// <summary>
    /// Walks the visible elements of a page in tree order and writes one numbered line for each:
    /// labels, text fields, buttons, tappable views, switches, pickers, list items (made from their
    /// templates, as the platform's lists make them), images, carousels and map pins. Runs on the
    /// UI thread.
    /// </summary>
    internal class PageReader
    {
        /// <summary>The views made for the items of each CollectionView, kept as a list keeps its rows.</summary>
        private static readonly ConditionalWeakTable<ItemsView, List<MadeItem>> MadeItems = new ConditionalWeakTable<ItemsView, List<MadeItem>>();

        private readonly List<ScreenElement> _elements;
        private readonly StringBuilder _text;
        private readonly HashSet<Element> _named = new HashSet<Element>();
        private int _layer;

        public PageReader(List<ScreenElement> elements, StringBuilder text)
        {
            _elements = elements;
            _text = text;
        }

        /// <summary>Writes the lines of a page's content; popups come as higher layers.</summary>
        public void Read(Page page, int layer)
        {
            _layer = layer;
            WalkChildren(page, null, string.Empty, false);
        }

        private void Walk(Element element, ScreenElement owner, string indent, bool inItem)
        {
            // Only IsVisible hides an element here. A view with zero opacity, no size, or scrolled
            // outside its ScrollView is still read, though a real screen would not show it.
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is Page || _named.Contains(element))
                return;
            FocusKeeper.Hook(element);

            switch (element)
            {
                case ListView list:
                    ReadList(list, owner, indent);
                    return;
                case ItemsView items:
                    ReadItems(items, owner, indent);
                    return;
                case Map map:
                    ReadMap(map, owner, indent);
                    return;
                case CarouselViewControl carousel:
                    var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                    Add(ElementKind.Carousel, string.Empty, "carousel: position " + carousel.Position + " of " + count, carousel, owner, indent);
                    WalkChildren(carousel, owner, indent, inItem);
                    return;
            }

            var view = element as View;
            if (HasTap(view))
            {
                var name = NameOf(view);
                var tappable = Add(ElementKind.Tappable, name, "tap \"" + name + "\"" + State(view), view, owner, indent);
                WalkChildren(view, tappable, indent, inItem);
                return;
            }

            switch (element)
            {
                case Label label:
                    var text = TextOf(label);
                    if (!inItem && text.Length > 0)
                        Add(ElementKind.Label, text, "label: " + text, label, owner, indent);
                    return;
                case Entry entry:
                    Add(ElementKind.Entry, entry.Placeholder ?? string.Empty,
                        "entry \"" + OneLine(entry.Placeholder) + "\"" + (entry.IsPassword ? " (password)" : string.Empty) + State(entry) + ": " + Typed(entry.Text, entry.IsPassword),
                        entry, owner, indent);
                    return;
                case Editor editor:
                    Add(ElementKind.Editor, editor.Placeholder ?? string.Empty,
                        "editor \"" + OneLine(editor.Placeholder) + "\"" + State(editor) + ": " + Typed(editor.Text, false), editor, owner, indent);
                    return;
                case Button button:
                    var caption = !string.IsNullOrEmpty(button.Text) ? OneLine(button.Text) : ImageName(button.ImageSource) ?? string.Empty;
                    Add(ElementKind.Button, caption, "button \"" + caption + "\"" + State(button), button, owner, indent);
                    return;
                case ImageButton imageButton:
                    var image = ImageName(imageButton.Source) ?? string.Empty;
                    Add(ElementKind.ImageButton, image, "image button " + image + State(imageButton), imageButton, owner, indent);
                    return;
                case Switch toggle:
                    Add(ElementKind.Switch, string.Empty, "switch: " + (toggle.IsToggled ? "on" : "off") + State(toggle), toggle, owner, indent);
                    return;
                case CheckBox check:
                    Add(ElementKind.CheckBox, string.Empty, "checkbox: " + (check.IsChecked ? "on" : "off") + State(check), check, owner, indent);
                    return;
                case Picker picker:
                    var items = picker.Items.Take(12).Select(OneLine).ToList();
                    if (picker.Items.Count > 12)
                        items.Add("…");
                    Add(ElementKind.Picker, picker.Title ?? string.Empty,
                        "picker \"" + OneLine(picker.Title) + "\"" + State(picker) + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? OneLine(picker.Items[picker.SelectedIndex]) : string.Empty)
                        + " (" + string.Join(" | ", items) + ")", picker, owner, indent);
                    return;
                case DatePicker date:
                    Add(ElementKind.DatePicker, string.Empty, "date" + State(date) + ": " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), date, owner, indent);
                    return;
                case TimePicker time:
                    Add(ElementKind.TimePicker, string.Empty, "time" + State(time) + ": " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture), time, owner, indent);
                    return;
                case Image picture:
                    var file = ImageName(picture.Source);
                    if (!inItem && file != null)
                        Add(ElementKind.Image, file, "image " + file, picture, owner, indent);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Add(ElementKind.Busy, string.Empty, "busy", busy, owner, indent);
                    return;
            }

            if (element is Layout<View> layout && BindableLayout.GetItemsSource(layout) != null)
            {
                ReadLayoutItems(layout, owner, indent);
                return;
            }
            WalkChildren(element, owner, indent, inItem);
        }

        private void WalkChildren(Element element, ScreenElement owner, string indent, bool inItem)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, owner, indent, inItem);
        }

        private void ReadList(ListView list, ScreenElement owner, string indent)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.HeaderElement is View header)
                Walk(header, owner, indent, false);
            var count = list.IsGroupingEnabled ? Enumerable.Range(0, cells.Count).Sum(g => cells.GetGroup(g).Count) : cells.Count;
            Add(ElementKind.List, string.Empty, "list: " + count + " items" + (list.IsRefreshing ? " (refreshing)" : string.Empty), list, owner, indent);
            var inner = indent + "  ";
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < cells.Count; g++)
                {
                    var group = cells.GetGroup(g);
                    var title = group.HeaderContent != null ? CellLine(group.HeaderContent) : group.Name;
                    _text.Append(inner).Append("group: ").AppendLine(title);
                    for (var i = 0; i < group.Count; i++)
                        AddCell(list, group[i], g, i, owner, inner);
                }
            }
            else
            {
                // Every cell is read, including rows that a real screen would show only after
                // scrolling.
                for (var i = 0; i < cells.Count; i++)
                    AddCell(list, cells[i], -1, i, owner, inner);
            }
            if (list.FooterElement is View footer)
                Walk(footer, owner, indent, false);
        }

        private void AddCell(ListView list, Cell cell, int group, int index, ScreenElement owner, string indent)
        {
            var view = (cell as ViewCell)?.View;
            if (view != null && !view.IsVisible)
                return;
            FocusKeeper.Hook(view);
            var line = CellLine(cell);
            var selected = list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext);
            var item = Add(ElementKind.Item, line, "item: " + line + (selected ? " (selected)" : string.Empty) + (cell.IsEnabled ? string.Empty : " (disabled)"), cell, owner, indent);
            item.Container = list;
            item.Group = group;
            item.Index = index;
            item.Cell = cell;
            item.Item = cell.BindingContext;
            item.ItemView = view;
            if (view != null)
                WalkChildren(view, item, indent + "  ", true);
        }

        private void ReadItems(ItemsView items, ScreenElement owner, string indent)
        {
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var structured = items as StructuredItemsView;
            if (structured?.Header is View header)
                Walk(header, owner, indent, false);
            Add(ElementKind.List, string.Empty, "list: " + source.Count + " items", items, owner, indent);
            var inner = indent + "  ";
            var views = Make(items, source);
            var selectable = items as SelectableItemsView;
            // As with ListView, every item is read, not only those a real screen would have
            // scrolled into view.
            for (var i = 0; i < source.Count; i++)
            {
                var view = views[i];
                if (view != null && !view.IsVisible)
                    continue;
                var line = view != null ? ItemLine(view) : OneLine(source[i]?.ToString());
                var selected = selectable != null
                    && (selectable.SelectionMode == SelectionMode.Single && Equals(selectable.SelectedItem, source[i])
                        || selectable.SelectionMode == SelectionMode.Multiple && selectable.SelectedItems != null && selectable.SelectedItems.Contains(source[i]));
                var item = Add(ElementKind.Item, line, "item: " + line + (selected ? " (selected)" : string.Empty), (object)view ?? source[i], owner, inner);
                item.Container = items;
                item.Index = i;
                item.Item = source[i];
                item.ItemView = view;
                if (view != null)
                    WalkChildren(view, item, inner + "  ", true);
            }
            if (source.Count == 0)
            {
                if (items.EmptyView is View empty)
                {
                    if (empty.Parent == null)
                        items.AddLogicalChild(empty);
                    Walk(empty, owner, inner, false);
                }
                else if (items.EmptyView is string emptyText)
                {
                    Add(ElementKind.Label, emptyText, "label: " + OneLine(emptyText), items, owner, inner);
                }
            }
            if (structured?.Footer is View footer)
                Walk(footer, owner, indent, false);
        }

        /// <summary>
        /// The views of a CollectionView's items, made from its template (or the template its
        /// selector picks) with the item as binding context and kept while the item stays.
        /// </summary>
        private static List<View> Make(ItemsView items, List<object> source)
        {
            var made = MadeItems.GetOrCreateValue(items);
            var unused = made.ToList();
            var views = new List<View>();
            foreach (var item in source)
            {
                var template = items.ItemTemplate;
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, items);
                if (template == null)
                {
                    views.Add(null);
                    continue;
                }
                var kept = unused.FirstOrDefault(m => Equals(m.Item, item) && m.Template == template);
                if (kept != null)
                {
                    unused.Remove(kept);
                    views.Add(kept.View);
                    continue;
                }
                var content = template.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View;
                if (view != null)
                {
                    view.BindingContext = item;
                    items.AddLogicalChild(view);
                    made.Add(new MadeItem { Item = item, Template = template, View = view });
                }
                views.Add(view);
            }
            foreach (var gone in unused)
            {
                made.Remove(gone);
                items.RemoveLogicalChild(gone.View);
            }
            return views;
        }

        private void ReadLayoutItems(Layout<View> layout, ScreenElement owner, string indent)
        {
            var children = layout.Children.Where(c => c.IsVisible).ToList();
            Add(ElementKind.List, string.Empty, "list: " + children.Count + " items", layout, owner, indent);
            var inner = indent + "  ";
            for (var i = 0; i < children.Count; i++)
            {
                var line = ItemLine(children[i]);
                var item = Add(ElementKind.Item, line, "item: " + line, children[i], owner, inner);
                item.Container = layout;
                item.Index = i;
                item.Item = children[i].BindingContext;
                item.ItemView = children[i];
                WalkChildren(children[i], item, inner + "  ", true);
            }
        }

        private void ReadMap(Map map, ScreenElement owner, string indent)
        {
            var region = map.VisibleRegion;
            var line = "map: centre " + Degrees(region.Center) + ", radius " + region.Radius.Kilometers.ToString("0.##", CultureInfo.InvariantCulture) + " km";
            if (map.SelectedPin != null)
                line += ", open \"" + OneLine(map.SelectedPin.Label) + "\"";
            var shown = Add(ElementKind.Map, string.Empty, line, map, owner, indent);
            foreach (var pin in map.Pins.ToList())
            {
                var pinLine = "pin \"" + OneLine(pin.Label) + "\": " + Degrees(pin.Position);
                if (!string.IsNullOrEmpty(pin.Address))
                    pinLine += " (" + OneLine(pin.Address) + ")";
                var pinShown = Add(ElementKind.Pin, pin.Label ?? string.Empty, pinLine, pin, owner, indent + "  ");
                pinShown.Map = map;
                pinShown.Container = shown;
            }
        }

        private ScreenElement Add(ElementKind kind, string text, string line, object target, ScreenElement owner, string indent)
        {
            var element = new ScreenElement
            {
                Number = _elements.Count + 1,
                Kind = kind,
                Text = OneLine(text),
                Line = line,
                Layer = _layer,
                Target = target,
                Owner = owner
            };
            _elements.Add(element);
            _text.Append(indent).Append('[').Append(element.Number).Append("] ").AppendLine(line);
            return element;
        }

        internal static bool HasTap(View view) => view != null && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>
        /// The name of a tappable view: its own text or image, else the text of its first label,
        /// else its first image, else its type. The label or image that names it gets no line.
        /// </summary>
        private string NameOf(View view)
        {
            if (view is Label label)
                return TextOf(label);
            if (view is Image image)
                return ImageName(image.Source) ?? nameof(Image);
            var named = Descendants(view).OfType<Label>().FirstOrDefault(l => TextOf(l).Length > 0)
                ?? (Element)Descendants(view).OfType<Image>().FirstOrDefault(i => ImageName(i.Source) != null);
            if (named == null)
                return view.GetType().Name;
            _named.Add(named);
            return named is Label namedLabel ? TextOf(namedLabel) : ImageName(((Image)named).Source);
        }

        /// <summary>Visible descendants in tree order, not inside lists or other tappable views.</summary>
        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (child is VisualElement visual && !visual.IsVisible || child is Page)
                    continue;
                yield return child;
                if (child is ListView || child is ItemsView || HasTap(child as View))
                    continue;
                foreach (var inner in Descendants(child))
                    yield return inner;
            }
        }

        /// <summary>A list item's labels as one line, its images after them.</summary>
        private static string ItemLine(View view)
        {
            var all = new[] { (Element)view }.Concat(Descendants(view)).ToList();
            var texts = all.OfType<Label>().Select(TextOf).Where(t => t.Length > 0).ToList();
            var images = all.OfType<Image>().Select(i => ImageName(i.Source)).Where(n => n != null).ToList();
            var line = string.Join(" | ", texts);
            if (images.Count > 0)
                line += (line.Length > 0 ? " " : string.Empty) + string.Concat(images.Select(n => "<" + n + ">"));
            return line;
        }

        private static string CellLine(Cell cell)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    return viewCell.View == null ? string.Empty : ItemLine(viewCell.View);
                case ImageCell imageCell:
                    return Join(imageCell.Text, imageCell.Detail) + (ImageName(imageCell.ImageSource) is string name ? " <" + name + ">" : string.Empty);
                case TextCell textCell:
                    return Join(textCell.Text, textCell.Detail);
                case SwitchCell switchCell:
                    return OneLine(switchCell.Text) + ": " + (switchCell.On ? "on" : "off");
                case EntryCell entryCell:
                    return OneLine(entryCell.Label) + ": " + OneLine(entryCell.Text);
                default:
                    return OneLine(cell?.BindingContext?.ToString());
            }
        }

        private static string Join(params string[] texts) => string.Join(" | ", texts.Select(OneLine).Where(t => t.Length > 0));

        internal static string TextOf(Label label)
        {
            if (label.FormattedText != null)
                return OneLine(string.Concat(label.FormattedText.Spans.Select(s => s.Text)));
            return OneLine(label.Text);
        }

        /// <summary>The file or address of an image, or null when it has none.</summary>
        internal static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return string.IsNullOrEmpty(file.File) ? null : file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return "glyph " + font.Glyph;
                case null:
                    return null;
                default:
                    return "(" + source.GetType().Name + ")";
            }
        }

        /// <summary>Text on one line: line breaks shown as " / ".</summary>
        internal static string OneLine(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            return string.Join(" / ", text.Replace("\r\n", "\n").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        private static string Typed(string text, bool password)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            return password ? new string('•', text.Length) : OneLine(text);
        }

        private static string State(VisualElement element)
        {
            var state = element.IsEnabled ? string.Empty : " (disabled)";
            if (element is InputView input && input.IsReadOnly)
                state += " (read only)";
            if (element.IsFocused)
                state += " (focused)";
            return state;
        }

        private static string Degrees(Position position)
        {
            return position.Latitude.ToString("0.0000", CultureInfo.InvariantCulture) + ", " + position.Longitude.ToString("0.0000", CultureInfo.InvariantCulture);
        }

        private class MadeItem
        {
            public object Item;
            public DataTemplate Template;
            public View View;
        }
    }
}
