// Test fixture: runs Debian's snmpd on 127.0.0.2 and a free UDP port with snmpd.conf and a private persistent directory; stops it on Dispose.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace LANLANIA.Tests
{
    [CollectionDefinition("snmpd")]
    public class SnmpdCollection : ICollectionFixture<SnmpdFixture>
    {
    }

    public sealed class SnmpdFixture : IDisposable
    {
        public const string Address = "127.0.0.2";
        public const string Community = "public";
        public const string SysName = "lanlania-test-agent";
        public const string Md5DesUser = "md5des";
        public const string Md5DesAuthPassword = "md5authpass";
        public const string Md5DesPrivPassword = "md5privpass";
        public const string ShaAesUser = "shaaes";
        public const string ShaAesAuthPassword = "shaauthpass";
        public const string ShaAesPrivPassword = "shaprivpass";

        // v2c get of sysName.0 with community "public", request-id 1.
        private static readonly byte[] Probe =
        {
            0x30, 0x26, 0x02, 0x01, 0x01, 0x04, 0x06, 0x70, 0x75, 0x62, 0x6C, 0x69, 0x63,
            0xA0, 0x19, 0x02, 0x01, 0x01, 0x02, 0x01, 0x00, 0x02, 0x01, 0x00,
            0x30, 0x0E, 0x30, 0x0C, 0x06, 0x08, 0x2B, 0x06, 0x01, 0x02, 0x01, 0x01, 0x05, 0x00, 0x05, 0x00
        };

        private readonly Process process;
        private readonly string dir;
        private readonly StringBuilder output = new StringBuilder();

        public SnmpdFixture()
        {
            dir = Path.Combine(Path.GetTempPath(), "lanlania-snmpd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string conf = Path.Combine(dir, "snmpd.conf");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "snmpd.conf"), conf);
            // Binding port 0 makes the OS pick a free UDP port on Address. The socket is closed at
            // the end of the using block, so snmpd can bind that port.
            using (var free = new UdpClient(new IPEndPoint(IPAddress.Parse(Address), 0)))
                Port = ((IPEndPoint)free.Client.LocalEndPoint).Port;

            // Uses /usr/sbin/snmpd if it exists, otherwise looks snmpd up on PATH. -f keeps snmpd
            // in the foreground, so the started Process is snmpd itself and Kill stops it. -Lo
            // sends its log to stdout, which is captured. -C limits snmpd to the file given by -c.
            var start = new ProcessStartInfo(File.Exists("/usr/sbin/snmpd") ? "/usr/sbin/snmpd" : "snmpd",
                "-f -Lo -C -r -c \"" + conf + "\" -p \"" + Path.Combine(dir, "snmpd.pid") + "\" --persistentDir=\"" + dir + "\" udp:" + Address + ":" + Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // Points the config and MIB search at the private directory, so snmpd reads no files
            // from outside it.
            start.EnvironmentVariables["SNMPCONFPATH"] = dir;
            start.EnvironmentVariables["MIBS"] = "";
            start.EnvironmentVariables["MIBDIRS"] = dir;
            process = new Process { StartInfo = start };
            // The handlers run on other threads, so appends and the read in WaitUntilAnswering
            // take the same lock.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            // Both pipes are drained from the start, so snmpd never blocks on a full pipe.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The constructor returns only once snmpd answers; otherwise it throws.
            WaitUntilAnswering();
        }

        public int Port { get; }

        private void WaitUntilAnswering()
        {
            var endPoint = new IPEndPoint(IPAddress.Parse(Address), Port);
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Parse(Address), 0)))
            {
                // Each receive times out after 250 ms, so the probe is resent until a reply comes,
                // 20 s pass or snmpd exits.
                client.Client.ReceiveTimeout = 250;
                Stopwatch watch = Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 20000 && !process.HasExited)
                {
                    client.Send(Probe, Probe.Length, endPoint);
                    try
                    {
                        IPEndPoint from = null;
                        // Any non-empty reply counts as ready; its content is not checked.
                        if (client.Receive(ref from).Length > 0)
                            return;
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
            string log;
            lock (output)
                log = output.ToString();
            // A constructor that throws yields no object, so nothing else could dispose the
            // process and the directory.
            Dispose();
            throw new InvalidOperationException("snmpd did not answer on " + endPoint + ":" + Environment.NewLine + log);
        }

        public void Dispose()
        {
            // Swallows the InvalidOperationException thrown if the process exits between the check
            // and Kill.
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
            try
            {
                // Cleanup failures are ignored so they don't fail the tests.
                Directory.Delete(dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
