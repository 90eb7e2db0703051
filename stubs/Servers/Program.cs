// Stand-in for the game's servers: starts the logon server, the three room servers and the web pages.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Shared;

/// <summary>
/// The in-process entry: everything runs on background threads over one set of accounts.
/// </summary>
public static class Servers
{
    /// <summary>
    /// Listens on address: the logon server at port, the rooms at port+1..+3, the web pages at
    /// port 80. Returns once all of them listen.
    /// </summary>
    public static void Start(string address, int port)
    {
        Accounts accounts = new Accounts();
        RoomServer[] rooms = new RoomServer[]
        {
            new RoomServer(accounts, 5031, "新手场", 100, 500, port + 1),
            new RoomServer(accounts, 5032, "初级场", 6000, 30000, port + 2),
            new RoomServer(accounts, 5033, "中级场", 16000, 80000, port + 3),
        };
        foreach (RoomServer room in rooms)
        {
            room.Start(address);
        }
        new LogonServer(accounts, rooms, address).Start(port);
        new WebServer(accounts).Start(address);
    }

    internal static void Run(ThreadStart work)
    {
        Thread thread = new Thread(work);
        thread.IsBackground = true;
        thread.Start();
    }

    internal static TcpListener Listen(string address, int port)
    {
        TcpListener listener = new TcpListener(Dns.GetHostAddresses(address)[0], port);
        listener.Start();
        return listener;
    }

    /// <summary>
    /// One whole frame, ready to read; null once the connection has ended.
    /// </summary>
    internal static NPacket Receive(Socket socket)
    {
        byte[] head = new byte[SocketSetting.PACKAGE_HEAD_SIZE];
        if (!ReceiveAll(socket, head, 0, head.Length) || head[0] != SocketSetting.MESSAGE_VER)
            return null;
        int size = BitConverter.ToUInt16(head, 2);
        if (size < head.Length)
            return null;
        byte[] frame = new byte[size];
        Array.Copy(head, frame, head.Length);
        if (!ReceiveAll(socket, frame, head.Length, size - head.Length))
            return null;
        NPacket packet = new NPacket();
        packet.SetData(frame, 0, size);
        packet.BeginRead();
        return packet;
    }

    internal static NPacket Packet(ushort main, ushort sub)
    {
        NPacket packet = new NPacket();
        packet.CreateHead(main, sub);
        return packet;
    }

    internal static void Send(Socket socket, NPacket packet)
    {
        socket.Send(packet.Buffer, 0, packet.Size, SocketFlags.None);
    }

    private static bool ReceiveAll(Socket socket, byte[] buffer, int offset, int count)
    {
        while (count > 0)
        {
            int n = socket.Receive(buffer, offset, count, SocketFlags.None);
            if (n <= 0)
                return false;
            offset += n;
            count -= n;
        }
        return true;
    }
}

internal static class Program
{
    private static void Main()
    {
        string address = Environment.GetEnvironmentVariable("LOGON_SERVER") ?? "127.0.0.1";
        int port = int.Parse(Environment.GetEnvironmentVariable("LOGON_PORT") ?? "8600");
        Servers.Start(address, port);
        Console.WriteLine("servers listening on " + address + ": logon " + port + ", rooms " + (port + 1) + "-" + (port + 3) + ", web 80");
        Thread.Sleep(Timeout.Infinite);
    }
}
