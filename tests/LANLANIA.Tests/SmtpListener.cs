// Test helper: a minimal SMTP server on 127.0.0.1 and a free port that keeps each message's recipients and data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LANLANIA.Tests
{
    public sealed class SmtpListener : IDisposable
    {
        public class Message
        {
            public List<string> Recipients = new List<string>();
            public string Data = "";
        }

        /// <summary>
        /// Port 0 lets the system pick a free port. Port reads it back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<Message> messages = new List<Message>();

        public SmtpListener()
        {
            listener.Start();
            // A background thread, so a listener that is never disposed does not keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public List<Message> Messages
        {
            // Returns a copy taken under the lock, because the server thread adds to the list.
            get { lock (messages) return new List<Message>(messages); }
        }

        private void Serve()
        {
            // Dispose stops the listener. The blocked accept then throws, and the thread ends
            // quietly.
            try
            {
                // Clients are served one at a time, in order.
                while (true)
                    using (TcpClient client = listener.AcceptTcpClient())
                        Talk(new StreamReader(client.GetStream(), Encoding.ASCII), new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true });
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (IOException)
            {
            }
        }

        private void Talk(StreamReader reader, StreamWriter writer)
        {
            writer.WriteLine("220 localhost");
            var message = new Message();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string command = line.ToUpperInvariant();
                if (command.StartsWith("RCPT TO:"))
                    message.Recipients.Add(line.Substring(8).Trim(' ', '<', '>'));
                else if (command == "DATA")
                {
                    writer.WriteLine("354 end with <CRLF>.<CRLF>");
                    var data = new StringBuilder();
                    while ((line = reader.ReadLine()) != null && line != ".")
                        data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                    message.Data = data.ToString();
                    lock (messages)
                        messages.Add(message);
                    // Starts a fresh message so a second mail on the same connection does not
                    // inherit recipients.
                    message = new Message();
                }
                // Every command other than QUIT gets 250, including the end of DATA. Nothing is
                // checked or authenticated.
                writer.WriteLine(command == "QUIT" ? "221 bye" : "250 OK");
                if (command == "QUIT")
                    return;
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
