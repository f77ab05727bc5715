/*
 * Hosts a preloader whose storyboard is read from the control's resources once the control has
 * loaded, then started and stopped through the RunWaitAnimation property. Changes in the control's
 * own visibility feed that property, and its setter queues the matching start or stop call on the
 * current thread's dispatcher.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace LannoLia.DraraZo.Presentation.Controls
{
    public partial class CircularPreloader : UserControl
    {
        #region "Private Variables"
        /// <summary>
        /// Stays null until UserControl_Loaded runs, so start or stop requests made before then do
        /// nothing.
        /// </summary>
        Storyboard showAnimationStoryboard;
        #endregion

        #region "Delegates"
        private delegate void OneArgDelegate(object arg);
        private delegate void NoArgDelegate();
        #endregion

        #region "Public Properties"
        public static DependencyProperty RunWaitAnimationProperty;        
        /// <summary>
        /// Only assignments through this CLR setter start or stop the animation; a binding or style
        /// that sets RunWaitAnimationProperty directly goes through SetValue alone and skips the
        /// switch.
        /// </summary>
        public Visibility RunWaitAnimation
        {
            get
            {
                return (Visibility)GetValue(RunWaitAnimationProperty);
            }
            set
            {
                SetValue(RunWaitAnimationProperty, value);
                switch (value)
                {
                    case Visibility.Visible:
                        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Send, new NoArgDelegate(RunAnimationDelegate));

                        break;
                    case Visibility.Hidden:
                    case Visibility.Collapsed:
                        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Send, new NoArgDelegate(StopAnimationDelegate));
                        break;
                }
            }
        }
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CircularPreloader), new PropertyMetadata(string.Empty));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        #region "Constructors"
        static CircularPreloader()
        {
            // Registered without metadata, so the default is the enum's zero value,
            // Visibility.Visible, and no change callback runs.
            RunWaitAnimationProperty = DependencyProperty.Register("RunWaitAnimation", typeof(Visibility), typeof(CircularPreloader));
        }
        public CircularPreloader()
        {
            InitializeComponent();
        }
        #endregion

        #region "Methods"
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            showAnimationStoryboard = (Storyboard)Resources["AnimatedMaskStoryBoard"];
        }
        public void RunAnimationDelegate()
        {
            // Passing true makes the storyboard controllable, which the Stop call on the same
            // AnimationLayer needs in order to halt it.
            if (showAnimationStoryboard != null) showAnimationStoryboard.Begin(this.AnimationLayer, true);
        }
        public void StopAnimationDelegate()
        {
            if (showAnimationStoryboard != null) showAnimationStoryboard.Stop(this.AnimationLayer);
        }
        #endregion

        #region "Event Handlers"
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The control's own visibility drives the animation: true maps to Visible and starts
            // it, while false maps to Hidden and stops it.
            if ((bool)e.NewValue)
            {
                this.RunWaitAnimation = Visibility.Visible;
            }
            else
                this.RunWaitAnimation = Visibility.Hidden;
        }
        #endregion
    }
}
