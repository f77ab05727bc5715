/*
 * Builds and sends an error report: ExceptionReportEntity turns an exception into a body of type
 * name, message and stack trace, and EmailSender mails it over SMTP using the server, account and
 * address properties set beforehand.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace LannoLia.DraraZo.Applications.Common.Helpers
{
    /// <summary>
    /// An error that the user may send to the developers.
    /// </summary>
    public class ExceptionReportEntity
    {
        public ExceptionReportEntity(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public string FormattedErrorMessage
        {
            // Only the top exception is formatted; unlike Exception.ToString, inner exceptions are
            // left out.
            get { return Exception.GetType().FullName + ": " + Exception.Message + Environment.NewLine + Exception.StackTrace; }
        }
    }

    /// <summary>
    /// Sends an error report by SMTP.
    /// </summary>
    public class EmailSender
    {
        public string FromEmail { get; set; }

        public string ToEmail { get; set; }

        public string SmtpHost { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool EnableSSL { get; set; }

        public string ApplicationTitle { get; set; }

        public string ApplicationVersion { get; set; }

        public void SendEmail(ExceptionReportEntity exceptionReportEntity)
        {
            // All properties must be set before the call; the message and the client are disposed
            // when sending ends, and any SMTP failure propagates to the caller.
            using (var message = new MailMessage(FromEmail, ToEmail))
            using (var client = new SmtpClient(SmtpHost, Port) { EnableSsl = EnableSSL, Credentials = new NetworkCredential(UserName, Password) })
            {
                message.Subject = ApplicationTitle + " " + ApplicationVersion + ": " + exceptionReportEntity.Exception.Message;
                message.Body = exceptionReportEntity.FormattedErrorMessage;
                client.Send(message);
            }
        }
    }
}
