using System.Net.Mail;

namespace PAD.DataAccessors
{
    public static partial class Utils
    {
        /// <summary>
        /// Sends an HTML e-mail with a file attached, through the SMTP server and sender of the configuration
        /// (system.net/mailSettings).
        /// </summary>
        public static void SendEmail(string emailTo, string body, string attachmentPath)
        {
            using (MailMessage message = new MailMessage())
            using (SmtpClient client = new SmtpClient())
            {
                message.To.Add(emailTo);
                message.Subject = "Work Authorization";
                message.Body = body;
                message.IsBodyHtml = true;
                message.Attachments.Add(new Attachment(attachmentPath));
                client.Send(message);
            }
        }
    }
}
