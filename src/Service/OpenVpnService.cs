/*
 * Runs OpenVPN held at its start; a background thread then connects to its management port, turns
 * on state and byte-count reports, releases the hold and passes each reported line on to
 * OpenVpnState. The credentials kept by StartOpenVpn are sent when OpenVPN asks for them. The
 * writer field is shared by that thread and StopOpenVpn. When the connection ends, the thread
 * waits for the process to exit and reports NOPROCESS.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ValteLio.Service
{
    /// <summary>
    /// Runs openvpn.exe from the openvpn folder beside the program and drives it through OpenVPN's
    /// management interface, reporting its states and byte counts to OpenVpnState.
    /// </summary>
    public class OpenVpnService
    {
        public static OpenVpnService shared = new OpenVpnService();

        const string managementHost = "127.0.0.1";
        const int managementPort = 7505;

        /// <summary>
        /// Open only while Manage holds a management connection and null otherwise, so Send drops
        /// any command given at other times.
        /// </summary>
        StreamWriter writer;
        string username;
        string password;

        public void StartOpenVpn(string username, string password)
        {
            this.username = username;
            this.password = password;
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "openvpn");
            try
            {
                // --management-query-passwords makes OpenVPN ask for credentials over the
                // interface, and --management-hold makes it wait for "hold release", so reports
                // are on before connecting begins.
                ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(folder, "openvpn.exe"),
                    "--config client.ovpn --management " + managementHost + " " + managementPort + " --management-query-passwords --management-hold");
                startInfo.WorkingDirectory = folder;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                Process process = Process.Start(startInfo);
                Thread thread = new Thread(() => Manage(process));
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception e)
            {
                Logger.Log("OpenVPN could not be started: " + e);
                // No thread starts on this path, so no NOPROCESS follows this ERROR.
                OpenVpnState.UpdateState("ERROR", e.Message);
            }
        }

        /// <summary>
        /// Sends SIGTERM over the management interface; with no OpenVPN running it does nothing.
        /// </summary>
        public void StopOpenVpn()
        {
            Send("signal SIGTERM");
        }

        void Manage(Process process)
        {
            TcpClient client = null;
            // Retries every 100 ms until the interface accepts. If the process exits first, as
            // with a missing config, client stays null and only NOPROCESS is reported.
            while (client == null && !process.HasExited)
            {
                try
                {
                    client = new TcpClient(managementHost, managementPort);
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            if (client != null)
            {
                using (client)
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    writer = new StreamWriter(client.GetStream());
                    writer.NewLine = "\n";
                    writer.AutoFlush = true;
                    // Reports are turned on before the hold is released, with byte counts every
                    // second, so no state of the connection is missed.
                    Send("state on");
                    Send("bytecount 1");
                    Send("hold release");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        HandleLine(line);
                    }
                    // Later Send calls write nothing once the connection has closed.
                    writer = null;
                }
            }
            process.WaitForExit();
            OpenVpnState.UpdateState("NOPROCESS", "");
        }

        void HandleLine(string line)
        {
            if (line.StartsWith(">STATE:"))
            {
                string[] fields = line.Substring(">STATE:".Length).Split(',');
                OpenVpnState.UpdateState(fields[1], fields[2]);
            }
            else if (line.StartsWith(">BYTECOUNT:"))
            {
                string[] fields = line.Substring(">BYTECOUNT:".Length).Split(',');
                OpenVpnState.UpdateByteCount(long.Parse(fields[0]), long.Parse(fields[1]));
            }
            else if (line.StartsWith(">PASSWORD:Need 'Auth'"))
            {
                Send("username \"Auth\" " + Quote(username));
                Send("password \"Auth\" " + Quote(password));
            }
        }

        static string Quote(string value)
        {
            // Backslashes are escaped before quotes, so the added escapes aren't doubled: se"cr\et
            // becomes "se\"cr\\et".
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        void Send(string command)
        {
            // Serializes writes from the management thread and from callers of StopOpenVpn.
            lock (this)
            {
                writer?.WriteLine(command);
            }
        }
    }
}
