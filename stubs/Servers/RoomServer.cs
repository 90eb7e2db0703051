// Stand-in for one of the game's room servers: room logon, seats, ready, chat and the chess game played out between the two chairs of a table.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using Logic;
using Shared;

internal class RoomServer
{
    private const int TableCount = 20;
    private const ushort NoSeat = 0xFFFF;

    private class Player
    {
        public Socket Socket;
        public Account Account;
        public ushort Table = NoSeat;
        public ushort Chair = NoSeat;
        public ushort LastTable = NoSeat;
        public byte Status;

        /// <summary>
        /// A failed send ends the connection; its own thread then lets the user leave.
        /// </summary>
        public void Send(NPacket packet)
        {
            try
            {
                Servers.Send(Socket, packet);
            }
            catch (Exception)
            {
                Close();
            }
        }

        public void Close()
        {
            try
            {
                Socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
        }
    }

    private class Table
    {
        public Player[] Chairs = new Player[GameLogic.GAME_PLAYER];
        public GameLogic Logic;
        public bool Playing;
        public ushort BlackChair;
        public ushort Turn;
        public int PeaceAsker = -1;
    }

    public readonly ushort ServerId;
    public readonly string Name;
    public readonly int Port;
    private int _baseScore;
    private int _minScore;
    private Accounts _accounts;
    private object _lock = new object();
    private List<Player> _players = new List<Player>();
    private Table[] _tables = new Table[TableCount];

    public RoomServer(Accounts accounts, ushort serverId, string name, int baseScore, int minScore, int port)
    {
        _accounts = accounts;
        ServerId = serverId;
        Name = name;
        _baseScore = baseScore;
        _minScore = minScore;
        Port = port;
        for (int i = 0; i < TableCount; i++)
        {
            _tables[i] = new Table();
        }
    }

    public int OnlineCount
    {
        get
        {
            lock (_lock)
            {
                return _players.Count;
            }
        }
    }

    public void Start(string address)
    {
        TcpListener listener = Servers.Listen(address, Port);
        Servers.Run(() =>
        {
            while (true)
            {
                Socket socket = listener.AcceptSocket();
                Servers.Run(() => Serve(socket));
            }
        });
        // The client drops a connection after 30 s without traffic.
        Servers.Run(() =>
        {
            while (true)
            {
                Thread.Sleep(10000);
                lock (_lock)
                {
                    Broadcast(Servers.Packet(0, 0));
                }
            }
        });
    }

