/*
 * Starts the servers the online tests talk to and gives those tests a second client.
 * Online.NewScene configures the environment and starts the servers once per test run before
 * building a fresh scene, and Online.Login signs in through the login screen, registering a new
 * uid when needed. Opponent drives a separate User through logon and into room 5031, and points
 * Play.Pump at that User so Play.Until advances its timers and packets while the test waits.
 */
extern alias servers;
using System;
using System.Collections.Generic;
using Shared;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stand-in servers, started once for the test run on an address of this machine, and a
    /// second player: a plain User at the same room.
    /// </summary>
    static class Online
    {
        /// <summary>
        /// The servers listen here, and the client reaches them through the LOGON_SERVER and
        /// LOGON_PORT variables set in NewScene.
        /// </summary>
        public const string Address = "127.0.0.77";
        public const int Port = 8740;
        /// <summary>
        /// Stays true for the rest of the process, so later tests reuse the servers and the
        /// accounts already created on them.
        /// </summary>
        static bool started;

        public static void NewScene()
        {
            if (!started)
            {
                // Seeds three accounts, each given as uid, nickname and two numbers, with ";"
                // between accounts; the rank, shop and award tests log in as these.
                Environment.SetEnvironmentVariable("SERVER_ACCOUNTS", "rich,富翁,100000,5000;gems,宝石大王,2000,5000;poor,穷人,600,0");
                Environment.SetEnvironmentVariable("LOGON_SERVER", Address);
                Environment.SetEnvironmentVariable("LOGON_PORT", Port.ToString());
                // The variables are set first so that they are already in place when the servers
                // start and when the scene built below is first used.
                Start(Address);
                started = true;
            }
            Play.NewScene();
        }

        /// <summary>
        /// Also used to start a second server on another address; the port is always Port.
        /// </summary>
        public static void Start(string address)
        {
            servers::Servers.Start(address, Port);
        }

        /// <summary>
        /// Signs in with uid through the login screen, registering it first when it is new.
        /// </summary>
        public static void Login(string uid, string nick = null)
        {
            // The login screen reads the uid to sign in with from this variable.
            Environment.SetEnvironmentVariable("SIGNIN_UID", uid);
            Play.Do("send scene_login OnLoginIvk");
            // A known uid goes to the server screen and a new one to registration; either must
            // appear or the test fails here.
            Assert.True(Play.Until(() => Play.Shown("scene_server") || Play.Shown("scene_reg")));
            if (Play.Shown("scene_reg"))
            {
                // With nick left null the string join gives an empty name, so a new uid needs a
                // nickname.
                Play.Do("type scene_reg/In_username " + nick, "send scene_reg OnCreateIvk");
                Assert.True(Play.Until(() => Play.Shown("scene_server")));
            }
        }
    }

    class Opponent
    {
        /// <summary>
        /// Game collects the sub-command of every game packet this client receives, in order, for
        /// tests to check.
        /// </summary>
        public User User = new User(Logic.GameLogic.KIND_ID, Logic.GameLogic.GAME_PLAYER);
        public List<ushort> Game = new List<ushort>();

        /// <summary>
        /// Registers uid (or logs it in) at the logon server and takes a seat in room 5031.
        /// </summary>
        public Opponent(string uid, bool register = true)
        {
            bool logged = false;
            // The logon request is only built once the connection succeeds. Registration sends the
            // version, an empty 32-byte field and the uid twice; logon sends KIND_ID and the uid
            // once. Both then send the hash of a fixed password and two bytes of 1.
            User.AddSystemEventHandle(SystemEvents.CONNECT_SUCCESS, e =>
            {
                NPacket packet = NPacketPool.GetEnablePacket();
                packet.CreateHead(TagDefine.AccountSystemCommand, register ? SubCommand.SUB_GP_REGISTER_ACCOUNTS : SubCommand.SUB_GP_LOGON_ACCOUNTS);
                packet.AddUInt(register ? Config.Instance.Version : Logic.GameLogic.KIND_ID);
                if (register)
                    packet.AddString("", 32);
                packet.AddString(uid, 32);
                if (register)
                    packet.AddString(uid, 32);
                packet.AddString(Helper.GetMD5Hash("111111"), 33);
                packet.Addbyte(1);
                packet.Addbyte(1);
                User.SendPacket(packet, 0);
            });
            User.AddTimeEventHandle(TimeEvents.LogonFinish, (e, t) => logged = true);
            // When the room says to enter the game, the client asks to be seated.
            User.AddTimeEventHandle(TimeEvents.ROOM_DO_ENTERGAME, (e, t) => User.SendEnterGameReq());
            User.AddPacketHandle((ushort)ProtocolCmd.MDM_GF_GAME, (main, sub, packet) => Game.Add(sub));
            // Replaces any earlier pump, so only the most recent Opponent is advanced while
            // Play.Until waits.
            Play.Pump = () =>
            {
                User.TimerUpdate();
                User.PacketUpdate();
            };
            User.ConnectLogonServer(Online.Address, Online.Port);
            Assert.True(Play.Until(() => logged));
            // Once logon has finished, the logon connection is closed and the same passport is
            // used to join room 5031.
            User.CloseServer();
            User.Passport = uid;
            User.DistributeServer(5031);
            // 0xFFFF means no table, so the wait ends once the server has seated this client.
            Assert.True(Play.Until(() => User.Self.TableID != 0xFFFF));
        }

        /// <summary>
        /// Each data byte is appended as one byte after the header, so the layout of the game
        /// message is up to the caller.
        /// </summary>
        public void Send(ushort main, ushort sub, params byte[] data)
        {
            NPacket packet = NPacketPool.GetEnablePacket();
            packet.CreateHead(main, sub);
            foreach (byte b in data)
                packet.Addbyte(b);
            User.SendPacket(packet, 0);
        }
    }
}
