/*
 * Runs the player's side of the logon and room protocols over NetBase. The overrides ParsePacket
 * and ParseSystemMsg decode replies into the logon fields, the room user map and the table array.
 * Replies that screens wait for are queued as zero-delay TimeToks and reach their handles only
 * from TimerUpdate through OnTimeEvent, while table changes call the table handle at once. _bRoom,
 * set by ConnectLogonServer or DistributeServer, decides whether a connect starts the room logon.
 * Packets built here come from NPacketPool and return to it after SendPacket sends them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Shared
{
    /// <summary>
    /// The player: the client of the logon server (login, register, nickname, room list, extra
    /// commands) and of one room server (room logon, seats, the game frame and the game). Replies
    /// become the time, system and table events that the screens register for; other packets go
    /// to the handle registered for their main command. Handles and events run on the thread that
    /// calls TimerUpdate and PacketUpdate.
    /// </summary>
    public class User : NetBase
    {
        /// <summary>
        /// Sent as a uint in the room logon packet.
        /// </summary>
        private ushort _wKindID;
        /// <summary>
        /// True while connected to a room server: a connect then sends the room logon, and a
        /// disconnect also reaches the table handle.
        /// </summary>
        private bool _bRoom;
        private TimeEvent _timeEvent = new TimeEvent();
        private Dictionary<ushort, PacketHandle> _packetHandles = new Dictionary<ushort, PacketHandle>();
        private Dictionary<TimeEvents, TimeEventHandle> _timeHandles = new Dictionary<TimeEvents, TimeEventHandle>();
        private Dictionary<SystemEvents, SystemEventHandle> _systemHandles = new Dictionary<SystemEvents, SystemEventHandle>();
        private TableEventHandle _tableHandle;
        private List<tagGameServer> _serverList = new List<tagGameServer>();
        /// <summary>
        /// Users of the current room by UserID, cleared on each room connect. Its records are the
        /// same objects that _self and _tableUsers hold, so a change through one shows through the
        /// others.
        /// </summary>
        private Dictionary<uint, tagUserData> _roomUsers = new Dictionary<uint, tagUserData>();
        /// <summary>
        /// Replaced by a new record at logon success and by the room's record of the player's own
        /// id.
        /// </summary>
        private tagUserData _self = new tagUserData();
        /// <summary>
        /// Length fixed by wTableUserSize; SetUserStatus leaves out chair ids at or above it.
        /// </summary>
        private tagUserData[] _tableUsers;

        public User(ushort wKindID, ushort wTableUserSize)
        {
            _wKindID = wKindID;
            _tableUsers = new tagUserData[wTableUserSize];
            // Queued TimeToks come back through OnTimeEvent.
            _timeEvent.EventFuncCallback = new TimeEventFunc(OnTimeEvent);
        }

        public string Passport { get; set; } = string.Empty;
        public string Username { get; set; } = string.Empty;
        public uint Userid { get; set; }
        public int FaceID { get; set; }
        public uint GameScore { get; set; }
        public uint Exp { get; set; }
        public byte GameStatus { get; set; }
        public byte AllowLookon { get; set; }

        public tagUserData Self
        {
            get { return _self; }
        }

        /// <summary>
        /// The users at the player's table by chair; null for an empty chair.
        /// </summary>
        public tagUserData[] TableUserList
        {
            get { return _tableUsers; }
        }

        /// <summary>
        /// One handle a main command, event or table: a later one replaces the earlier.
        /// </summary>
        public void AddPacketHandle(ushort protocol, PacketHandle handle)
        {
            _packetHandles[protocol] = handle;
        }

        public void AddTimeEventHandle(TimeEvents evt, TimeEventHandle handle)
        {
            _timeHandles[evt] = handle;
        }

        public void AddSystemEventHandle(SystemEvents sevt, SystemEventHandle handle)
        {
            _systemHandles[sevt] = handle;
        }

        public void SetTableEventHandle(TableEventHandle handle)
        {
            _tableHandle = handle;
        }

        /// <summary>
        /// "close" closes the connection; "quit" also leaves the application.
        /// </summary>
        public void Invoke(string strcmd)
        {
            CloseServer();
            if (strcmd == "quit")
                Application.Quit();
        }

        public void TimerUpdate()
        {
            // Time events fire only from this call, so delayed sends and the screens' time handles
            // wait for it.
            _timeEvent.Update();
        }

        /// <summary>
        /// Sends at once, or nexttime milliseconds later through the time events. A time event
        /// handle must send at once: it runs inside the queue, which may not grow then.
        /// </summary>
        public void SendPacket(NPacket packet, int nexttime)
        {
            if (nexttime > 0)
            {
                // The TimeTok now owns the packet; OnTimeEvent sends it later and returns it to
                // the pool.
                _timeEvent.AddTimeTok(TimeEvents.NONE, nexttime, packet);
                return;
            }
            Send(packet);
            // The packet goes back to the pool here, so the caller must not touch it after
            // SendPacket.
            NPacketPool.DropPacket(packet);
        }

        public void ConnectLogonServer(string host, int port)
        {
            // Cleared before Connect, so the coming CONNECT_SUCCESS reaches the screens' handles
            // instead of starting a room logon.
            _bRoom = false;
            Connect(host, port);
        }

        public void CloseServer()
        {
            Disconnect();
        }

        /// <summary>
        /// Connects to the room whose ServerID is wlevel; false when the room list has none.
        /// </summary>
        public bool DistributeServer(ushort wlevel)
        {
            foreach (tagGameServer server in _serverList)
            {
                // The first room with a matching ServerID wins.
                if (server.ServerID == wlevel)
                {
                    _bRoom = true;
                    Connect(server.ServerAddr, server.ServerPort);
                    return true;
                }
            }
            return false;
        }

        public void SendGetNickReq(bool bGirl)
        {
            NPacket packet = NPacketPool.GetEnablePacket();
            packet.CreateHead(TagDefine.ExtraDefine, SubCommand.SUB_GP_GET_NICK);
            packet.AddBool(bGirl);
            SendPacket(packet, 0);
        }

        /// <summary>
        /// The table screen is up: it hears CONNECT_SUC first, then the frame's option and scene.
        /// </summary>
        public void SendEnterGameReq()
        {
            OnTableEvent(TableEvents.CONNECT_SUC, Userid);
            NPacket packet = NPacketPool.GetEnablePacket();
            packet.CreateHead((ushort)ProtocolCmd.MDM_GF_FRAME, (ushort)ProtocolCmdGame.SUB_GF_INFO);
            packet.Addbyte(AllowLookon);
            SendPacket(packet, 0);
        }

        public void SendUserReadyReq()
        {
            SendCommand((ushort)ProtocolCmd.MDM_GF_FRAME, (ushort)ProtocolCmdGame.SUB_GF_USER_READY);
        }

        public void SendUserQuitGameReq()
        {
            SendCommand(MainCommand.MDM_GR_USER, SubCommand.SUB_GR_USER_LEFT_GAME_REQ);
        }

        public void SendUserStandupReq()
        {
            SendCommand(MainCommand.MDM_GR_USER, SubCommand.SUB_GR_USER_STANDUP_REQ);
        }

        public void SendSearchSitReq()
        {
            SendCommand(MainCommand.MDM_GR_USER, SubCommand.SUB_GR_USER_SIT_REQ);
        }

        /// <summary>
        /// The room hands it on to the table with the sender's id in place of dwTargetID.
        /// </summary>
        public void SendChatMessage(uint dwTargetID, string strMsg, uint emotion)
        {
            // The length is counted in UTF-8 bytes, not characters, so the text field holds the
            // whole message; "hé" is 3 bytes. Fields go in the order length, emotion, target,
            // text.
            ushort len = (ushort)System.Text.Encoding.UTF8.GetByteCount(strMsg);
            NPacket packet = NPacketPool.GetEnablePacket();
            packet.CreateHead((ushort)ProtocolCmd.MDM_GF_FRAME, (ushort)ProtocolCmdGame.SUB_GF_USER_CHAT);
            packet.AddUShort(len);
            packet.AddUInt(emotion);
            packet.AddUInt(dwTargetID);
            packet.AddString(strMsg, len);
            SendPacket(packet, 0);
        }

        /// <summary>
        /// 0xFF when the user is not seated.
        /// </summary>
        public byte UserIdToChairId(uint userid)
        {
            tagUserData user;
            // Both an unknown user and ChairID 0xFFFF give 0xFF.
            if (_roomUsers.TryGetValue(userid, out user) && user.ChairID != 0xFFFF)
                return (byte)user.ChairID;
            return 0xFF;
        }

        protected override void ParseSystemMsg(SystemEvents evt)
        {
            if (_bRoom && evt == SystemEvents.CONNECT_SUCCESS)
            {
                // The room's own logon: the screens' connect handles belong to the logon server.
                _roomUsers.Clear();
                // Users of any previous room are dropped, so the map and table are rebuilt from
                // this room's user packets.
                Array.Clear(_tableUsers, 0, _tableUsers.Length);
                NPacket packet = NPacketPool.GetEnablePacket();
                packet.CreateHead(MainCommand.MDM_GR_LOGON, SubCommand.SUB_GR_LOGON_USERID);
                packet.AddUInt(Userid);
                // Field order: user id, 32-byte passport, then the kind id widened to a uint.
                packet.AddString(Passport, 32);
                packet.AddUInt(_wKindID);
                SendPacket(packet, 0);
                // Returning here keeps the screens' CONNECT_SUCCESS handle from running for room
                // connects.
                return;
            }
            if (_bRoom && evt == SystemEvents.DISCONNECT)
                OnTableEvent(TableEvents.DISCONNECT, Userid);

            SystemEventHandle handle;
            if (_systemHandles.TryGetValue(evt, out handle))
                handle(evt);
        }

        protected override void ParsePacket(NPacket packet)
        {
            // Every parser below reads from the first data byte. Its Get calls must follow the
            // wire field order, or later fields shift and Read may throw.
            packet.BeginRead();
            switch (packet.MainCmd)
            {
                case TagDefine.AccountSystemCommand:
                    OnLogonResp(packet);
                    break;
                case MainCommand.MDM_GR_LOGON:
                    OnRoomLogonResp(packet);
                    break;
                case MainCommand.MDM_GR_USER:
                    OnRoomUserResp(packet);
                    break;
                // Main commands without a case, such as the game and frame commands, go to the
                // handle added for that main command; a packet with no handle is ignored.
                default:
                    PacketHandle handle;
                    if (_packetHandles.TryGetValue(packet.MainCmd, out handle))
                        handle(packet.MainCmd, packet.SubCmd, packet);
                    break;
            }
        }

        private void OnLogonResp(NPacket packet)
        {
            switch (packet.SubCmd)
            {
                case SubCommand.SUB_GP_LOGON_SUCCESS:
                    // Wire order: id, face (2 bytes), score, experience, 32-byte name.
                    Userid = packet.GetUInt();
                    FaceID = packet.GetUShort();
                    GameScore = packet.GetUInt();
                    Exp = packet.GetUInt();
                    Username = packet.GetString(32);
                    // A fresh _self drops any link to a previous room's record, and emptying the
                    // server list lets each later SUB_GP_LIST_SERVER add to a clean list.
                    _self = new tagUserData();
                    _self.UserID = Userid;
                    _self.Name = Username;
                    _self.FaceID = (ushort)FaceID;
                    _self.lScore = (int)GameScore;
                    _self.lExperience = (int)Exp;
                    _serverList.Clear();
                    break;
                case SubCommand.SUB_GP_LOGON_ERROR:
                    // Queued rather than handled here, so the screen's handle runs on the next
                    // TimerUpdate with the message carried in the TimeTok.
                    _timeEvent.AddTimeTok(TimeEvents.LogonError, 0, packet.GetString(128));
                    break;
                case SubCommand.SUB_GP_LIST_SERVER:
                    tagGameServer server = new tagGameServer();
                    server.KindID = packet.GetUShort();
                    server.ServerID = packet.GetUShort();
                    server.ServerPort = packet.GetUShort();
                    server.ServerAddr = packet.GetUInt();
                    server.OnLineCount = packet.GetUInt();
                    server.ServerName = packet.GetString(32);
                    // One room per packet; DistributeServer searches this list.
                    _serverList.Add(server);
                    break;
                case SubCommand.SUB_GP_LOGON_FINISH:
                    _timeEvent.AddTimeTok(TimeEvents.LogonFinish, 0);
                    break;
            }
        }

        private void OnRoomLogonResp(NPacket packet)
        {
            switch (packet.SubCmd)
            {
                case SubCommand.SUB_GR_LOGON_ERROR:
                    _timeEvent.AddTimeTok(TimeEvents.ROOM_LOGON_ERROR, 0, packet.GetString(128));
                    break;
                case SubCommand.SUB_GR_LOGON_FINISH:
                    _timeEvent.AddTimeTok(TimeEvents.ROOM_LOGON_SUCCESS, 0);
                    // The seat search is sent at once, before the screen's ROOM_LOGON_SUCCESS
                    // handle gets to run on the next TimerUpdate.
                    SendSearchSitReq();
                    break;
            }
        }

        private void OnRoomUserResp(NPacket packet)
        {
            tagUserData user;
            switch (packet.SubCmd)
            {
                case SubCommand.SUB_GR_USER_COME:
                    user = new tagUserData();
                    user.UserID = packet.GetUInt();
                    ushort wTableID = packet.GetUShort();
                    ushort wChairID = packet.GetUShort();
                    byte cbUserStatus = packet.GetByte();
                    user.FaceID = packet.GetUShort();
                    user.lScore = packet.GetInt();
                    user.lExperience = packet.GetInt();
                    user.Name = packet.GetString(32);
                    // A later COME for the same id replaces the stored record.
                    _roomUsers[user.UserID] = user;
                    if (user.UserID == Userid)
                        SetSelf(user);
                    SetUserStatus(user, wTableID, wChairID, cbUserStatus);
                    break;
                case SubCommand.SUB_GR_USER_STATUS:
                    if (_roomUsers.TryGetValue(packet.GetUInt(), out user))
                        SetUserStatus(user, packet.GetUShort(), packet.GetUShort(), packet.GetByte());
                    break;
                case SubCommand.SUB_GR_USER_SCORE:
                    if (_roomUsers.TryGetValue(packet.GetUInt(), out user))
                    {
                        user.lScore = packet.GetInt();
                        user.lExperience = packet.GetInt();
                        // A reference check: only the record that _self holds refreshes GameScore
                        // and Exp.
                        if (user == _self)
                            SetSelf(user);
                        // Only users at the player's table raise USER_SCORE_CHANGE; 0xFFFF means
                        // no table.
                        if (user.TableID != 0xFFFF && user.TableID == _self.TableID)
                            OnTableEvent(TableEvents.USER_SCORE_CHANGE, user.UserID);
                    }
                    break;
                case SubCommand.SUB_GR_SIT_FAILED:
                    // Queued for the screen, with the message carried by the TimeTok.
                    _timeEvent.AddTimeTok(TimeEvents.ROOM_SIT_FAIL, 0, packet.GetString(128));
                    break;
            }
        }

        private void SetSelf(tagUserData user)
        {
            _self = user;
            // Copies the room's score and experience into the logon-level GameScore and Exp.
            GameScore = (uint)user.lScore;
            Exp = (uint)user.lExperience;
        }

        /// <summary>
        /// Rebuilds the player's table and tells the table screen who came, left, got ready or
        /// went offline there. The player sitting down at a table enters the game.
        /// </summary>
        private void SetUserStatus(tagUserData user, ushort wTableID, ushort wChairID, byte cbUserStatus)
        {
            ushort wOldTable = user.TableID;
            // Taken before the update so that leaving can be told from arriving. Example: the
            // player is at table 5 and another user goes from table 5 to 0xFFFF; bWasHere is true
            // and bIsHere false, so USER_LEAVE.
            bool bWasHere = wOldTable != 0xFFFF && wOldTable == _self.TableID;
            user.TableID = wTableID;
            user.ChairID = wChairID;
            user.UserStatus = cbUserStatus;

            // The whole table is rebuilt from the map on every status change, so it also follows
            // the player's own moves.
            Array.Clear(_tableUsers, 0, _tableUsers.Length);
            foreach (tagUserData one in _roomUsers.Values)
            {
                if (one.TableID != 0xFFFF && one.TableID == _self.TableID && one.ChairID < _tableUsers.Length)
                    _tableUsers[one.ChairID] = one;
            }

            bool bIsHere = wTableID != 0xFFFF && wTableID == _self.TableID;
            // A move of the player to a new table comes first: it queues ROOM_DO_ENTERGAME and
            // raises no table event. If the player stays at the same table, the update falls
            // through, so the player's own offline or other status reaches the table handle. For
            // anyone at the player's table, any status other than US_OFFLINE reports USER_READY.
            if (user == _self && wTableID != 0xFFFF && wTableID != wOldTable)
                _timeEvent.AddTimeTok(TimeEvents.ROOM_DO_ENTERGAME, 0);
            else if (bIsHere && !bWasHere)
                OnTableEvent(TableEvents.USER_COME, user.UserID);
            else if (bWasHere && !bIsHere)
                OnTableEvent(TableEvents.USER_LEAVE, user.UserID);
            else if (bIsHere && cbUserStatus == (byte)enUserStatus.US_OFFLINE)
                OnTableEvent(TableEvents.USER_OFFLINE, user.UserID);
            else if (bIsHere)
                OnTableEvent(TableEvents.USER_READY, user.UserID);
        }

        private void SendCommand(ushort main, ushort sub)
        {
            NPacket packet = NPacketPool.GetEnablePacket();
            packet.CreateHead(main, sub);
            SendPacket(packet, 0);
        }

        private void OnTableEvent(TableEvents tevt, uint userid)
        {
            // Nothing happens when no table screen has set a handle.
            if (_tableHandle != null)
                _tableHandle(tevt, userid, null);
        }

        private void OnTimeEvent(TimeTok tok)
        {
            try
            {
                TimeEventHandle handle;
                // A tok with a packet is a delayed send from SendPacket. Any other tok goes to the
                // handle for its event and is dropped when there is none.
                if (tok._packet != null)
                    SendPacket(tok._packet, 0);
                else if (_timeHandles.TryGetValue(tok._evt, out handle))
                    handle(tok._evt, tok);
            }
            catch (Exception e)
            {
                // Errors from a send or a screen handle are logged and do not propagate out of the
                // time event's Update.
                Debug.Log("TimeEvent Error:" + e.Message);
            }
        }
    }
}
