/*
 * Holds process-wide static state shared by the windows. It keeps the API endpoint URLs built from
 * one configured base, the signed-in credentials, and the gateway and country returned by
 * authentication. It also keeps the fetched server list, the chosen server and two OpenVPN client
 * profile templates. LoginWindow fills these fields in order: credentials and gateway data first,
 * then servers and selectedServer. Static initializers run in textual order, so baseURL must stay
 * declared above the URLs that concatenate it; otherwise they would read null and become only
 * their suffix.
 */
using ValteLio.Model;
using System.Collections.Generic;

namespace ValteLio
{
    public class AppData
    {
        /// <summary>
        /// Read from application settings once, at type initialization, so changing the setting
        /// later does not update the derived URLs below.
        /// </summary>
        public static string baseURL = Properties.Settings.Default.api_url;

        /// <summary>
        /// LoginWindow appends the username, a slash and the escaped password to this.
        /// </summary>
        public static string authenticateURL = baseURL + "getauthenticate/";

        /// <summary>
        /// LoginWindow appends the username, a slash and vpnGatewayId to this.
        /// </summary>
        public static string serverListURL = baseURL + "getserverlist/";

        /// <summary>
        /// Built from baseURL the same way as the other endpoints.
        /// </summary>
        public static string changeSubscriptionCountryURL = baseURL + "getchangesubscriptioncountry/";

        /// <summary>
        /// Set only after a successful authentication response with no ErrorMessage.
        /// </summary>
        public static string username;

        public static string password;

        /// <summary>
        /// Taken from the authentication response; it also forms the last path segment of the
        /// server-list request.
        /// </summary>
        public static string vpnGatewayId;

        /// <summary>
        /// Compared with each server's CountryCode to pick selectedServer.
        /// </summary>
        public static string subscribedCountryCode;

        /// <summary>
        /// Replaced wholesale by the server-list response and null until that response arrives.
        /// </summary>
        public static List<Server> servers;

        /// <summary>
        /// The last server in the list whose CountryCode equals subscribedCountryCode; it is left
        /// unchanged when none match.
        /// </summary>
        public static Server selectedServer;

        /// <summary>
        /// TCP profile as a verbatim string. auth-user-pass names no file, so the username and
        /// password are supplied at connect time. The CA certificate is embedded inline between the
        /// ca tags, and persist-key and persist-tun keep the key and tunnel across restarts.
        /// </summary>
        public static string ovpnConfig = @"
client
dev tun
proto tcp


nobind
route-method exe
route-delay 2
resolv-retry infinite


persist-key
persist-tun


auth-user-pass
# ca ca.crt
<ca>
-----BEGIN CERTIFICATE-----
MIIEdzCCA1+gAwIBAgIUBISbjTGHvYlxDH5WJtUo7wEgxYQwDQYJKoZIhvcNAQEF
BQAwfTELMAkGA1UEBhMCR0IxCzAJBgNVBAgTAkdCMRIwEAYDVQQHEwlFZGluYnVy
Z2gxETAPBgNVBAoTCFNjb3Rob3N0MRQwEgYDVQQDEwtTY290aG9zdCBDQTEkMCIG
CSqGSIb3DQEJARYVc3VwcG9ydEBzY290aG9zdHMuY29tMB4XDTE5MDgyMTA1MjE0
M1oXDTM5MDgxNjA1MjE0M1owfTELMAkGA1UEBhMCR0IxCzAJBgNVBAgTAkdCMRIw
EAYDVQQHEwlFZGluYnVyZ2gxETAPBgNVBAoTCFNjb3Rob3N0MRQwEgYDVQQDEwtT
Y290aG9zdCBDQTEkMCIGCSqGSIb3DQEJARYVc3VwcG9ydEBzY290aG9zdHMuY29t
MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEArPRG4fyrQHy+hQ8hRsOA
khTuz0CGikhGlwXdCw9Eba5i+YtuEbq7FtQD1fgliB0ZZmDMy1IRIM2wLYTeBmBw
Ns+CCfS3kgZUN+YUeBUd5F7dOBDq6nyr6ZQ2jJwsmsLLOGJrVJaDXg1Oadrd4R98
NWd1s9sXzYxsCGcxaqdn1WniIiwKfG/CuXg7MgcdVXa9D/uzrc2Lrr6pd0NFr+u6
A7G8Jb2KPpRSCg1VzkHvItCsbtw9tZ8H9USXp4f4ughbGac/MpjVCnOrVXXnbYJs
zxPWHcMLJRiA/drygr7H31Iyx/X4pM10TrPbI4eH9gvcArSiCWG7zMfqtzrzB+hC
TQIDAQABo4HuMIHrMB0GA1UdDgQWBBTzd9q00EGaZqrv9DeyhG2dVA67djCBuwYD
VR0jBIGzMIGwgBTzd9q00EGaZqrv9DeyhG2dVA67dqGBgaR/MH0xCzAJBgNVBAYT
AkdCMQswCQYDVQQIEwJHQjESMBAGA1UEBxMJRWRpbmJ1cmdoMREwDwYDVQQKEwhT
Y290aG9zdDEUMBIGA1UEAxMLU2NvdGhvc3QgQ0ExJDAiBgkqhkiG9w0BCQEWFXN1
cHBvcnRAc2NvdGhvc3RzLmNvbYIUBISbjTGHvYlxDH5WJtUo7wEgxYQwDAYDVR0T
BAUwAwEB/zANBgkqhkiG9w0BAQUFAAOCAQEAfJSwsyln4DZXvpmxQxwo7JF85zBf
Ah2PrtNk3d8T93Gz7zO5woLF8VXJbDmn/3Eg0m10RmQHM/CDsuf8pFwSIX6WHebM
CUFF0dNeQHl39xt+yCdNcnx4io3SphscMe/7lWnZMB9naGYdHEPo8W6jzCwxKrLT
iuTqHYT0UJ+q6yDZ2d0yTjNi3JfmN+O/A2tXKLDpw5ZyMuU45EQnoFqGYP4cn0NH
5KkfcsQp0L3UmVTlTgTzFE1q6OEn6qLzKnlii3/TN169ft5nAgwy+1V2e+ADjKxf
zQsdHhnoVZ+qsd8xLWE2TDHEMwUJbJfbH8uLV9pfOwpP1SUAJNnON2Iohw==
-----END CERTIFICATE-----
</ca>
        
verb 3
";

