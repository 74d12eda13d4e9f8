// Stands in for the VPN service's HTTP API, which can't be had here. It answers the program's
// three GET calls from the accounts and gateway servers in data.json, kept in memory.
using System.Net;
using System.Text.Json;

namespace VpnApi
{
    public class Account
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string GatewayId { get; set; }
        public string CountryCode { get; set; }
    }

    public class Server
    {
        public string Name { get; set; }
        public string CountryCode { get; set; }
        public string IPAddress { get; set; }
        public string Protocol { get; set; }
    }

    public class Data
    {
        public List<Account> Accounts { get; set; }
        public List<Server> Servers { get; set; }
    }

    public static class ApiServer
    {
        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
            Console.WriteLine("Listening; press Ctrl+C to stop.");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Loads data.json and answers on the prefix, such as http://127.0.0.1:5080/, until the listener is closed.</summary>
        public static HttpListener Start(string prefix)
        {
            Data data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            int skip = new Uri(prefix).AbsolutePath.Length;
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    string[] path = context.Request.Url.AbsolutePath.Substring(skip).Split('/').Select(Uri.UnescapeDataString).ToArray();
                    (int status, object body) = Answer(data, path);
                    byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(body);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static (int, object) Answer(Data data, string[] path)
        {
            string command = path[0];
            bool known = path.Length == 3 && (command == "getauthenticate" || command == "getserverlist")
                || path.Length == 4 && command == "getchangesubscriptioncountry";
            if (!known) return (404, new { ErrorMessage = "Not found." });
            Account account = data.Accounts.Find(a => a.Username == path[1]);
            if (command == "getauthenticate")
            {
                return account != null && account.Password == path[2] ? Login(account) : (200, new { ErrorMessage = "The username or password is wrong." });
            }
            if (account == null || account.GatewayId != path[2]) return (200, new { ErrorMessage = "No account has that username and gateway." });
            if (command == "getserverlist") return (200, new { GatewayServers = data.Servers });
            if (!data.Servers.Exists(s => s.CountryCode == path[3])) return (200, new { ErrorMessage = "No server stands in " + path[3] + "." });
            account.CountryCode = path[3];
            return Login(account);
        }

        static (int, object) Login(Account account)
        {
            return (200, new { VPNGatewayID = account.GatewayId, SubscribedCountryCode = account.CountryCode });
        }
    }
}
