/*
 * Sends a plain-text report to a fixed support mailbox over an authenticated SMTP connection.
 * Callers may change the host and port before sending.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;

namespace EltaVik.SigmaDrawerUtil
{
    public class MailMsgHelp
    {
        private static string supportAddress = "support@mail.example";
        /// <summary>
        /// The SMTP server the reports are sent to.
        /// </summary>
        public static string SmtpHost { get; set; } = "smtp.gmail.com";
        public static int SmtpPort { get; set; } = 465;
        /// <summary>
        /// Sends synchronously and catches nothing, so connection or authentication failures reach
        /// the caller. The message and client are disposed when the method returns.
        /// </summary>
        public static void SendInfoToMailbox(string mailContent)
        {
            using MailMessage mail = new MailMessage();

            mail.From = new MailAddress("reports@mail.example");

            mail.To.Add(supportAddress);

            // 主题  
            mail.Subject = "Drawer";
            // 内容  
            mail.Body = mailContent;

            // 是否是HTML邮件 
            mail.IsBodyHtml = false;

            using SmtpClient smtp = new SmtpClient(SmtpHost, SmtpPort);

            NetworkCredential nc = new NetworkCredential("reports@mail.example", "<password>");
            smtp.Credentials = nc;
            // 如果服务器支持安全连接，则将安全连接设为true  
            smtp.EnableSsl = true;
            smtp.SendCompleted += (sender, e) =>
            {
                Trace.WriteLine(sender.ToString());
            };
            smtp.Send(mail);
        }
    }
}
