/*
 * WPF code-behind for the start wizard, exported through MEF as IStartWizardView. It returns
 * localized, formatted resource strings. It passes a folder picked by the user to the view model
 * as a partial scan. It selects all text when a text or password box is double-clicked.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoLia.DraraZo.Applications;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
   [Export(typeof(IStartWizardView))]
   public partial class StartWizardView : UserControl, IStartWizardView
   {
      public StartWizardView()
      {
         InitializeComponent();
      }
      public string GetResourceStringByName(string resourceName, params object[] args)
      {
         string s=string.Empty;
         // Sets the thread's UI culture from the language setting before the lookup, so this
         // culture also stays in effect for later work on this thread.
         Thread.CurrentThread.CurrentUICulture=new CultureInfo(Settings.Default.Language.Name);
         // Placeholders such as {0} are filled from args; an unknown name makes GetString return
         // null, and string.Format then throws ArgumentNullException.
         s=string.Format(Properties.Resources.ResourceManager.GetString(resourceName,Thread.CurrentThread.CurrentUICulture),args);

         return s;
      }
      /// <summary>
      /// Scans the folder the user picks.
      /// </summary>
      private void FolderButton_Click(object sender,RoutedEventArgs e)
      {
         using(var dialog=new System.Windows.Forms.FolderBrowserDialog())
         {
            var viewModel=DataContext as Applications.ViewModels.StartWizardViewModel;
            // Scan runs only when the dialog is confirmed and DataContext is a
            // StartWizardViewModel; the chosen path is sent as a one-item list.
            if(dialog.ShowDialog()==System.Windows.Forms.DialogResult.OK&&viewModel!=null)
               viewModel.Scan(Applications.Common.CrawlerService.ScanState.PartialScan,new System.Collections.Generic.List<string>{dialog.SelectedPath});
         }
      }

      /// <summary>
      /// One handler serves both text and password boxes; a sender of any other type matches
      /// neither cast and is ignored.
      /// </summary>
      private void Control_OnMouseDoubleClick(object sender,MouseButtonEventArgs e)
      {
         TextBox tb=sender as TextBox;

         if(tb!=null)
            tb.SelectAll();
         PasswordBox pb=sender as PasswordBox;

         if(pb!=null)
            pb.SelectAll();
      }
   }
}
