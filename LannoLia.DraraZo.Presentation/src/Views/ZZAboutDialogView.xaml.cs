/*
 * Shows the about dialog as a WPF control exported through MEF. SetParent must be called first,
 * because Close and Hide dereference the parent directly to re-enable it; the OK button marks the
 * result true and then closes.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
  [Export(typeof (IAboutDialogView))]
  public partial class AboutDialogView : UserControl, IAboutDialogView
  {
    private UIElement _parent;


    public AboutDialogView()
    {
      InitializeComponent();
    }

    public void SetParent(UIElement parent)
    {
      this._parent = parent;
    }

    private bool? DResult = false;
    private bool _hideRequest = false;
    /// <summary>
    /// Resets the result to false and returns it immediately rather than blocking.
    /// </summary>
    public bool? ShowDialog()
    {
      this.DResult = false;
      this._hideRequest = false;
     
      return DResult;
    }

    public void Close()
    {
      this._hideRequest = true;
      this._parent.IsEnabled = true;

    }

    public void Hide()
    {
      this._hideRequest = true;
      this._parent.IsEnabled = true;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
      // Marks acceptance before Close re-enables the parent.
      this.DResult = true;
      Close();
    }

    public string GetResourceStringByName(string resourceName, params object[] args)
    {
      string text = string.Empty;
      // Also changes the calling thread's UI culture, which stays in effect after the call
      // returns.
      Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.Language.Name);
      text = string.Format(Properties.Resources.ResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture), args);
      return text;
    }
    private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      // Hands the link's absolute URI to Process.Start; setting Handled stops further routing of
      // the event.
      Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
      e.Handled = true;
    }
  }
}
