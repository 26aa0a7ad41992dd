/*
 * Sends one mail from the command line. It writes the server and sender arguments into the shared
 * MailConfigModel, then builds a MailClient from that configuration plus the recipients, subject
 * and body file. It prints the mail's text and then sends it. The exit code is 1 for too few
 * arguments, 2 when sending throws and 0 when the mail is sent.
 */
using System;
using System.IO;
using MailClientLib;
using NippoDataLib.SQLite.Core.Models;

namespace MailExample
{
    /// <summary>
    /// Does the caller's part for the mail library:
    /// MailExample.exe host port senderName senderAddress to subject bodyFile [cc [bcc]]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Seven arguments are required. cc and bcc are positions 7 and 8, and an absent one
            // becomes an empty string.
            if (args.Length < 7)
            {
                Console.WriteLine("usage: MailExample.exe host port senderName senderAddress to subject bodyFile [cc [bcc]]");
                return 1;
            }

            // Stored as the settings screen does; each change is saved.
            var config = MailConfigModel.GetInstance();
            config.SMTPServer = args[0];
            // int.Parse runs outside the try, so a port that is not a number ends the program with
            // an exception rather than exit code 2.
            config.PortNo = int.Parse(args[1]);
            config.SenderName = args[2];
            config.SenderAddress = args[3];

            // The SMTP account name and password are not arguments. They come from whatever the
            // configuration instance already holds.
            var client = new MailClient()
            {
                SMTPServerAddr = config.SMTPServer,
                SMTPServerPort = config.PortNo,
                SMTPUserName = config.MailAccountName,
                SMTPPassword = config.Password,
                SenderName = config.SenderName,
                SenderAddr = config.SenderAddress,
                ToAddr = args[4],
                CCAddr = args.Length > 7 ? args[7] : "",
                BCCAddr = args.Length > 8 ? args[8] : "",
                Title = args[5],
                Content = File.ReadAllText(args[6]),
            };
            Console.WriteLine(client.GetMailToText());
            try
            {
                client.SendMail();
                Console.WriteLine("sent");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("not sent: " + ex.Message);
                return 2;
            }
        }
    }
}
