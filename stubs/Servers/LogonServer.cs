// Stand-in for the game's logon server: login, registration, random nicknames, gem exchanges and the room list over TCP.
using System;
using System.Net;
using System.Net.Sockets;
using Logic;
using Shared;

internal class LogonServer
{
    private static readonly string[] Prefixes = { "快乐的", "江南", "北国", "棋坛", "无敌", "小小" };
    private static readonly string[] GirlNames = { "雪儿", "思雨", "婉清", "晓梅", "雨萱", "诗涵", "梦琪", "静怡" };
    private static readonly string[] BoyNames = { "子轩", "浩然", "俊杰", "天宇", "志强", "博文", "明轩", "铁柱" };
    private static readonly int[] AwardTypes = { 1, 2, 5, 10, 20 };

    private Accounts _accounts;
    private RoomServer[] _rooms;
    private string _address;
    private uint _version;

    public LogonServer(Accounts accounts, RoomServer[] rooms, string address)
    {
        _accounts = accounts;
        _rooms = rooms;
        _address = address;
        _version = uint.Parse(Environment.GetEnvironmentVariable("SERVER_VERSION") ?? "1");
    }

    public void Start(int port)
    {
        TcpListener listener = Servers.Listen(_address, port);
        Servers.Run(() =>
        {
            while (true)
            {
                Socket socket = listener.AcceptSocket();
                Servers.Run(() => Serve(socket));
            }
        });
    }

    /// <summary>
    /// The client sends one request and closes; further requests are answered all the same.
    /// </summary>
    private void Serve(Socket socket)
    {
        socket.ReceiveTimeout = 60000;
        try
        {
            NPacket packet;
            while ((packet = Servers.Receive(socket)) != null)
            {
                Handle(socket, packet);
            }
        }
        catch (Exception)
        {
        }
        socket.Close();
    }

    private void Handle(Socket socket, NPacket packet)
    {
        if (packet.MainCmd == TagDefine.AccountSystemCommand && packet.SubCmd == SubCommand.SUB_GP_LOGON_ACCOUNTS)
            Login(socket, packet);
        else if (packet.MainCmd == TagDefine.AccountSystemCommand && packet.SubCmd == SubCommand.SUB_GP_REGISTER_ACCOUNTS)
            Register(socket, packet);
        else if (packet.MainCmd == TagDefine.ExtraDefine && packet.SubCmd == SubCommand.SUB_GP_GET_NICK)
            GetNick(socket, packet);
        else if (packet.MainCmd == TagDefine.ExtraDefine && packet.SubCmd == ExtraCmd.SUB_GP_EXP_BUY_SCORE)
            BuyScore(socket, packet);
        else if (packet.MainCmd == TagDefine.ExtraDefine && packet.SubCmd == ExtraCmd.SUB_GP_EXP_BUY_AWARD)
            BuyAward(socket, packet);
    }

    private void Login(Socket socket, NPacket packet)
    {
        packet.GetUInt();
        string passport = packet.GetString(32);
        string passHash = packet.GetString(33);
        Account account;
        lock (_accounts.Lock)
        {
            account = _accounts.ByPassport(passport);
        }
        if (account == null)
            SendError(socket, "帐号不存在");
        else if (!string.Equals(account.PassHash, passHash, StringComparison.OrdinalIgnoreCase))
            SendError(socket, "密码错误");
        else
            SendSuccess(socket, account, false);
    }

    private void Register(Socket socket, NPacket packet)
    {
        uint version = packet.GetUInt();
        packet.GetString(32);
        string passport = packet.GetString(32);
        string nick = packet.GetString(32);
        string passHash = packet.GetString(33);
        byte face = packet.GetByte();
        Account account = null;
        string error = null;
        lock (_accounts.Lock)
        {
            if (passport.Length == 0)
                error = "帐号不能为空";
            else if (_accounts.ByPassport(passport) != null)
                error = "帐号已存在";
            else if (nick.Length == 0)
                error = "昵称不能为空";
            else
                account = _accounts.Create(passport, nick, passHash, face);
        }
        if (account == null)
            SendError(socket, error);
        else
            SendSuccess(socket, account, version < _version);
    }

