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

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid MainContentGrid;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Border Bd1;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.TextBox PersonNameTextBox;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button SaveField;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Shapes.Path Path_1;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Border EmailBd1;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.TextBox PersonEmailTextBox;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button EmailSaveField;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Shapes.Path EmailPath_1;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Border BirthdayBd1;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.DatePicker PersonBirthdayDatePicker;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Border DescBd1;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.TextBox PersonDescTextBox;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button DescSaveField;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Shapes.Path DescPath_1;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Shapes.Path BasketIcon;

        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            System.Uri resourceLocater = new System.Uri("/DraraZo;component/views/faceinfodialogview.xaml", System.UriKind.Relative);

#line 1 "..\..\Views\FaceInfoDialogView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

#line default
#line hidden
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.MainContentGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 2:
                    this.Bd1 = ((System.Windows.Controls.Border)(target));
                    return;
                case 3:
                    this.PersonNameTextBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 4:
                    this.SaveField = ((System.Windows.Controls.Button)(target));
                    return;
                case 5:
                    this.Path_1 = ((System.Windows.Shapes.Path)(target));
                    return;
                case 6:
                    this.EmailBd1 = ((System.Windows.Controls.Border)(target));
                    return;
                case 7:
                    this.PersonEmailTextBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 8:
                    this.EmailSaveField = ((System.Windows.Controls.Button)(target));
                    return;
                case 9:
                    this.EmailPath_1 = ((System.Windows.Shapes.Path)(target));
                    return;
                case 10:
                    this.BirthdayBd1 = ((System.Windows.Controls.Border)(target));
                    return;
                case 11:
                    this.PersonBirthdayDatePicker = ((System.Windows.Controls.DatePicker)(target));
                    return;
                case 12:
                    this.DescBd1 = ((System.Windows.Controls.Border)(target));
                    return;
                case 13:
                    this.PersonDescTextBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 14:
                    this.DescSaveField = ((System.Windows.Controls.Button)(target));
                    return;
                case 15:
                    this.DescPath_1 = ((System.Windows.Shapes.Path)(target));
                    return;
                case 16:
                    this.BasketIcon = ((System.Windows.Shapes.Path)(target));
                    return;
            }
            this._contentLoaded = true;
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
