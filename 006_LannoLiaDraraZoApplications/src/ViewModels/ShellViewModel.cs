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
            RaisePropertyChanged(nameof(Dialog));
            dialog.SetParent(mainPage);
            mainPage.IsEnabled = false;
            dialog.ShowDialog();
        }

        public void Show()
        {
            ViewCore.Show();
        }
    }
}
