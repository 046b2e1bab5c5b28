/*
 * Sends a report through MailMsgHelp to a local SMTP stub and checks the message it stores. The
 * test gets a free loopback port by binding port 0 and releasing it. It starts the stub under node
 * with that port and an output folder, waits for the stub's listening line, then points
 * MailMsgHelp at it. Certificate validation accepts any certificate during the test, and the
 * finally block resets it and kills the stub.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace EltaVik.SigmaDrawerUtil.Tests
{
    public class MailTests
    {
        [Fact]
        public void SendInfoToMailbox_DeliversTheReportToSupport()
        {
            TcpListener probe = new(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The stub script lies four folders above the test binary's base directory.
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/smtp/server.js");
            using Process smtp = Process.Start(new ProcessStartInfo("node", $"\"{server}\" {port} \"{folder}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // Blocks until the stub prints its first line, so the send cannot start before the
                // stub listens.
                Assert.StartsWith("listening", smtp.StandardOutput.ReadLine());
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
                MailMsgHelp.SmtpHost = "127.0.0.1";
                MailMsgHelp.SmtpPort = port;

                MailMsgHelp.SendInfoToMailbox("绘图出错: Zmax < Zmin");

                // The stored message splits at the first blank line into headers and body.
                // Multiline $ matches only before \n, so each header pattern ends with \r. The
                // body must be the report's UTF-8 bytes in base64, which keeps the Chinese text
                // and the < sign intact.
                string[] message = File.ReadAllText(Assert.Single(Directory.GetFiles(folder))).Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None);
                Assert.Matches("(?m)^From: reports@mail.example\r$", message[0]);
                Assert.Matches("(?m)^To: support@mail.example\r$", message[0]);
                Assert.Matches("(?m)^Subject: Drawer\r$", message[0]);
                Assert.Contains("Content-Transfer-Encoding: base64", message[0]);
                Assert.Equal("绘图出错: Zmax < Zmin", Encoding.UTF8.GetString(Convert.FromBase64String(message[1])));
            }
            finally
            {
                smtp.Kill();
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
        }
    }
}
