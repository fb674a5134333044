/*
 * Sends one plain email through SmtpClient with fixed sender credentials, returning true on
 * success and false for any exception. Host and port are not set here, so SmtpClient reads them
 * from the application's mail settings.
 */
using System.Web;
using System.Net.Mail;
using System.Net;

namespace VelneVel.Models
{
    public class EmailSender
    {
        public bool SendEmail(string SendTo, string Body, string Subject)
        {
            
            SmtpClient smtp = new SmtpClient();
            MailMessage message = new MailMessage();
            try
            {
                System.Net.Mail.MailAddress fromAddress = new System.Net.Mail.MailAddress("sender@mail.example");
                // A null, empty or malformed SendTo throws here, so it returns false just like a
                // failed send.
                System.Net.Mail.MailAddress toAddress = new System.Net.Mail.MailAddress(SendTo);
                NetworkCredential authentication = new NetworkCredential("sender@mail.example", "YOUR_SMTP_PASSWORD");
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = authentication;
                message.Sender = fromAddress;
                message.Subject = Subject;
                message.To.Add(toAddress);
                message.From = fromAddress;
                message.Body = Body;
                smtp.Send(message);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                // Runs on every path, whether Send succeeded or threw.
                message.Dispose();
                smtp.Dispose();
            }
        }
    }
}
