/*
 * Carries a server-list reply: the list of gateway servers, or an error message.
 */
using System.Collections.Generic;

namespace ValteLio.Model
{
    public class ServerResponse
    {
        public List<Server> GatewayServers { get; set; }

        public string ErrorMessage { get; set; }
    }
}
