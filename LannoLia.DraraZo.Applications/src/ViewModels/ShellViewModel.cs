using System.ComponentModel.Composition;
using System.Waf.Applications;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Applications.ViewModels
{
    /// <summary>
    /// The main window, which holds the main page and the status bar.
    /// </summary>
    [Export]
    public class ShellViewModel : ViewModel<IShellView>
    {
        [ImportingConstructor]
        public ShellViewModel(IShellView view, IMainView mainView, IStatusBarView statusBarView) : base(view)
        {
            MainView = mainView;
            StatusBarView = statusBarView;
        }

        public object MainView { get; }

        public object StatusBarView { get; }

        /// <summary>
        /// The dialog shown over the main page; it stays shown while the main page is disabled.
        /// </summary>
        public IDialogView Dialog { get; private set; }

        public void ShowDialog(IDialogView dialog)
        {
            var mainPage = (System.Windows.UIElement)MainView;
            Dialog = dialog;
            RaisePropertyChanged("Dialog");
            dialog.SetParent(mainPage);
            mainPage.IsEnabled = false;
            dialog.ShowDialog();
        }

        /// <summary>
        /// The message shown over the main page and its dialog.
        /// </summary>
        public IDialogView MessageView { get; private set; }

        private bool _wasEnabled;

        public void ShowMessage(IDialogView message)
        {
            var mainPage = (System.Windows.UIElement)MainView;
            _wasEnabled = mainPage.IsEnabled;
            MessageView = message;
            RaisePropertyChanged("MessageView");
            message.SetParent(mainPage);
            mainPage.IsEnabled = false;
            message.ShowDialog();
        }

        /// <summary>
        /// Closes the message; a dialog shown under it stays.
        /// </summary>
        public void CloseMessage()
        {
            if (MessageView != null)
            {
                MessageView.Close();
            }
            ((System.Windows.UIElement)MainView).IsEnabled = _wasEnabled;
            MessageView = null;
            RaisePropertyChanged("MessageView");
        }

        public void Show()
        {
            ViewCore.Show();
        }
    }
}
