using System.Windows.Controls;
using System.Windows.Input;

namespace LannoLia.DraraZo.Presentation.Controls
{
    public class ZZVirtualizingStackPanel : VirtualizingStackPanel
    {
        public void BringIntoView(int index)
        {
            this.BringIndexIntoView(index);
        }

        /// <summary>
        /// Vertical wheel notches become horizontal steps, so the timeline scrolls sideways.
        /// </summary>
        public override void MouseWheelUp()
        {
            base.MouseWheelLeft();
        }

        public override void MouseWheelDown()
        {
            base.MouseWheelRight();
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // A negative Delta moves right, and each notch takes two steps. The event is handled,
            // so the scroll viewer does not add a third through MouseWheelUp or MouseWheelDown.
            if (e.Delta < 0)
            {
                MouseWheelRight();
                MouseWheelRight();
            }
            else
            {
                MouseWheelLeft();
                MouseWheelLeft();
            }
            e.Handled = true;
            base.OnPreviewMouseWheel(e);
            // TimelinePanorama.UpdateScrolling reads and clears this flag, and only then updates
            // CurrentIndex.
            isManualScrollInProgress = true;
        }

        public bool isManualScrollInProgress = false;
    }
}