    private void Serve(Socket socket)
    {
        socket.SendTimeout = 5000;
        Player player = new Player();
        player.Socket = socket;
        try
        {
            NPacket packet;
            while ((packet = Servers.Receive(socket)) != null)
            {
                lock (_lock)
                {
                    try
                    {
                        Handle(player, packet);
                    }
                    catch (IndexOutOfRangeException)
                    {
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        lock (_lock)
        {
            Leave(player);
        }
        socket.Close();
    }

    private void Handle(Player player, NPacket packet)
    {
        ushort sub = packet.SubCmd;
        if (packet.MainCmd == MainCommand.MDM_GR_LOGON && sub == SubCommand.SUB_GR_LOGON_USERID)
        {
            Logon(player, packet);
            return;
        }
        if (!_players.Contains(player))
            return;
        if (packet.MainCmd == MainCommand.MDM_GR_USER)
        {
            if (sub == SubCommand.SUB_GR_USER_SIT_REQ)
                Sit(player);
            else if (sub == SubCommand.SUB_GR_USER_STANDUP_REQ || sub == SubCommand.SUB_GR_USER_LEFT_GAME_REQ)
                StandUp(player);
        }
        else if (packet.MainCmd == (ushort)ProtocolCmd.MDM_GF_FRAME)
        {
            Frame(player, packet);
        }
        else if (packet.MainCmd == (ushort)ProtocolCmd.MDM_GF_GAME && player.Table != NoSeat)
        {
            Game(player, _tables[player.Table], packet);
        }
    }

    private void Logon(Player player, NPacket packet)
    {
        if (player.Account != null)
            return;
        uint userid = packet.GetUInt();
        string passport = packet.GetString(32);
        Account account;
        int score = 0;
        lock (_accounts.Lock)
        {
            account = _accounts.ById(userid);
            if (account != null && account.Passport != passport)
                account = null;
            if (account != null)
                score = account.Score;
        }
        if (account == null || score < _minScore)
        {
            NPacket error = Servers.Packet(MainCommand.MDM_GR_LOGON, SubCommand.SUB_GR_LOGON_ERROR);
            error.AddString(account == null ? "用户信息不正确,请重新登录!" : "您的游戏币不足,不能进入本房间!", 128);
            player.Send(error);
            return;
        }

        // A second logon of the same user replaces the first connection.
        Player old = _players.Find(p => p.Account == account);
        if (old != null)
        {
            Leave(old);
            old.Close();
        }

        player.Account = account;
        player.Status = (byte)enUserStatus.US_FREE;
        _players.Add(player);
        player.Send(Servers.Packet(MainCommand.MDM_GR_LOGON, SubCommand.SUB_GR_LOGON_SUCCESS));
        foreach (Player one in _players)
        {
            player.Send(UserCome(one));
        }
        NPacket come = UserCome(player);
        foreach (Player one in _players)
        {
            if (one != player)
                one.Send(come);
        }
        player.Send(Servers.Packet(MainCommand.MDM_GR_LOGON, SubCommand.SUB_GR_LOGON_FINISH));
    }

    /// <summary>
    /// Seat search: a table where one player waits, other than the one just left, else an empty
    /// table, else back to the one just left.
    /// </summary>
    private void Sit(Player player)
    {
        StandUp(player);
        int waiting = -1;
        int waitingLeft = -1;
        int empty = -1;
        for (int i = 0; i < TableCount; i++)
        {
            int count = (_tables[i].Chairs[0] != null ? 1 : 0) + (_tables[i].Chairs[1] != null ? 1 : 0);
            if (count == 1 && i != player.LastTable && waiting < 0)
                waiting = i;
            else if (count == 1 && i == player.LastTable)
                waitingLeft = i;
            else if (count == 0 && empty < 0)
                empty = i;
        }
        int table = waiting >= 0 ? waiting : (empty >= 0 ? empty : waitingLeft);
        if (table < 0)
        {
            NPacket failed = Servers.Packet(MainCommand.MDM_GR_USER, SubCommand.SUB_GR_SIT_FAILED);
            failed.AddString("没有空闲的座位,请稍后再试!", 128);
            player.Send(failed);
            return;
        }
        ushort chair = (ushort)(_tables[table].Chairs[0] == null ? 0 : 1);
        _tables[table].Chairs[chair] = player;
        SetStatus(player, (ushort)table, chair, enUserStatus.US_SIT);
    }

    /// <summary>
    /// Leaving a running game is an escape: the game ends first and the leaver loses.
    /// </summary>
    private void StandUp(Player player)
    {
        if (player.Table == NoSeat)
            return;
        Table table = _tables[player.Table];
        if (table.Playing)
            EndGame(table, 1 - player.Chair, true);
        table.Chairs[player.Chair] = null;
        player.LastTable = player.Table;
        SetStatus(player, NoSeat, NoSeat, enUserStatus.US_FREE);
    }

    private void Leave(Player player)
    {
        if (!_players.Contains(player))
            return;
        StandUp(player);
        _players.Remove(player);
        NPacket packet = Status(player, NoSeat, NoSeat, enUserStatus.US_NULL);
        Broadcast(packet);
    }

    private void Frame(Player player, NPacket packet)
    {
        Table table = player.Table == NoSeat ? null : _tables[player.Table];
        switch ((ProtocolCmdGame)packet.SubCmd)
        {
            case ProtocolCmdGame.SUB_GF_INFO:
                NPacket option = Servers.Packet((ushort)ProtocolCmd.MDM_GF_FRAME, (ushort)ProtocolCmdGame.SUB_GF_OPTION);
                option.Addbyte((byte)enGameStatus.GS_FREE);
                option.Addbyte(packet.GetByte());
                player.Send(option);
                NPacket scene = Servers.Packet((ushort)ProtocolCmd.MDM_GF_FRAME, (ushort)ProtocolCmdGame.SUB_GF_SCENE);
                scene.AddUShort(table == null ? (ushort)0 : table.BlackChair);
                scene.AddShort((short)_baseScore);
                player.Send(scene);
                string notice = "欢迎来到" + Name + ",本房间底分" + _baseScore + ",祝您游戏愉快!";
                ushort size = (ushort)System.Text.Encoding.UTF8.GetByteCount(notice);
                NPacket message = Servers.Packet((ushort)ProtocolCmd.MDM_GF_FRAME, (ushort)ProtocolCmdGame.SUB_GF_MESSAGE);
                message.AddUShort((ushort)enMessageType.MS_NOTICE);
                message.AddUShort(size);
                message.AddString(notice, size);
                player.Send(message);
                break;
            case ProtocolCmdGame.SUB_GF_USER_READY:
                if (table == null || table.Playing)
                    return;
                SetStatus(player, player.Table, player.Chair, enUserStatus.US_READY);
                if (table.Chairs[0] != null && table.Chairs[1] != null
                    && table.Chairs[0].Status == (byte)enUserStatus.US_READY
                    && table.Chairs[1].Status == (byte)enUserStatus.US_READY)
                    StartGame(table);
                break;
            case ProtocolCmdGame.SUB_GF_USER_CHAT:
                if (table == null)
                    return;
                ushort len = packet.GetUShort();
                uint color = packet.GetUInt();
                uint target = packet.GetUInt();
                string text = packet.GetString(len);
                NPacket chat = Servers.Packet((ushort)ProtocolCmd.MDM_GF_FRAME, (ushort)ProtocolCmdGame.SUB_GF_USER_CHAT);
                chat.AddUShort(len);
                chat.AddUInt(color);
                chat.AddUInt(player.Account.UserId);
                chat.AddUInt(target);
                chat.AddString(text, len);
                SendTable(table, chat);
                break;
        }
    }

    private void StartGame(Table table)
    {
        table.BlackChair = (ushort)Random.Shared.Next(GameLogic.GAME_PLAYER);
        table.Turn = table.BlackChair;
        table.Logic = new GameLogic();
        table.Logic.ResetChessBoard();
        table.Playing = true;
        table.PeaceAsker = -1;
        foreach (Player one in table.Chairs)
        {
            SetStatus(one, one.Table, one.Chair, enUserStatus.US_PLAYING);
        }
        NPacket start = GamePacket(SubCmd.SUB_S_GAME_START);
        start.AddUShort(table.BlackChair);
        start.AddShort(30);
        start.AddShort(1200);
        start.AddShort(3);
        start.Addbyte(0);
        start.Addbyte(0);
        start.Addbyte(0);
        SendTable(table, start);
    }

    private void Game(Player player, Table table, NPacket packet)
    {
        if (!table.Playing)
            return;
        int other = 1 - player.Chair;
        switch (packet.SubCmd)
        {
            case SubCmd.SUB_C_MOVE_CHESS:
                byte xs = packet.GetByte();
                byte ys = packet.GetByte();
                byte xt = packet.GetByte();
                byte yt = packet.GetByte();
                if (player.Chair != table.Turn || xs > 8 || xt > 8 || ys > 9 || yt > 9)
                    return;
                tagChessItem source = table.Logic.m_ChessBoard[xs, ys];
                if (source == null || source.cbColor != Colour(table, player.Chair)
                    || !table.Logic.IsWalkLegality(source, xt, yt))
                    return;
                table.Logic.MoveChess(xs, ys, xt, yt);
                table.Turn = (ushort)other;
                NPacket move = GamePacket(SubCmd.SUB_S_MOVE_CHESS);
                move.Addbyte(xs);
                move.Addbyte(ys);
                move.Addbyte(xt);
                move.Addbyte(yt);
                move.AddUShort(table.Turn);
                move.AddUShort(30);
                move.AddUShort(30);
                move.AddUShort(0);
                move.AddUShort(0);
                SendTable(table, move);
                if (table.Logic.IsGameFinish(Colour(table, other)))
                    EndGame(table, player.Chair, false);
                break;
            case SubCmd.SUB_C_PEACE_REQ:
                table.PeaceAsker = player.Chair;
                table.Chairs[other].Send(GamePacket(SubCmd.SUB_S_PEACE_REQ));
                break;
            case SubCmd.SUB_C_PEACE_ANSWER:
                // Only an answer to the opponent's open request counts.
                byte agree = packet.GetByte();
                if (table.PeaceAsker != other)
                    return;
                table.PeaceAsker = -1;
                if (agree == 1)
                    EndGame(table, -1, false);
                else
                    table.Chairs[other].Send(GamePacket(SubCmd.SUB_S_PEACE_ANSWER));
                break;
            case SubCmd.SUB_C_GIVEUP_REQ:
                EndGame(table, other, false);
                break;
        }
    }

    /// <summary>
    /// winner is a chair, or -1 for a draw. The end packet lists the winner first, a draw chair 0
    /// first; the scores are written into the accounts.
    /// </summary>
    private void EndGame(Table table, int winner, bool escape)
    {
        table.Playing = false;
        table.PeaceAsker = -1;
        Player[] order;
        int[] score;
        int[] exp;
        if (winner < 0)
        {
            order = new Player[] { table.Chairs[0], table.Chairs[1] };
            score = new int[] { 0, 0 };
            exp = new int[] { 5, 5 };
        }
        else
        {
            order = new Player[] { table.Chairs[winner], table.Chairs[1 - winner] };
            score = new int[] { _baseScore, -(escape ? 3 : 1) * _baseScore };
            exp = new int[] { 10, 2 };
        }
        NPacket end = GamePacket(SubCmd.SUB_S_GAME_END);
        end.AddInt(score[0]);
        end.AddInt(score[1]);
        end.AddInt(exp[0]);
        end.AddInt(exp[1]);
        end.AddUShort(winner < 0 ? (ushort)65535 : (ushort)winner);
        SendTable(table, end);

        for (int i = 0; i < order.Length; i++)
        {
            NPacket packet = Servers.Packet(MainCommand.MDM_GR_USER, SubCommand.SUB_GR_USER_SCORE);
            lock (_accounts.Lock)
            {
                order[i].Account.Score = Math.Max(0, order[i].Account.Score + score[i]);
                order[i].Account.Exp += exp[i];
                packet.AddUInt(order[i].Account.UserId);
                packet.AddInt(order[i].Account.Score);
                packet.AddInt(order[i].Account.Exp);
            }
            Broadcast(packet);
        }
        foreach (Player one in order)
        {
            SetStatus(one, one.Table, one.Chair, enUserStatus.US_SIT);
        }
    }

    private byte Colour(Table table, int chair)
    {
        return chair == table.BlackChair ? GameLogic.BLACK_CHESS : GameLogic.WHITE_CHESS;
    }

    private void SetStatus(Player player, ushort table, ushort chair, enUserStatus status)
    {
        player.Table = table;
        player.Chair = chair;
        player.Status = (byte)status;
        Broadcast(Status(player, table, chair, status));
    }

    private NPacket Status(Player player, ushort table, ushort chair, enUserStatus status)
    {
        NPacket packet = Servers.Packet(MainCommand.MDM_GR_USER, SubCommand.SUB_GR_USER_STATUS);
        packet.AddUInt(player.Account.UserId);
        packet.AddUShort(table);
        packet.AddUShort(chair);
        packet.Addbyte((byte)status);
        return packet;
    }

    private NPacket UserCome(Player player)
    {
        NPacket packet = Servers.Packet(MainCommand.MDM_GR_USER, SubCommand.SUB_GR_USER_COME);
        lock (_accounts.Lock)
        {
            packet.AddUInt(player.Account.UserId);
            packet.AddUShort(player.Table);
            packet.AddUShort(player.Chair);
            packet.Addbyte(player.Status);
            packet.AddUShort(player.Account.Face);
            packet.AddInt(player.Account.Score);
            packet.AddInt(player.Account.Exp);
            packet.AddString(player.Account.Nick, 32);
        }
        return packet;
    }

    private NPacket GamePacket(ushort sub)
    {
        return Servers.Packet((ushort)ProtocolCmd.MDM_GF_GAME, sub);
    }

    private void SendTable(Table table, NPacket packet)
    {
        foreach (Player one in table.Chairs)
        {
            if (one != null)
                one.Send(packet);
        }
    }

    private void Broadcast(NPacket packet)
    {
        foreach (Player one in _players)
        {
            one.Send(packet);
        }
    }
}