        /// <summary>
        /// UDP variant of the same profile. It adds remote-cert-tls server, an inline tls-auth key
        /// with key-direction 1 for the client side, auth-nocache, float and comp-lzo no, and
        /// embeds the same CA block.
        /// </summary>
        public static string ovpnConfigUdp = @"
# connection part
client
nobind
float
dev tun
resolv-retry infinite
proto udp
remote-cert-tls server

route-method exe
route-delay 2
comp-lzo no

persist-key
persist-tun

# authentication
auth-nocache
auth-user-pass

# verbosity of logging
verb 3

tls-client
key-direction 1
<tls-auth>
-----BEGIN OpenVPN Static key V1-----
TLS_AUTH_STATIC_KEY_PLACEHOLDER
-----END OpenVPN Static key V1-----
</tls-auth>
<ca>
-----BEGIN CERTIFICATE-----
MIIEdzCCA1+gAwIBAgIUBISbjTGHvYlxDH5WJtUo7wEgxYQwDQYJKoZIhvcNAQEF
BQAwfTELMAkGA1UEBhMCR0IxCzAJBgNVBAgTAkdCMRIwEAYDVQQHEwlFZGluYnVy
Z2gxETAPBgNVBAoTCFNjb3Rob3N0MRQwEgYDVQQDEwtTY290aG9zdCBDQTEkMCIG
CSqGSIb3DQEJARYVc3VwcG9ydEBzY290aG9zdHMuY29tMB4XDTE5MDgyMTA1MjE0
M1oXDTM5MDgxNjA1MjE0M1owfTELMAkGA1UEBhMCR0IxCzAJBgNVBAgTAkdCMRIw
EAYDVQQHEwlFZGluYnVyZ2gxETAPBgNVBAoTCFNjb3Rob3N0MRQwEgYDVQQDEwtT
Y290aG9zdCBDQTEkMCIGCSqGSIb3DQEJARYVc3VwcG9ydEBzY290aG9zdHMuY29t
MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEArPRG4fyrQHy+hQ8hRsOA
khTuz0CGikhGlwXdCw9Eba5i+YtuEbq7FtQD1fgliB0ZZmDMy1IRIM2wLYTeBmBw
Ns+CCfS3kgZUN+YUeBUd5F7dOBDq6nyr6ZQ2jJwsmsLLOGJrVJaDXg1Oadrd4R98
NWd1s9sXzYxsCGcxaqdn1WniIiwKfG/CuXg7MgcdVXa9D/uzrc2Lrr6pd0NFr+u6
A7G8Jb2KPpRSCg1VzkHvItCsbtw9tZ8H9USXp4f4ughbGac/MpjVCnOrVXXnbYJs
zxPWHcMLJRiA/drygr7H31Iyx/X4pM10TrPbI4eH9gvcArSiCWG7zMfqtzrzB+hC
TQIDAQABo4HuMIHrMB0GA1UdDgQWBBTzd9q00EGaZqrv9DeyhG2dVA67djCBuwYD
VR0jBIGzMIGwgBTzd9q00EGaZqrv9DeyhG2dVA67dqGBgaR/MH0xCzAJBgNVBAYT
AkdCMQswCQYDVQQIEwJHQjESMBAGA1UEBxMJRWRpbmJ1cmdoMREwDwYDVQQKEwhT
Y290aG9zdDEUMBIGA1UEAxMLU2NvdGhvc3QgQ0ExJDAiBgkqhkiG9w0BCQEWFXN1
cHBvcnRAc2NvdGhvc3RzLmNvbYIUBISbjTGHvYlxDH5WJtUo7wEgxYQwDAYDVR0T
BAUwAwEB/zANBgkqhkiG9w0BAQUFAAOCAQEAfJSwsyln4DZXvpmxQxwo7JF85zBf
Ah2PrtNk3d8T93Gz7zO5woLF8VXJbDmn/3Eg0m10RmQHM/CDsuf8pFwSIX6WHebM
CUFF0dNeQHl39xt+yCdNcnx4io3SphscMe/7lWnZMB9naGYdHEPo8W6jzCwxKrLT
iuTqHYT0UJ+q6yDZ2d0yTjNi3JfmN+O/A2tXKLDpw5ZyMuU45EQnoFqGYP4cn0NH
5KkfcsQp0L3UmVTlTgTzFE1q6OEn6qLzKnlii3/TN169ft5nAgwy+1V2e+ADjKxf
zQsdHhnoVZ+qsd8xLWE2TDHEMwUJbJfbH8uLV9pfOwpP1SUAJNnON2Iohw==
-----END CERTIFICATE-----
</ca>
";
    }
}
