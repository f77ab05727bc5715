// Stand-in for the few PresentationCore types (WPF) that the client's view models name, which Mono
// does not have: the test run loads it in place of WPF. An element is only enabled or not; a brush
// is only a name.
namespace System.Windows
{
    public class UIElement
    {
        public bool IsEnabled { get; set; } = true;
    }
}

namespace System.Windows.Media
{
    public abstract class Brush
    {
    }

    public sealed class SolidColorBrush : Brush
    {
    }

    public static class Brushes
    {
        public static SolidColorBrush Gray { get; } = new SolidColorBrush();

        public static SolidColorBrush DodgerBlue { get; } = new SolidColorBrush();
    }
}
