using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace EVTEVO.Flex.Core.Networking
{
    /// <summary>
    /// TCP transport layer for communicating with TCP
    /// </summary>
    public class TcpConnection : IConnection
    {
        /// <summary>
        /// Event handler for when a packet is received. Fires off on a separate thread
        /// </summary>
        public event Action<byte[]> PacketReceived;

        private readonly ILogger _logger;
        private readonly TcpClient _tcpClient;
        private readonly CancellationTokenSource _cts;
        private readonly Channel<byte[]> _sendChannel;

        /// <summary>
        /// Creates a TCP connection
        /// </summary>
        /// <param name="logger">Logger dependency</param>
        public TcpConnection(ILogger<TcpConnection> logger)
        {
            _logger = logger;
            _tcpClient = new TcpClient();
            _cts = new CancellationTokenSource();
            // Many callers may call Send at once, but only the send loop reads, which keeps bytes
            // of one packet from interleaving with another.
            _sendChannel = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true, SingleWriter = false });
            // Both loops start at construction, before Connect; the receive loop polls every 100
            // ms until the client reports Connected.
            Task.Factory.StartNew(() => SendAsync(_cts.Token), _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            Task.Factory.StartNew(() => ReceiveAsync(_cts.Token), _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// The IP address to connect to
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// The port of the IP address to connect to
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets whether or not the transport has failed
        /// </summary>
        public bool IsFailed { get; private set; }

        /// <summary>
        /// Begin connection to TCP device
        /// </summary>
        public void Connect()
        {
            try
            {
                _logger.LogDebug($"Initializing TCP connection on {IPAddress}:{Port}");
                _tcpClient.Connect(IPAddress, Port);
            }
            catch
            {
                IsFailed = true;
                throw;
            }
        }

        /// <summary>
        /// Sends data to the TCP device
        /// </summary>
        public void Send(byte[] data) => _sendChannel.Writer.TryWrite(data);

        /// <summary>
        /// Diposes the transport and stops all processing
        /// </summary>
        public void Dispose()
        {
            // Cancelling first stops both loops before the client is disposed under them; either
            // loop may still end through the general catch if it was inside a socket call.
            _cts.Cancel();
            _tcpClient?.Dispose();
            _sendChannel.Writer.TryComplete();
        }

        /// <summary>
        /// Asynchronously sends data to the TCP device using a task
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task SendAsync(CancellationToken token)
        {
            try
            {
                while (await _sendChannel.Reader.WaitToReadAsync(token))
                {
                    if (_sendChannel.Reader.TryRead(out var data))
                        _tcpClient.Client.Send(data);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is also marked as failed, so IsFailed is true after Dispose as well
                // as after a socket error.
                IsFailed = true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"TCP operation for host {IPAddress}:{Port} failed");
                IsFailed = true;
            }
        }

        /// <summary>
        /// Asynchronously receives data from the TCP device
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task ReceiveAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // Wait briefly if no data to get was receieved
                    if (!_tcpClient.Connected || _tcpClient.Client.Available == 0)
                    {
                        // A readable socket with nothing available means the remote side closed
                        if (_tcpClient.Connected && _tcpClient.Client.Poll(0, SelectMode.SelectRead) && _tcpClient.Client.Available == 0)
                        {
                            _logger.LogError($"TCP connection for host {IPAddress}:{Port} was closed by the remote device");
                            IsFailed = true;
                            break;
                        }
                        await Task.Delay(100, token);
                    }
                    // Get the packet
                    else
                    {
                        // Available is read twice; the second value sizes the buffer and Receive
                        // may return fewer bytes, so the copy trims to the count actually read.
                        var buffer = new byte[_tcpClient.Client.Available];
                        var result = _tcpClient.Client.Receive(buffer);
                        var packet = buffer.Take(result).ToArray();
                        // Handlers run on the receive loop; a handler that throws ends the loop
                        // through the catch below and stops all further receiving.
                        PacketReceived?.Invoke(packet);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                IsFailed = true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"TCP operation for host {IPAddress}:{Port} failed");
                IsFailed = true;
            }
        }
    }
}
