/*
 * Describes one gateway server in a server-list reply: its name, country, address and protocol.
 */
namespace ValteLio.Model
{
    public class Server
    {
        public string Name { get; set; }

        public string CountryCode { get; set; }

        public string IPAddress { get; set; }

        public string Protocol { get; set; }
    }
}
