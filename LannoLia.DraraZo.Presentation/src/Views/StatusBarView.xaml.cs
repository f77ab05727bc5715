/*
 * Code-behind for the status bar user control, exported through MEF as IStatusBarView; it only
 * loads the content its XAML defines.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
   [Export(typeof(IStatusBarView))]
   public partial class StatusBarView : UserControl, IStatusBarView
   {
      public StatusBarView()
      {
         InitializeComponent();
      }
   }
}
