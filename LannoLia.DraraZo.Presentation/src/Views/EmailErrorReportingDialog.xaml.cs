/*
 * A WPF dialog that shows a captured exception report and lets the user either email it or dismiss
 * it. The report passed to the constructor is the shared state: on load its formatted message
 * fills the details viewer, and the send button hands it to an EmailSender built from application
 * settings. Either button closes the window, and the expander handlers show or hide the details
 * viewer by resizing it.
 */
namespace LannoLia.DraraZo.Presentation.Views
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using LannoLia.DraraZo.Applications.Common.Helpers;

    public partial class EmailErrorReportingDialog : Window
    {
        /// <summary>
        /// Set only by the second constructor; DisplayError and the send handler both read it.
        /// </summary>
        private ExceptionReportEntity _exceptionReportEntity;

        public EmailErrorReportingDialog()
        {
            InitializeComponent();
        }

        public EmailErrorReportingDialog(ExceptionReportEntity exceptionReportEntity)
        {
            InitializeComponent();
            _exceptionReportEntity = exceptionReportEntity;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The parameterless constructor leaves the entity null, so the details pane then stays
            // empty.
            if (_exceptionReportEntity != null)
                this.DisplayError();
        }

        private void buttonSendError_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers building the sender and the send call, and finally resets it
            // even if either throws.
            Cursor = Cursors.Wait;

            try
            {
                // Host, port, credentials and addresses come from application settings, but SSL is
                // always on and the title and version are fixed here.
                EmailSender emailSender = new EmailSender
                {
                    FromEmail = Applications.Properties.Settings.Default.ErrorReportFrom,
                    ToEmail = Applications.Properties.Settings.Default.ErrorReportTo,
                    SmtpHost = Applications.Properties.Settings.Default.SmtpHost,
                    Port = Applications.Properties.Settings.Default.SmtpPort,
                    UserName = Applications.Properties.Settings.Default.SmtpUserName,
                    Password = Applications.Properties.Settings.Default.SmtpPassword,
                    EnableSSL = true,
                    ApplicationTitle = "Image Library",
                    ApplicationVersion = "0.0.0.1"
                };
                emailSender.SendEmail(_exceptionReportEntity);
            }
            catch (Exception)
            {
            }
            finally
            {
                Cursor = Cursors.None;
                // Close sits in finally, so the dialog closes whether sending succeeded or threw.
                Close();
            }
        }

        private void DisplayError()
        {
            // InlineCollection.Add(string) wraps the whole message in one Run, so it renders as a
            // single paragraph.
            Paragraph p = new Paragraph();
            p.Inlines.Add(_exceptionReportEntity.FormattedErrorMessage);
            FlowDocument flowDoc = new FlowDocument(p);
            detailsViewer.Document = flowDoc;
        }

        private void buttonDontSend_Click(object sender, RoutedEventArgs e)
        {
            // Closes without sending anything.
            Close();
        }

        private void expanderDetails_Expanded(object sender, RoutedEventArgs e)
        {
            // The fixed height of 110 undoes the zero height set on collapse.
            detailsViewer.Height = 110;
            detailsViewer.Visibility = Visibility.Visible;
        }

        private void expanderDetails_Collapsed(object sender, RoutedEventArgs e)
        {
            // Hidden alone still reserves space in the Auto row, so Height is also set to zero.
            detailsViewer.Height = 0;
            detailsViewer.Visibility = Visibility.Hidden;
        }
    }
}
