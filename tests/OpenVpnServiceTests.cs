/*
 * The test object registers itself as a state listener, and each report goes into a blocking
 * queue; byte counts go in as the word BYTECOUNT. Next takes one entry or fails after ten seconds.
 * Both tests use OpenVpnService.shared and the static listener list, and each writes or deletes
 * client.ovpn before starting.
 */
using System.Collections.Concurrent;
using ValteLio.Service;
using Xunit;

namespace ValteLio.Tests
{
    /// <summary>
    /// Connect, traffic and disconnect through OpenVpnService, with the OpenVPN stand-in as
    /// openvpn/openvpn.exe beside the tests.
    /// </summary>
    public class OpenVpnServiceTests : OpenVpnState.IStateListener
    {
        readonly BlockingCollection<string> states = new BlockingCollection<string>();
        /// <summary>
        /// Placed beside openvpn.exe because the service starts it in that folder with --config
        /// client.ovpn.
        /// </summary>
        readonly string clientFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "openvpn", "client.ovpn");

        void OpenVpnState.IStateListener.UpdateState(string state, string logmessage) => states.Add(state);

        void OpenVpnState.IStateListener.UpdateByteCount(long bytesIn, long bytesOut) => states.Add("BYTECOUNT");

        string Next()
        {
            Assert.True(states.TryTake(out string state, TimeSpan.FromSeconds(10)), "No state came.");
            return state;
        }

        void WaitFor(string expected)
        {
            // Skips states in between, such as RESOLVE or AUTH, until the expected one comes.
            // Next's timeout fails the test if it never does.
            while (Next() != expected) { }
        }

        [Fact]
        public void ConnectsCountsTrafficAndDisconnects()
        {
            OpenVpnState.AddStateListener(this);
            // AddStateListener reports the last state at once, which is NOPROCESS when nothing is
            // running.
            Assert.Equal("NOPROCESS", Next());
            File.WriteAllText(clientFileName, "client\r\nproto tcp\r\n\r\nremote 127.0.0.1 1194");

            // The quote and backslash in the password exercise Quote's escaping on the command
            // sent.
            OpenVpnService.shared.StartOpenVpn("alice@example.com", "se\"cr\\et");
            WaitFor("CONNECTED");
            WaitFor("BYTECOUNT");

            OpenVpnService.shared.StopOpenVpn();
            WaitFor("EXITING");
            WaitFor("NOPROCESS");
        }

        [Fact]
        public void OpenVpnQuittingBeforeItsInterfaceIsUpReportsNoProcess()
        {
            OpenVpnState.AddStateListener(this);
            Assert.Equal("NOPROCESS", Next());
            File.Delete(clientFileName);

            OpenVpnService.shared.StartOpenVpn("alice@example.com", "secret");
            Assert.Equal("NOPROCESS", Next());
        }
    }
}
