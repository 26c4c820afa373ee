using System;

namespace EVTEVO.Flex.Core.Networking
{
    /// <summary>
    /// Abstracts creating a new connection over various transticiver technologies
    /// </summary>
    public interface IConnection : IDisposable
    {
        /// <summary>
        /// Event handler for when a packet is received. Fires off on a separate thread
        /// </summary>
        event Action<byte[]> PacketReceived;

        /// <summary>
        /// Gets whether or not the transport has failed
        /// </summary>
        bool IsFailed { get; }

        /// <summary>
        /// Sends data to the remote device
        /// </summary>
        void Send(byte[] data);

        /// <summary>
        /// Begin connection to remote device
        /// </summary>
        void Connect();
    }
}
