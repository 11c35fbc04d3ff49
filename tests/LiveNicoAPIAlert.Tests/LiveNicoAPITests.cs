/*
 * These tests run LiveNicoAPI against an AlertServer on the loopback address. The constructor
 * points alertInfoAddress at the server and queues every LiveStarted in a blocking collection,
 * which Next takes from with a timeout. Each test waits for the server to count answered thread
 * requests before sending, and Dispose stops the client before the server.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using LiveNicoAPIAlert.LiveNicoAPIs;
using NicoAlertServer;
using Xunit;

namespace LiveNicoAPIAlert.Tests
{
    public class LiveNicoAPITests : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        private static readonly TimeSpan Quiet = TimeSpan.FromSeconds(1);

        private readonly AlertServer server = new AlertServer();
        private readonly LiveNicoAPI api = new LiveNicoAPI();
        private readonly BlockingCollection<LiveEventArgs> started = new BlockingCollection<LiveEventArgs>();

        public LiveNicoAPITests()
        {
            api.alertInfoAddress = server.AlertInfoAddress;
            api.LiveStarted += (s, e) => started.Add(e);
        }

        /// <summary>
        /// Start returns before connecting, and Send reaches only clients already added, so a line
        /// sent before this count is reached could be lost.
        /// </summary>
        private void WaitForConnections(int n)
        {
            Assert.True(SpinWait.SpinUntil(() => server.Connections == n, Timeout), "connections: " + server.Connections);
        }

        private LiveEventArgs Next()
        {
            Assert.True(started.TryTake(out var e, Timeout), "no LiveStarted");
            return e;
        }

        [Fact]
        public void EachBroadcastStartIsAnnouncedAndNoneAfterStop()
        {
            api.Start();
            WaitForConnections(1);
            server.Send("12345,co678,910");
            server.Send("23456,ch111,222");

            // The thread answer came first on the connection, so a LiveStarted for it would be first.
            var first = Next();
            Assert.Equal(("12345", "co678", "910"), (first.liveAddress, first.liveCommunity, first.liveUser));
            Assert.StartsWith("<chat thread=\"" + AlertServer.Thread + "\"", first.lineString);
            Assert.EndsWith(">12345,co678,910</chat>", first.lineString);
            var second = Next();
            Assert.Equal(("23456", "ch111", "222"), (second.liveAddress, second.liveCommunity, second.liveUser));

            api.Stop();
            server.Send("34567,co1,2");
            // Stop cleared the session, so even a line that still reaches the closing connection
            // raises nothing; Quiet only bounds how long silence is checked.
            Assert.False(started.TryTake(out _, Quiet));
        }

        [Fact]
        public void StartAgainReplacesTheConnection()
        {
            api.Start();
            WaitForConnections(1);
            api.Start();
            // Connections never goes down, so 2 means the new connection has also been answered.
            WaitForConnections(2);
            server.Send("45678,co2,3");

            Assert.Equal("45678", Next().liveAddress);
            // Exactly one LiveStarted arrives, because the first connection's reader no longer
            // holds the current session.
            Assert.False(started.TryTake(out _, Quiet));
        }

        public void Dispose()
        {
            api.Stop();
            server.Dispose();
        }
    }
}