    private void SendError(Socket socket, string message)
    {
        NPacket packet = Servers.Packet(TagDefine.AccountSystemCommand, SubCommand.SUB_GP_LOGON_ERROR);
        packet.AddString(message, 128);
        Servers.Send(socket, packet);
    }

    private void SendSuccess(Socket socket, Account account, bool update)
    {
        NPacket packet = Servers.Packet(TagDefine.AccountSystemCommand, SubCommand.SUB_GP_LOGON_SUCCESS);
        lock (_accounts.Lock)
        {
            packet.AddUInt(account.UserId);
            packet.AddUShort(account.Face);
            packet.AddUInt((uint)account.Score);
            packet.AddUInt((uint)account.Exp);
            packet.AddString(account.Nick, 32);
        }
        Servers.Send(socket, packet);

        packet = Servers.Packet(TagDefine.SystemMessage, TagDefine.SystemCommand_SoftVersionRep);
        packet.AddBool(update);
        packet.AddBool(update);
        Servers.Send(socket, packet);
        // A client that must update gets no further.
        if (update)
            return;

        uint addr = BitConverter.ToUInt32(Dns.GetHostAddresses(_address)[0].GetAddressBytes(), 0);
        foreach (RoomServer room in _rooms)
        {
            packet = Servers.Packet(TagDefine.AccountSystemCommand, SubCommand.SUB_GP_LIST_SERVER);
            packet.AddUShort(GameLogic.KIND_ID);
            packet.AddUShort(room.ServerId);
            packet.AddUShort((ushort)room.Port);
            packet.AddUInt(addr);
            packet.AddUInt((uint)room.OnlineCount);
            packet.AddString(room.Name, 32);
            Servers.Send(socket, packet);
        }

        Servers.Send(socket, Servers.Packet(TagDefine.AccountSystemCommand, SubCommand.SUB_GP_LOGON_FINISH));
    }

    private void GetNick(Socket socket, NPacket packet)
    {
        string[] names = packet.GetByte() == 1 ? GirlNames : BoyNames;
        string nick;
        lock (_accounts.Lock)
        {
            do
            {
                nick = Prefixes[Random.Shared.Next(Prefixes.Length)] + names[Random.Shared.Next(names.Length)]
                    + Random.Shared.Next(1, 1000);
            }
            while (_accounts.NickTaken(nick));
        }
        NPacket reply = Servers.Packet(TagDefine.ExtraDefine, SubCommand.SUB_GP_GET_NICK);
        reply.AddString(nick, 32);
        Servers.Send(socket, reply);
    }

    /// <summary>
    /// 300 gems for 3000 coins; answers the new score, or 0.
    /// </summary>
    private void BuyScore(Socket socket, NPacket packet)
    {
        uint userid = packet.GetUInt();
        packet.GetInt();
        int score = 0;
        lock (_accounts.Lock)
        {
            Account account = _accounts.ById(userid);
            if (account != null && account.Exp >= 300)
            {
                account.Exp -= 300;
                account.Score += 3000;
                score = account.Score;
            }
        }
        NPacket reply = Servers.Packet(TagDefine.ExtraDefine, ExtraCmd.SUB_GP_EXP_BUY_SCORE);
        reply.AddInt(score);
        Servers.Send(socket, reply);
    }

    /// <summary>
    /// An award of type N costs N*1000 gems; answers the gems left, or -1.
    /// </summary>
    private void BuyAward(Socket socket, NPacket packet)
    {
        uint userid = packet.GetUInt();
        int awardType = packet.GetInt();
        int exp = -1;
        lock (_accounts.Lock)
        {
            Account account = _accounts.ById(userid);
            if (account != null && Array.IndexOf(AwardTypes, awardType) >= 0 && account.Exp >= awardType * 1000)
            {
                account.Exp -= awardType * 1000;
                exp = account.Exp;
            }
        }
        NPacket reply = Servers.Packet(TagDefine.ExtraDefine, ExtraCmd.SUB_GP_EXP_BUY_AWARD);
        reply.AddInt(exp);
        Servers.Send(socket, reply);
    }
}
