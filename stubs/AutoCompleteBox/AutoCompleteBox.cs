// Stand-in for the WPF Toolkit's AutoCompleteBox (System.Windows.Controls.Input.Toolkit), which no
// package registry serves here: a text box whose drop-down offers the items of ItemsSource that
// start with the typed text; picking one puts it into the box and makes it the selected item. Its
// text box is the template part named "Text".
using System.Collections;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class AutoCompleteBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (box, e) =>
            {
                RoutedEventHandler handler = ((AutoCompleteBox)box).TextChanged;
                if (handler != null)
                {
                    handler(box, new RoutedEventArgs());
                }
                ((AutoCompleteBox)box).Filter();
            }));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), new PropertyMetadata(null));

        private ListBox _suggestions;
        private Popup _dropDown;

        public AutoCompleteBox()
        {
            var text = new FrameworkElementFactory(typeof(TextBox), "Text");
            text.SetBinding(TextBox.TextProperty, new Binding("Text")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            var dropDown = new FrameworkElementFactory(typeof(Popup), "DropDown");
            dropDown.SetValue(Popup.StaysOpenProperty, false);
            dropDown.AppendChild(new FrameworkElementFactory(typeof(ListBox), "Suggestions"));
            var panel = new FrameworkElementFactory(typeof(Grid));
            panel.AppendChild(text);
            panel.AppendChild(dropDown);
            Template = new ControlTemplate(typeof(AutoCompleteBox)) { VisualTree = panel };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The item last picked from the drop-down.
        /// </summary>
        public object SelectedItem { get; private set; }

        public event SelectionChangedEventHandler SelectionChanged;

        public event RoutedEventHandler TextChanged;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _dropDown = (Popup)GetTemplateChild("DropDown");
            _suggestions = (ListBox)GetTemplateChild("Suggestions");
            _suggestions.MouseUp += (sender, e) => Choose();
            _suggestions.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    Choose();
                }
            };
        }

        private void Filter()
        {
            if (_suggestions == null)
            {
                return;
            }
            string text = Text != null ? Text : string.Empty;
            // Filtering is fixed to a case-insensitive starts-with match on ToString(); the
            // toolkit's FilterMode, ItemFilter and MinimumPrefixLength are not offered here.
            object[] matches = ItemsSource == null || text.Length == 0
                ? new object[0]
                : ItemsSource.Cast<object>().Where(item => item != null && item.ToString() != text &&
                    item.ToString().StartsWith(text, StringComparison.CurrentCultureIgnoreCase)).ToArray();
            _suggestions.ItemsSource = matches;
            _dropDown.IsOpen = matches.Length > 0;
        }

        /// <summary>
        /// SelectedItem changes only here, when a suggestion is picked with the mouse or Enter, and
        /// its setter is private. In the toolkit it is a dependency property that a caller or a
        /// binding can set.
        /// </summary>
        private void Choose()
        {
            if (_suggestions.SelectedItem != null)
            {
                object removed = SelectedItem;
                SelectedItem = _suggestions.SelectedItem;
                Text = SelectedItem.ToString();
                _dropDown.IsOpen = false;
                SelectionChangedEventHandler handler = SelectionChanged;
                if (handler != null)
                {
                    handler(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent,
                        removed == null ? new object[0] : new[] { removed }, new[] { SelectedItem }));
                }
            }
        }
    }
}
