/*
 * Plays the server side of a single SMTP session for a test. The constructor binds to loopback on
 * port 0 so the system picks a free port, exposes it as Port, and starts accepting on a background
 * task. The client is then pointed at Port, and Wait must be called after sending, before the
 * envelope and Data are read.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace NippoDataLib.Tests
{
    /// <summary>
    /// A small SMTP receiver on 127.0.0.1 for one message: it keeps the envelope and the raw data.
    /// </summary>
    public class SmtpReceiver
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Task _session;

        public SmtpReceiver()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            // The task starts only after Port is set, so a caller can read Port as soon as the
            // constructor returns.
            _session = Task.Run(() => Receive());
        }

        public int Port { get; }
        public string MailFrom { get; private set; }
        public List<string> Recipients { get; } = new List<string>();
        public byte[] Data { get; private set; }

        public void Wait()
        {
            // Waits at most ten seconds and does not throw on timeout. The listener is stopped
            // either way, so after a timeout the properties may still be unset.
            _session.Wait(10000);
            _listener.Stop();
        }

        private void Receive()
        {
            using (var client = _listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            {
                // One code page both reads the lines and turns the collected message back into
                // bytes, so the test decodes Data with its own charset.
                var reader = new StreamReader(stream, Encoding.GetEncoding(28591));
                var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // The line is upper-cased only for matching. The address is cut from the
                    // original line, so its case is kept.
                    var command = line.ToUpperInvariant();
                    if (command.StartsWith("MAIL FROM:"))
                    {
                        // Drops the ten characters of "MAIL FROM:", then any angle brackets and
                        // spaces around the address.
                        MailFrom = line.Substring(10).Trim('<', '>', ' ');
                    }
                    else if (command.StartsWith("RCPT TO:"))
                    {
                        Recipients.Add(line.Substring(8).Trim('<', '>', ' '));
                    }
                    else if (command == "DATA")
                    {
                        writer.WriteLine("354 go on");
                        var data = new StringBuilder();
                        // Each line is stored with CRLF, and the lone dot that ends the message is
                        // left out.
                        while ((line = reader.ReadLine()) != ".")
                        {
                            data.Append(line).Append("\r\n");
                        }
                        Data = Encoding.GetEncoding(28591).GetBytes(data.ToString());
                    }
                    else if (command == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        // Returns before the 250 reply below. Every other command gets that reply,
                        // DATA included, once its message has been read.
                        return;
                    }
                    writer.WriteLine("250 ok");
                }
            }
        }
    }
}
