/*
 * Tests TcpConnection against a real loopback TcpListener bound to port 0, which lets the OS pick
 * a free port. Connect links a client to the listener and hands back the accepted peer socket. The
 * tests then send both ways, drop the peer in different ways, or connect to a port with no
 * listener, and watch IsFailed. Received packets and failures show up asynchronously, so WaitUntil
 * polls rather than checking once.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EVTEVO.Flex.Core.Networking;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace EVTEVO.Tests.FlexCore
{
    public class TcpConnectionTests
    {
        /// <summary>
        /// Polls every 20 ms until the condition holds or timeoutMs (default 5000) passes. It then
        /// checks once more, so a condition that turns true right at the deadline still counts.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition, int timeoutMs = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                if (condition())
                    return true;
                Thread.Sleep(20);
            }
            return condition();
        }

        private static TcpConnection Connect(TcpListener listener, out Socket peer)
        {
            var connection = new TcpConnection(NullLogger<TcpConnection>.Instance)
            {
                IPAddress = "127.0.0.1",
                Port = ((IPEndPoint)listener.LocalEndpoint).Port
            };
            connection.Connect();
            // The client has already connected, so AcceptSocket finds the pending connection
            // instead of blocking.
            peer = listener.AcceptSocket();
            return connection;
        }

        [Fact]
        public void SendsAndReceivesOverLoopback()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var connection = Connect(listener, out var peer))
            {
                var received = new ConcurrentQueue<byte[]>();
                connection.PacketReceived += received.Enqueue;

                connection.Send(Encoding.ASCII.GetBytes("ping"));
                var buffer = new byte[16];
                peer.ReceiveTimeout = 5000;
                var count = peer.Receive(buffer);
                Assert.Equal("ping", Encoding.ASCII.GetString(buffer, 0, count));

                peer.Send(Encoding.ASCII.GetBytes("pong"));
                Assert.True(WaitUntil(() => received.Count > 0));
                // TCP may split the reply across several packets, so all queued packets are joined
                // before comparing.
                Assert.Equal("pong", Encoding.ASCII.GetString(received.SelectMany(p => p).ToArray()));
                Assert.False(connection.IsFailed);
                peer.Close();
            }
            listener.Stop();
        }

        [Fact]
        public void FailsOnceThePeerHasGoneAway()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var connection = Connect(listener, out var peer))
            {
                // A linger time of zero makes Close send a reset instead of a normal shutdown.
                peer.LingerState = new LingerOption(true, 0);
                peer.Close();
                listener.Stop();

                // The first write after a reset may still be buffered; later ones fail the send loop.
                Assert.True(WaitUntil(() =>
                {
                    // Each poll sends again, so the check repeats until one of the writes fails.
                    connection.Send(new byte[] { 1, 2, 3 });
                    return connection.IsFailed;
                }));
            }
        }

        [Fact]
        public void FailsWhenThePeerClosesAConnectionThatOnlyReceives()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var connection = Connect(listener, out var peer))
            {
                // The peer closes normally and this side sends nothing, so only the receive path
                // can notice the closed connection.
                peer.Close();
                listener.Stop();

                Assert.True(WaitUntil(() => connection.IsFailed));
            }
        }

        [Fact]
        public void ConnectToAClosedPortThrowsAndMarksFailed()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener frees the port it was given, which leaves a known port with
            // nothing listening on it.
            listener.Stop();
            using (var connection = new TcpConnection(NullLogger<TcpConnection>.Instance) { IPAddress = "127.0.0.1", Port = port })
            {
                Assert.ThrowsAny<SocketException>(() => connection.Connect());
                Assert.True(connection.IsFailed);
            }
        }
    }
}
