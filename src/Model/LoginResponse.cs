/*
 * Carries a sign-in reply: the gateway ID and the subscribed country, or an error message.
 */
namespace ValteLio.Model
{
    public class LoginResponse
    {
        public string VPNGatewayID { get; set; }

        public string SubscribedCountryCode { get; set; }

        public string ErrorMessage { get; set; }
    }
}
