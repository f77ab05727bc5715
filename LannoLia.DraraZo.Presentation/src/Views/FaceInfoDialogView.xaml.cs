using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
    /// <summary>
    /// FaceInfoDialogView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(IFaceInfoDialogView))]
    public partial class FaceInfoDialogView : UserControl, IFaceInfoDialogView
    {
        /// <summary>
        /// The initial Result of ShowDialog
        /// </summary>
        private bool? DResult = false;

        /// <summary>
        /// True, if Hide() or Close() was called.
        /// </summary>
        private bool _hideRequest = false;


        private UIElement _parent;
        public FaceInfoDialogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set the parent element which is re-enabled when the dialog is closed or hidden.
        /// </summary>
        /// <param name="parent">Window for dialog</param>
        public void SetParent(UIElement parent)
        {
            _parent = parent;
        }
        /// <summary>
        /// Shows dialog
        /// </summary>
        /// <returns>DialogResult</returns>
        public bool? ShowDialog()
        {
            DResult = false;
            _hideRequest = false;
            return DResult;
        }

        /// <summary>
        /// Close the Dialog
        /// </summary>
        public void Close()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }

        /// <summary>
        /// Hide the dialog
        /// </summary>
        public void Hide()
        {
            _hideRequest = true;
            _parent.IsEnabled = true;
        }

        private static Action EmptyDelegate = delegate() { };
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DResult = true;
            Hide();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
