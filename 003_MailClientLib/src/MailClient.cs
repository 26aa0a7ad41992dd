/*
 * Sends mail in two ways, both built from the same address, title and body properties: over SMTP
 * through SendMail, or by opening the system's mailto handler through OpenMailer. SendMail parses
 * semicolon-separated address lists, passes text through a Shift_JIS round trip, and writes
 * display names and the subject as Base64 encoded-words. OpenMailer builds the mailto text with
 * GetMailToText and measures its Shift_JIS byte length. When that length is over 2000, it asks the
 * caller whether to go on, copies the body to the clipboard and reopens without it. The sender and
 * server properties must be set before SendMail is called.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Net;
using System.Net.Mail;

namespace MailClientLib
{
    public class MailClient
    {
        /// <summary>
        /// Normal puts the escaped body into the mailto text; TitleAddr leaves the body out.
        /// </summary>
        public enum MailGenerateOption
        {
            Normal = 0,
            TitleAddr = 1
        }
        /// <summary>
        /// Receives the Shift_JIS byte count of the mailto text; a task result of false cancels
        /// OpenMailer.
        /// </summary>
        public delegate Task<bool> TextOverConfirmHandler(int count);

        #region メール表示用プロパティ

        /// <summary>あて先</summary>
        public string ToAddr { get; set; } = "";
        /// <summary>CC</summary>
        public string CCAddr { get; set; } = "";
        /// <summary>BCC</summary>
        public string BCCAddr { get; set; } = "";
        /// <summary>タイトル</summary>
        public string Title { get; set; } = "";
        /// <summary>本文</summary>
        public string Content { get; set; } = "";

        #endregion

        #region メール送信プロパティ

        /// <summary>優先度</summary>
        public int Priority { get; set; }
        /// <summary>メールサーバー</summary>
        public string SMTPServerAddr { get; set; }
        /// <summary>メールサーバーポート</summary>
        public int SMTPServerPort { get; set; }
        /// <summary>メール送信ユーザ名</summary>
        public string SMTPUserName { get; set; }
        /// <summary>メール送信パスワード</summary>
        public string SMTPPassword { get; set; }
        /// <summary>送信者</summary>
        public string SenderName { get; set; }
        /// <summary>送信者アドレス</summary>
        public string SenderAddr { get; set; }

        #endregion

        public MailClient()
        {
        }

        public void SendMail()
        {
            System.Net.Mail.MailMessage oMsg = new System.Net.Mail.MailMessage();
            // The encoding from code page 50220 is used for every header encoded-word and for the
            // plain-text body.
            Encoding enc = Encoding.GetEncoding(50220);

            // Both sender fields must be set and non-empty before anything else is built.
            if (string.IsNullOrEmpty(this.SenderAddr) || string.IsNullOrEmpty(this.SenderName))
            {
                throw new Exception("メールの送信者情報が指定されていません。メール設定を行ってください。");
            }

            oMsg.From = new System.Net.Mail.MailAddress(this.SenderAddr, EncodeMailHeader(this.SenderName, enc));

            // A trailing semicolon or an empty list gives empty pieces, which are skipped:
            // "a@x;b@y;" yields three pieces and two recipients. Each piece may carry a display
            // name such as "Name <a@x>"; a malformed piece throws here, before anything is sent.
            foreach (string addr in this.ToAddr.Split(';'))
            {
                if (addr != "")
                {
                    System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(ToShiftJis(addr));
                    oMsg.To.Add(new System.Net.Mail.MailAddress(m.Address, EncodeMailHeader(m.DisplayName, enc)));
                }
            }

            // CC follows the same parsing rules as To.
            foreach (string addr in this.CCAddr.Split(';'))
            {
                if (addr != "")
                {
                    System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(ToShiftJis(addr));
                    oMsg.CC.Add(new System.Net.Mail.MailAddress(m.Address, EncodeMailHeader(m.DisplayName, enc)));
                }
            }

            // BCC follows the same parsing rules as To.
            foreach (string addr in this.BCCAddr.Split(';'))
            {
                if (addr != "")
                {
                    System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(ToShiftJis(addr));
                    oMsg.Bcc.Add(new System.Net.Mail.MailAddress(m.Address , EncodeMailHeader(m.DisplayName, enc)));
                }
            }

            oMsg.Subject = EncodeMailHeader(ToShiftJis(this.Title), enc);

            oMsg.Priority = System.Net.Mail.MailPriority.Normal;
            // Only the sign counts: 5 maps to High, -1 to Low and 0 stays Normal.
            if (this.Priority > 0)
            {
                oMsg.Priority = System.Net.Mail.MailPriority.High;
            }
            else if(this.Priority < 0)
            {
                oMsg.Priority = System.Net.Mail.MailPriority.Low;
            }

            AlternateView av1 = System.Net.Mail.AlternateView.CreateAlternateViewFromString(this.Content.Replace("\n","\r\n"), enc, "text/plain");
            av1.TransferEncoding = System.Net.Mime.TransferEncoding.SevenBit;

            oMsg.AlternateViews.Add(av1);

            oMsg.IsBodyHtml = true;

            System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();

            // This check runs only after the message has been built, so a missing (null or empty)
            // server is reported after any address parse errors.
            if (string.IsNullOrEmpty(this.SMTPServerAddr))
            {
                throw new Exception("メールサーバーが指定されていません。メール設定を行ってください。");
            }

            client.Host = this.SMTPServerAddr;
            client.Port = this.SMTPServerPort;
            client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
            // Credentials are set even when the user name and password are null.
            client.Credentials = new NetworkCredential(this.SMTPUserName, this.SMTPPassword);

            // Both objects are disposed even when Send throws, and the exception still reaches the
            // caller.
            try
            {
                client.Send(oMsg);
            }
            finally
            {
                oMsg.Dispose();
                client.Dispose();
            }
        }

        public bool OpenMailer(TextOverConfirmHandler handler)
        {
            string mailtoText = this.GetMailToText();
            // Title and body are percent-escaped as UTF-8, so one Japanese character adds nine
            // ASCII bytes, e.g. "%E3%81%82". Unescaped address characters count at their Shift_JIS
            // width.
            int count = GetSjisCount(mailtoText);
            if(count > 2000)
            {
                // Result blocks until the handler's task finishes; on false nothing is copied or
                // opened.
                if(!handler.Invoke(count).Result)
                {
                    return false;
                }
                // The clipboard is set through the application's dispatcher, and it receives the
                // raw, unescaped Content.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Clipboard.SetDataObject(Content);
                });
                // The rebuilt URI leaves out the body, so it only has to be pasted in from the
                // clipboard.
                mailtoText = GetMailToText(MailGenerateOption.TitleAddr);
            }
            System.Diagnostics.Process.Start(ToShiftJis(mailtoText));
            return true;
        }

        /// <summary>
        /// Builds "mailto:TO?cc=CC&amp;bcc=BCC&amp;subject=S&amp;body=B". The cc and bcc parameters
        /// are always present even when empty, and only the subject and body are escaped.
        /// </summary>
        public string GetMailToText(MailGenerateOption option = MailGenerateOption.Normal)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("mailto:");
            builder.Append(this.ToAddr);
            builder.Append("?cc=" + this.CCAddr);
            builder.Append("&bcc=" + this.BCCAddr);
            builder.Append("&subject=" + ReplaceChar(this.Title));
            if (option == MailGenerateOption.Normal)
            {
                builder.Append("&body=" + ReplaceChar(this.Content));
            }
            return builder.ToString();
        }

        protected string ReplaceChar(string str)
        {
            return Uri.EscapeDataString(str.Replace("　", "  "));
        }

        public static int GetSjisCount(string str)
        {
            Encoding es = Encoding.GetEncoding("Shift_JIS");
            return es.GetByteCount(str);
        }

        /// <summary>
        /// Converts UTF-16 to Shift_JIS and back, so characters with no Shift_JIS mapping come back
        /// as the encoding's fallback character.
        /// </summary>
        public static string ToShiftJis(string unicodeStrings)
        {

            var unicode = Encoding.Unicode;
            var bytes = unicode.GetBytes(unicodeStrings);

            var shiftjis = Encoding.GetEncoding("shift_jis");
            var shiftBytes = Encoding.Convert(unicode, shiftjis, bytes);

            var shiftchars = new char[shiftjis.GetCharCount(shiftBytes, 0, shiftBytes.Length)];
            shiftjis.GetChars(shiftBytes, 0, shiftBytes.Length, shiftchars, 0);

            return new string(shiftchars);
        }

        public static string EncodeMailHeader(string str, Encoding enc)
        {
            // Covers addresses with no display name, whose DisplayName is empty; a null str would
            // fail in enc.GetBytes.
            if (str == "")
            {
                return "";
            }

            // Base64に変換する
            string s = Convert.ToBase64String(enc.GetBytes(str));
            // encoded-wordにして返す
            s = string.Format("=?{0}?B?{1}?=", enc.BodyName, s);
            return s;

        }


}
}
