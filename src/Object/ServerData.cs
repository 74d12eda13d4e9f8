/*
 * Plain data for one listed server: its country, address, name and protocol, plus a flag image
 * name and two enabled values for display.
 */
namespace ValteLio.Object
{
    /// <summary>
    /// One row of ServerWindow's list.
    /// </summary>
    public class ServerData
    {
        public string CountryCode { get; set; }

        public string IPAddress { get; set; }

        public string serverName { get; set; }

        public string flagName { get; set; }

        public bool isEnabled { get; set; }

        public string serverEnable { get; set; }

        public string Protocol { get; set; }
    }
}
