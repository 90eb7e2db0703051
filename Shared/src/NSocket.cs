using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Shared
{
    /// <summary>
    /// One TCP connection. Connecting and receiving run on a background thread; packets and
    /// system events go to NetBase's queue through PacketCallback and SystemCallback.
    /// </summary>
    public class NSocket
    {
        private Socket _socket;
        private object _sendLock = new object();
        private volatile bool _bClosed;
        private volatile bool _bDead;
        private bool _bDeadSeen;

        public PacketParser PacketCallback;
        public SystemEventParser SystemCallback;
        public uint LastSendTime;
        public uint LastRecvTime;

        public Socket InSocket
        {
            get { return _socket; }
        }

        /// <summary>
        /// True once closed from this side. After a failed connect or a drop by the server the
        /// first read is still false, so that NetBase's next PacketUpdate hands on the last
        /// system event; later reads are true and a new Connect may run.
        /// </summary>
        public bool DisconnectFromServer
        {
            get
            {
                if (_bDead && !_bDeadSeen)
                {
                    _bDeadSeen = true;
                    return _bClosed;
                }
                return _bClosed || _bDead;
            }
        }

        public void AsyncConnect(IPAddress address, int port)
        {
            _socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            Thread thread = new Thread(() => Run(address, port));
            thread.IsBackground = true;
            thread.Start();
        }

        public void CloseFromServer()
        {
            _bClosed = true;
            try
            {
                _socket.Shutdown(SocketShutdown.Both);
            }
            catch
            {
            }
            _socket.Close();
        }

        public void Send(NPacket packet)
        {
            lock (_sendLock)
            {
                _socket.Send(packet.Buffer, 0, packet.Size, SocketFlags.None);
                LastSendTime = (uint)Environment.TickCount;
            }
        }

        private void Run(IPAddress address, int port)
        {
            try
            {
                _socket.Connect(address, port);
            }
            catch
            {
                Die(SystemEvents.CONNECT_FAIL);
                return;
            }
            SystemCallback(SystemEvents.CONNECT_SUCCESS);

            byte[] head = new byte[SocketSetting.PACKAGE_HEAD_SIZE];
            byte[] frame = new byte[SocketSetting.SOCKET_BUFFER];
            try
            {
                while (Receive(head, 0, head.Length) && head[0] == SocketSetting.MESSAGE_VER)
                {
                    int size = BitConverter.ToUInt16(head, 2);
                    if (size < head.Length || size > frame.Length)
                        break;
                    Array.Copy(head, frame, head.Length);
                    if (!Receive(frame, head.Length, size - head.Length))
                        break;
                    LastRecvTime = (uint)Environment.TickCount;
                    NPacket packet = NPacketPool.GetEnablePacket();
                    packet.SetData(frame, 0, size);
                    PacketCallback(packet);
                }
            }
            catch
            {
            }
            Die(SystemEvents.DISCONNECT);
        }

        private bool Receive(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = _socket.Receive(buffer, offset, count, SocketFlags.None);
                if (n <= 0)
                    return false;
                offset += n;
                count -= n;
            }
            return true;
        }

        private void Die(SystemEvents evt)
        {
            // A connection closed from this side reports nothing.
            if (_bClosed)
                return;
            SystemCallback(evt);
            _bDead = true;
        }
    }
}
