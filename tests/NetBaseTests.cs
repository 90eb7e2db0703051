/*
 * Exercises NetBase against a real loopback TcpListener: connection events, packet encoding in
 * both directions and idle dropping, plus TimeEvent's queue. Probe records what NetBase passes to
 * its overrides while the test thread calls PacketUpdate, so each test pumps it until the expected
 * result appears.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Shared;
using Xunit;

namespace Tests
{
    [Collection("serial")]
    public class NetBaseTests : IDisposable
    {
        /// <summary>
        /// Records each system event and reads every packet's fields back in the order the test
        /// writes them, joined into one string.
        /// </summary>
        class Probe : NetBase
        {
            public List<SystemEvents> Events = new List<SystemEvents>();
            public List<string> Packets = new List<string>();

            protected override void ParseSystemMsg(SystemEvents evt)
            {
                Events.Add(evt);
            }

            protected override void ParsePacket(NPacket p)
            {
                p.BeginRead();
                Packets.Add(p.MainCmd + "," + p.SubCmd + ":" + p.GetBool() + "," + p.GetByte() + "," + p.GetShort() + ","
                    + p.GetUShort() + "," + p.GetInt() + "," + p.GetUInt() + "," + p.GetString(32));
            }

            /// <summary>
            /// Calls PacketUpdate until done holds or 200 rounds of 10 ms, about two seconds, have
            /// passed; a timeout simply leaves the assertion to fail.
            /// </summary>
            public void Pump(Func<bool> done)
            {
                for (int i = 0; i < 200 && !done(); i++)
                {
                    PacketUpdate();
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Port 0 lets the system choose a free loopback port, which Port reads back.
        /// </summary>
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        Probe probe = new Probe();

        public NetBaseTests()
        {
            listener.Start();
        }

        public void Dispose()
        {
            probe.Disconnect();
            listener.Stop();
        }

        int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// AcceptSocket blocks until the probe's connection reaches the listener; the pump then
        /// waits for CONNECT_SUCCESS.
        /// </summary>
        Socket Accept()
        {
            probe.Connect("127.0.0.1", Port);
            Socket server = listener.AcceptSocket();
            probe.Pump(() => probe.Events.Count > 0);
            Assert.Equal(new[] { SystemEvents.CONNECT_SUCCESS }, probe.Events);
            return server;
        }

        [Fact]
        public void PacketsOfEveryFieldTypeCrossBothWays()
        {
            Socket server = Accept();
            NPacket sent = NPacketPool.GetEnablePacket();
            sent.CreateHead(100, 7);
            sent.AddBool(true);
            sent.Addbyte(200);
            sent.AddShort(-3);
            sent.AddUShort(65000);
            sent.AddInt(-70000);
            sent.AddUInt(4000000000);
            sent.AddString("象棋", 32);
            // Raw bytes written on the server side must decode through ParsePacket to the same
            // values.
            server.Send(sent.Buffer, 0, sent.Size, SocketFlags.None);
            probe.Pump(() => probe.Packets.Count > 0);
            Assert.Equal(new[] { "100,7:True,200,-3,65000,-70000,4000000000,象棋" }, probe.Packets);

            probe.Send(sent);
            byte[] got = new byte[sent.Size];
            int n = 0;
            // Receive may return fewer bytes than asked for, so it loops until Size bytes have
            // arrived.
            while (n < got.Length)
                n += server.Receive(got, n, got.Length - n, SocketFlags.None);
            // The header is eight bytes: version, check code, size as two bytes with the low one
            // first (the high byte is 0 because this packet is under 256 bytes), then the main and
            // sub command as 16-bit values, low byte first.
            Assert.Equal(new byte[] { SocketSetting.MESSAGE_VER, SocketSetting.CHECK_CODE, (byte)sent.Size, 0, 100, 0, 7, 0 }, got[..8]);
            Assert.Equal(sent.Buffer[..sent.Size], got);
        }

        [Fact]
        public void HostNameIsLookedUp()
        {
            // Create(0) listens on all addresses, so a connection by this machine's host name
            // reaches it; CONNECT_SUCCESS comes without any accept.
            TcpListener any = TcpListener.Create(0);
            any.Start();
            try
            {
                probe.Connect(Dns.GetHostName(), ((IPEndPoint)any.LocalEndpoint).Port);
                probe.Pump(() => probe.Events.Count > 0);
                Assert.Equal(new[] { SystemEvents.CONNECT_SUCCESS }, probe.Events);
            }
            finally
            {
                any.Stop();
            }
        }

        [Fact]
        public void RefusedConnectGivesTheFailureAndAllowsAnotherTry()
        {
            int port = Port;
            // Stopping the listener frees the port, so the connection is refused.
            listener.Stop();
            probe.Connect("127.0.0.1", port);
            probe.Pump(() => probe.Events.Count > 0);
            Assert.Equal(new[] { SystemEvents.CONNECT_FAIL }, probe.Events);
            probe.PacketUpdate();
            Assert.True(probe.IsDisconnectFromServer);
        }

        [Fact]
        public void ServerThatClosesGivesTheDisconnect()
        {
            Socket server = Accept();
            server.Close();
            probe.Pump(() => probe.Events.Count > 1);
            Assert.Equal(new[] { SystemEvents.CONNECT_SUCCESS, SystemEvents.DISCONNECT }, probe.Events);
            probe.PacketUpdate();
            Assert.True(probe.IsDisconnectFromServer);
        }

        [Theory]
        [InlineData(31000, 31000, true)]
        [InlineData(31000, 1000, false)]
        [InlineData(1000, 31000, false)]
        public void IdleDropNeedsThirtySecondsOfSilenceBothWays(int sendAge, int recvAge, bool dropped)
        {
            Accept();
            NSocket socket = (NSocket)typeof(NetBase).GetField("_nsocket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(probe);
            // Ages are milliseconds before now; only when both directions are 31 s old, past 30 s,
            // does PacketUpdate drop the link.
            socket.LastSendTime = (uint)(Environment.TickCount - sendAge);
            socket.LastRecvTime = (uint)(Environment.TickCount - recvAge);
            probe.PacketUpdate();
            Assert.Equal(dropped, probe.IsDisconnectFromServer);
        }

        [Fact]
        public void TimeEventFiresDueTokensInInsertionOrderAndKeepsTheRest()
        {
            List<string> fired = new List<string>();
            TimeEvent queue = new TimeEvent();
            queue.EventFuncCallback = tok => fired.Add(tok._evt + ":" + tok._argstr[0]);
            // A token is due at a delay of 0 or less: b and a fire on the first Update in the
            // order they were added, although a was due earlier, and the 60-second token stays
            // queued.
            queue.AddTimeTok(TimeEvents.LogonFinish, 0, "b");
            queue.AddTimeTok(TimeEvents.LogonError, 60000, "later");
            queue.AddTimeTok(TimeEvents.LogonError, -5, "a");
            queue.Update();
            Assert.Equal(new[] { "LogonFinish:b", "LogonError:a" }, fired);
            queue.Update();
            Assert.Equal(2, fired.Count);
        }
    }
}
