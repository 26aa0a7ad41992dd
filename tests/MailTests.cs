/*
 * Checks the mail client end to end. A client built with a fixed sender, recipients and text sends
 * to an SmtpReceiver on a free local port, and the received envelope and bytes are compared with
 * headers made by EncodeMailHeader. Other tests cover the errors raised before sending, the mailto
 * text, and the mail settings that MailConfigModel writes on each property change.
 */
using System;
using System.Text;
using MailClientLib;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.Properties;
using Xunit;

namespace NippoDataLib.Tests
{
    public class MailTests
    {
        private static MailClient NewClient(int port)
        {
            // ToAddr carries a display name and a trailing separator. The send test expects only
            // the bare address in the envelope, and the name, encoded, in the To header.
            return new MailClient()
            {
                SMTPServerAddr = "127.0.0.1",
                SMTPServerPort = port,
                SenderName = "日報 太郎",
                SenderAddr = "sender@example.com",
                ToAddr = "上司 <boss@example.com>;",
                CCAddr = "cc@example.com",
                BCCAddr = "bcc@example.com",
                Title = "日報 4/1",
                Content = "本日の業務\nDesign",
            };
        }

        [Theory]
        [InlineData(1, "X-Priority: 1")]
        [InlineData(0, "Priority: normal")]
        [InlineData(-2, "X-Priority: 5")]
        public void SendMailDeliversOverSmtp(int priority, string priorityHeader)
        {
            var receiver = new SmtpReceiver();
            var client = NewClient(receiver.Port);
            client.Priority = priority;
            client.SendMail();
            receiver.Wait();

            Assert.Equal("sender@example.com", receiver.MailFrom);
            // BCC is expected among the envelope recipients, after To and CC.
            Assert.Equal(new[] { "boss@example.com", "cc@example.com", "bcc@example.com" }, receiver.Recipients);
            // The same encoding decodes the received bytes and builds the expected encoded
            // headers, so the comparison does not depend on what the encoded words look like.
            var enc = Encoding.GetEncoding(50220);
            var data = enc.GetString(receiver.Data);
            Assert.Contains("From: \"" + MailClient.EncodeMailHeader("日報 太郎", enc) + "\" <sender@example.com>", data);
            Assert.Contains("To: \"" + MailClient.EncodeMailHeader("上司", enc) + "\" <boss@example.com>", data);
            Assert.Contains("Subject: " + MailClient.EncodeMailHeader("日報 4/1", enc), data);
            Assert.Contains(priorityHeader, data);
            // The body's LF is expected to arrive as CRLF.
            Assert.Contains("本日の業務\r\nDesign", data);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void SendMailWantsSenderAndServer(string missing)
        {
            var client = NewClient(25);
            client.SenderAddr = missing;
            // Null and empty both count as missing. No receiver listens on port 25 here, so the
            // expected messages show that this check comes before any connection.
            Assert.Equal("メールの送信者情報が指定されていません。メール設定を行ってください。", Assert.Throws<Exception>(() => client.SendMail()).Message);

            client = NewClient(25);
            client.SMTPServerAddr = missing;
            Assert.Equal("メールサーバーが指定されていません。メール設定を行ってください。", Assert.Throws<Exception>(() => client.SendMail()).Message);
        }

        [Fact]
        public void MailToTextEscapesTheTitleAndBody()
        {
            var client = NewClient(25);
            client.Title = "日報　4/1";
            // The full-width space in the title is expected as two ASCII spaces before escaping,
            // while the address part stays unescaped. TitleAddr leaves out the body, which the
            // default option appends last.
            Assert.Equal("mailto:上司 <boss@example.com>;?cc=cc@example.com&bcc=bcc@example.com&subject=" + Uri.EscapeDataString("日報  4/1"),
                client.GetMailToText(MailClient.MailGenerateOption.TitleAddr));
            Assert.EndsWith("&body=" + Uri.EscapeDataString("本日の業務\nDesign"), client.GetMailToText());
            // Two per kanji and one per ASCII letter: 2 + 2 + 1 + 1 + 1 = 7.
            Assert.Equal(7, MailClient.GetSjisCount("日報abc"));
        }

        [Fact]
        public void MailSettingsAreSavedOnEachChange()
        {
            var config = new MailConfigModel();
            // A unique server name keeps a value saved by an earlier run from passing the test.
            var server = "smtp" + Guid.NewGuid().ToString("N") + ".example.com";
            config.SMTPServer = server;
            config.PortNo = 2525;
            config.SenderAddress = "sender@example.com";
            config.Password = "pass word";

            // Reload drops in-memory values, so the asserts that follow read what each setter
            // stored. The stored password must not hold the plain text, yet a new model reads it
            // back as typed.
            MailSettings.Default.Reload();
            Assert.DoesNotContain("pass word", MailSettings.Default.Password);
            var next = new MailConfigModel();
            Assert.Equal(server, next.SMTPServer);
            Assert.Equal(2525, next.PortNo);
            Assert.Equal("sender@example.com", next.SenderAddress);
            Assert.Equal("pass word", next.Password);
        }
    }
}
