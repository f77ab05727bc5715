/*
 * Shows the help layer as a WPF control exported through MEF, with its logic in the
 * HelpLayerViewModel found in DataContext. Clicks and resizes are forwarded to that view model,
 * Close and Hide re-enable the parent given to SetParent, and resource strings are read in the
 * configured language.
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
using System.Windows.Threading;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
  [Export(typeof (IHelpLayerView))]
  public partial class HelpLayerView : UserControl, IHelpLayerView
  {
    private UIElement _parent;
    /// <summary>
    /// Null whenever DataContext is unset or holds another type.
    /// </summary>
    private HelpLayerViewModel ViewModel
    {
      get { return DataContext as HelpLayerViewModel; }
    }

    public HelpLayerView()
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
    /// Clears the result and hide flag, then returns false at once without waiting for the user.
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
      if (this._parent != null)
        this._parent.IsEnabled = true;
    }

    public void Hide()
    {
      this._hideRequest = true;
      if (this._parent != null)
        this._parent.IsEnabled = true;
    }

    public string GetResourceStringByName(string resourceName, params object[] args)
    {
      string text = string.Empty;
      // Switches the whole calling thread's UI culture to the configured language before the
      // lookup.
      Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.Language.Name);
      // An unknown resource name makes GetString return null, which string.Format rejects with an
      // exception.
      text = string.Format(Properties.Resources.ResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture), args);
      return text;
    }

    private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
      e.Handled = true;
    }

    private void HelpLayerView_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      ViewModel.SizeChanged();
    }

    /// <summary>
    /// Any mouse-up closes the layer; the null check covers a view not yet bound to its view model.
    /// </summary>
    private void UIElement_OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      if (ViewModel != null)
        ViewModel.CloseCommand.Execute(null);
    }
  }
}
