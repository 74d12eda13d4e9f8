// Stands in for OpenVPN's openvpn.exe, which can't run here: there is no VPN server to connect to.
// It reads the remote and proto from --config, speaks OpenVPN's management interface on the
// --management address and port, and goes through the states of a connection without opening a
// tunnel.
using System.Net;
using System.Net.Sockets;

string Argument(string name, int index = 1) => args[Array.IndexOf(args, name) + index];

string config = Argument("--config");
if (!File.Exists(config))
{
    Console.Error.WriteLine("Options error: In [CMD-LINE]:1: Error opening configuration file: " + config);
    return 1;
}
string host = "", port = "1194", proto = "udp";
foreach (string line in File.ReadAllLines(config))
{
    string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length > 1 && words[0] == "proto") proto = words[1];
    if (words.Length > 1 && words[0] == "remote")
    {
        host = words[1];
        if (words.Length > 2) port = words[2];
    }
}

var listener = new TcpListener(IPAddress.Parse(Argument("--management")), int.Parse(Argument("--management", 2)));
listener.Start();
using TcpClient client = listener.AcceptTcpClient();
listener.Stop();
var reader = new StreamReader(client.GetStream());
var writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true };
void Send(string line) { lock (writer) writer.WriteLine(line); }
void State(string name, string rest) => Send(">STATE:" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "," + name + "," + rest);

Send(">INFO:OpenVPN Management Interface Version 5 -- type 'help' for more info");
if (args.Contains("--management-hold")) Send(">HOLD:Waiting for hold release:0");
int interval = 0;
bool username = false, password = false;
Timer byteCount = null;
string command;
while ((command = reader.ReadLine()) != null)
{
    string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
        case "state":
            Send("SUCCESS: real-time state notification set to " + words.ElementAtOrDefault(1));
            break;
        case "bytecount":
            interval = int.Parse(words[1]);
            Send("SUCCESS: bytecount interval changed");
            break;
        case "hold":
            Send("SUCCESS: hold release succeeded");
            State("RESOLVE", ",,,,,");
            State(proto.StartsWith("tcp") ? "TCP_CONNECT" : "WAIT", ",,,,,");
            Send(">PASSWORD:Need 'Auth' username/password");
            break;
        case "username":
        case "password":
            // Any username and password are accepted and nothing checks them, whereas real OpenVPN
            // passes them to the server, which can refuse them with AUTH_FAILED.
            if (words[0] == "username") username = true; else password = true;
            Send("SUCCESS: 'Auth' " + words[0] + " entered, but not yet verified");
            if (username && password && byteCount == null)
            {
                foreach (string name in new[] { "AUTH", "GET_CONFIG", "ASSIGN_IP", "ADD_ROUTES" }) State(name, ",,,,,");
                State("CONNECTED", "SUCCESS,10.8.0.2," + host + "," + port + ",,");
                long bytesIn = 0, bytesOut = 0;
                byteCount = new Timer(_ =>
                {
                    // The counts grow by random amounts on each tick rather than by measured
                    // traffic.
                    bytesIn += Random.Shared.Next(1000, 100000);
                    bytesOut += Random.Shared.Next(100, 10000);
                    if (interval > 0) Send(">BYTECOUNT:" + bytesIn + "," + bytesOut);
                }, null, 0, Math.Max(interval, 1) * 1000);
            }
            break;
        case "signal" when words.ElementAtOrDefault(1) == "SIGTERM":
            Send("SUCCESS: signal SIGTERM thrown");
            State("EXITING", "SIGTERM,,,,,");
            return 0;
        default:
            Send("ERROR: unknown command");
            break;
    }
}
return 0;
