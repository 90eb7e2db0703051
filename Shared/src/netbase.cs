/*
 * Wraps an NSocket connection and turns its callbacks into a queue that a caller drains by calling
 * PacketUpdate repeatedly. PacketReceiver and SystemMsgReceiver append data packets and system
 * events to one shared list under its SyncRoot lock. PacketUpdate hands each queued item to the
 * overridable ParseSystemMsg or ParsePacket, returns it to NPacketPool and clears the list. Send
 * uses the socket that Connect creates, so it throws until a Connect has run.
 */
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Shared
{
    public class NetBase
    {
        /// <summary>
        /// Null means not connected; each successful Connect call replaces it with a fresh socket.
        /// </summary>
        private NSocket _nsocket;
        /// <summary>
        /// Written by socket callbacks and read by PacketUpdate, so every access locks its
        /// SyncRoot.
        /// </summary>
        private List<NPacket> _packetlist = new List<NPacket>();
		private static object _packetLock = new object();

        /// <summary>
        /// Accepts every host; when it returns false, Connect returns without connecting.
        /// </summary>
        private bool CheckAllowIP(string strIP)
        {
            return true;
        }

        public void Connect(string host, int port)
        {
            try
            {
                if (!CheckAllowIP(host))
                    return;


                IPAddress address;

                // Anything that is not a literal address is a host name and is looked up.
                if (host == "localhost")
                    address = Dns.GetHostEntry("localhost").AddressList[0];
                else if ((host.Contains(".com")) || (host.Contains(".net")) || (host.Contains(".org")))
                    address = Dns.GetHostEntry(host).AddressList[0];
                else if (!IPAddress.TryParse(host, out address))
                {
                    address = Dns.GetHostEntry(host).AddressList[0];
                }

                // A new connection starts only when there is no socket or the old one reports a
                // disconnect; otherwise the call does nothing.
                if (IsDisconnectFromServer)
                {

                    _packetlist.Clear();

                    _nsocket = new NSocket();
                    _nsocket.PacketCallback = new PacketParser(PacketReceiver);
                    _nsocket.SystemCallback = new SystemEventParser(SystemMsgReceiver);

                    // Both timestamps start at now so that PacketUpdate's 30-second idle check
                    // counts from the connect.
                    _nsocket.LastSendTime = (uint)System.Environment.TickCount;
                    _nsocket.LastRecvTime = (uint)System.Environment.TickCount;

                    NPacketPool.CreatePool();
                    _nsocket.AsyncConnect(address, port);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same as the string overload but skips the host check and DNS, building the address from
        /// a numeric value.
        /// </summary>
        public void Connect(long addr, int port)
        {
            IPAddress myip = new IPAddress(addr);

            if (IsDisconnectFromServer)
            {

                _packetlist.Clear();

                _nsocket = new NSocket();
                _nsocket.PacketCallback = new PacketParser(PacketReceiver);
                _nsocket.SystemCallback = new SystemEventParser(SystemMsgReceiver);

                _nsocket.LastSendTime = (uint)System.Environment.TickCount;
                _nsocket.LastRecvTime = (uint)System.Environment.TickCount;

                NPacketPool.CreatePool();
                _nsocket.AsyncConnect(myip, port);
            }
        }

        /// <summary>
        /// Closes only a socket that is still connected; if closing throws, a DISCONNECT event is
        /// queued so subclasses see it on the next PacketUpdate.
        /// </summary>
        public virtual void Disconnect()
        {
            try
            {
                if (_nsocket != null)
                {
                    if (_nsocket.InSocket != null)
                    {
                        if (_nsocket.InSocket.Connected)
                        {
                            _nsocket.CloseFromServer();
                            _nsocket = null;
                            System.GC.Collect();
                        }
                    }
                }
            }
            catch
            {
                SystemMsgReceiver(SystemEvents.DISCONNECT);
            }
        }

        public void PacketReceiver(NPacket packet)
        {
			lock( ((ICollection)_packetlist).SyncRoot )
            	_packetlist.Add(packet);
        }

        public void PacketUpdate()
        {
            if (_nsocket != null && !IsDisconnectFromServer)
            {
                // Worked example: if the last receive was at tick 1000 and TickCount is now 31500,
                // the elapsed time is 30500.
                int recvElapsed = System.Environment.TickCount - (int)_nsocket.LastRecvTime;
                int sendElapsed = System.Environment.TickCount - (int)_nsocket.LastSendTime;
                // Disconnects only when both sending and receiving have been idle for at least
                // 30000 ms.
                if (recvElapsed >= 30000 && sendElapsed >= 30000)
                    Disconnect();
			
			// The lock is held while handlers run, so incoming callbacks wait until dispatch
			// finishes.
			lock(((ICollection)_packetlist).SyncRoot)
			{
                foreach(var packet in _packetlist)
                {
                    if (packet != null)
                    {
                        try
                        {
                            if (packet.Event != SystemEvents.NOTHING)
                            {
                                ParseSystemMsg(packet.Event);
                            }
                            else
                            {
                                ParsePacket(packet);
                            }
                            NPacketPool.DropPacket(packet);
                        }
                        catch (Exception e)
                        {
                            Debug.Log("PacketUpdate Error:" + e.Message  );
                        }
                    }
                    else
                    {
                        Debug.Log("Packet error!");
                    }
                }
				
				 // Cleared after the loop because changing the list inside foreach would throw.
				 _packetlist.Clear();
			}
            }
        }

        protected virtual void ParseSystemMsg(SystemEvents evt)
        {

        }

        protected virtual void ParsePacket(NPacket packet)
        {

        }
        
        public void Send(NPacket packet)
        {
            try
            {
                _nsocket.Send(packet);
            }
            catch (System.Exception ex)
            {
                Debug.Log("exceptionexceptionexceptionexception");
                throw ex;
            }
        }

        /// <summary>
        /// Wraps the event in a pooled packet with Event set, which PacketUpdate uses to route it
        /// to ParseSystemMsg instead of ParsePacket.
        /// </summary>
        public void SystemMsgReceiver(SystemEvents systemEvent)
        {
			lock(((ICollection)_packetlist).SyncRoot)
			{
            NPacket newPacket = NPacketPool.GetEnablePacket();
            newPacket.Event = systemEvent;
            _packetlist.Add(newPacket);
			}
        }

        /// <summary>
        /// True before the first Connect and after Disconnect sets the socket to null.
        /// </summary>
        public bool IsDisconnectFromServer
        {
            get { return ((_nsocket == null) || (_nsocket.DisconnectFromServer)); }
        }
    }
}
