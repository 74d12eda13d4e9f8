/*
 * Each test gets a new instance, so the constructor starts a fresh API listener and Dispose closes
 * it. Since the listener reloads data.json on each start, a country change made in one test does
 * not carry into another. Get requires a success status and then deserializes the body into the
 * requested Model type with Newtonsoft.
 */
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using ValteLio.Model;
using ValteLio.Util;
using ApiServer = VpnApi.ApiServer;
using Xunit;

namespace ValteLio.Tests
{
    /// <summary>
    /// Sign-in, server list and change of country through HttpCall and the Model, against the API
    /// stand-in on a free loopback port, on the paths of AppData's URLs.
    /// </summary>
    public class ApiTests : IDisposable
    {
        readonly HttpListener api;
        readonly string baseURL;

        public ApiTests()
        {
            // Port 0 lets the system pick a free port. The probe is stopped at once so that the
            // API listener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            baseURL = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            api = ApiServer.Start(baseURL);
        }

        public void Dispose() => api.Close();

        async Task<T> Get<T>(string path)
        {
            HttpResponseMessage response = await HttpCall.Get(baseURL + path);
            Assert.True(response.IsSuccessStatusCode);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task SignInGivesTheAccountsGatewayAndCountryOrAnError()
        {
            // The path is command/username/password, and the account in data.json has gateway 1001
            // and country GB.
            LoginResponse login = await Get<LoginResponse>("getauthenticate/alice@example.com/secret");
            Assert.Null(login.ErrorMessage);
            Assert.Equal("1001", login.VPNGatewayID);
            Assert.Equal("GB", login.SubscribedCountryCode);

            LoginResponse wrong = await Get<LoginResponse>("getauthenticate/alice@example.com/wrong");
            Assert.NotNull(wrong.ErrorMessage);
            // A failed sign-in reply holds only ErrorMessage, so the other properties stay null.
            Assert.Null(wrong.VPNGatewayID);
        }

        [Fact]
        public async Task ServerListGivesEveryFieldOfEachServer()
        {
            ServerResponse list = await Get<ServerResponse>("getserverlist/alice@example.com/1001");
            Assert.Null(list.ErrorMessage);
            // Relies on data.json listing four servers, with the London one first.
            Assert.Equal(4, list.GatewayServers.Count);
            Server first = list.GatewayServers[0];
            Assert.Equal(("United Kingdom - London", "GB", "127.0.0.1", "TCP"), (first.Name, first.CountryCode, first.IPAddress, first.Protocol));
        }

        [Fact]
        public async Task ChangedCountryStandsAtTheNextSignIn()
        {
            LoginResponse changed = await Get<LoginResponse>("getchangesubscriptioncountry/alice@example.com/1001/US");
            Assert.Equal(("1001", "US"), (changed.VPNGatewayID, changed.SubscribedCountryCode));

            LoginResponse login = await Get<LoginResponse>("getauthenticate/alice@example.com/secret");
            Assert.Equal("US", login.SubscribedCountryCode);
        }
    }
}
