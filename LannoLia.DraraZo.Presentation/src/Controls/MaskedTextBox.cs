using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoLia.DraraZo.Presentation.Controls
{
    /// <summary>
    /// A text box that takes only what its Mask allows at each position: '0' a digit, 'A' a letter
    /// or digit, any other character itself, which is filled in as the user types.
    /// </summary>
    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(MaskedTextBox), new PropertyMetadata(string.Empty));

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = true;
            foreach (char character in e.Text)
            {
                string text = Text.Substring(0, CaretIndex);
                while (text.Length < Mask.Length && Mask[text.Length] != '0' && Mask[text.Length] != 'A')
                {
                    text += Mask[text.Length];
                }
                if (text.Length >= Mask.Length && Mask.Length > 0)
                {
                    return;
                }
                bool fits = Mask.Length == 0 || (Mask[text.Length] == '0' ? char.IsDigit(character) : char.IsLetterOrDigit(character));
                if (!fits)
                {
                    return;
                }
                Text = text + character;
                CaretIndex = Text.Length;
            }
        }
    }
}
