/*
 * Runs as a Unity component that owns this game's single Shared.User and lets other logic reach it
 * through GameEngine.Instance. The static field creates a GameObject carrying the component the
 * first time the class is used. Awake then builds the User from GameLogic's kind id and player
 * count. FixedUpdate drives the User's timer and packet processing about every 100 milliseconds,
 * and the other public methods pass handler registration, sending, connection, chat and chair
 * lookup straight to that User.
 */
using System;
using Shared;
using UnityEngine;

namespace Logic
{
    public class GameEngine : MonoBehaviour
    {
        private static GameEngine instance = new GameObject("GameEngine").AddComponent<GameEngine>();

        private User _user;

        private bool _bShowIntro;

        private int _nStartTick = Environment.TickCount;

        public static GameEngine Instance
        {
            get
            {
                return instance;
            }
        }



        /// <summary>
        /// Stores this component as the instance only while the static field is still null. The
        /// User must exist before any forwarding method below runs, as each one dereferences it.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            try
            {
                _user = new Shared.User(GameLogic.KIND_ID, GameLogic.GAME_PLAYER);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        void Start()
        {

        }

        void FixedUpdate()
        {
            // TickCount counts milliseconds, so the User is updated only once more than 100 ms
            // have passed since the last update, and never more often than FixedUpdate itself
            // runs.
            if ((Environment.TickCount - _nStartTick) > 100)
            {
                MyUser.TimerUpdate();
                MyUser.PacketUpdate();

                // The mark restarts from the current tick rather than advancing by 100, so time
                // spent past the threshold is not carried into the next interval.
                _nStartTick = Environment.TickCount;
            }
        }

        void Update()
        {

        }

        private void OnConfirmQuitIvk()
        {
            Instance.Invoke("quit");
        }

        private void OnConfirmCancelIvk()
        {
            UIConfirmBox.Instance.ConfirmCallBack = null;
            UIConfirmBox.Instance.CancelCallBack = null;
        }

        /// <summary>
        /// Like the methods after it, this forwards unchanged to MyUser, so it throws if it is
        /// called before Awake has created the User.
        /// </summary>
        public void AddPacketHandle(ushort protocol, PacketHandle handle)
        {
            MyUser.AddPacketHandle(protocol, handle);
        }

        public void AddTimeEventHandle(TimeEvents evt, TimeEventHandle handle)
        {
            MyUser.AddTimeEventHandle(evt, handle);
        }

        public void AddSystemEventHandle(SystemEvents sevt, SystemEventHandle handle)
        {
            MyUser.AddSystemEventHandle(sevt, handle);
        }

        public void SetTableEventHandle(TableEventHandle handle)
        {
            MyUser.SetTableEventHandle(handle);
        }

        public void Invoke(string strcmd)
        {
            MyUser.Invoke(strcmd);
        }

        public void Send(Shared.NPacket pt, int nexttime = 0)
        {
            MyUser.SendPacket(pt, nexttime);
        }

        public void ConnectLogonServer(string host, int port)
        {
            MyUser.ConnectLogonServer(host, port);
        }

        public void CloseFromServer()
        {
            MyUser.CloseServer();
        }

        public bool DistributeServer(ushort wlevel)
        {
            return MyUser.DistributeServer(wlevel);
        }

        public string GetAvatarName(int wFaceID)
        {
            // The id is reduced modulo 4, with 1 and 2 swapped, so 5 gives 1 and "face_2". A
            // negative id leaves a negative remainder, such as -1, and falls through to "blank".
            wFaceID = wFaceID % 4;
            switch (wFaceID)
            {
                case 0:
                    return "face_0";
                case 1:
                    return "face_2";
                case 2:
                    return "face_1";
                case 3:
                    return "face_3";
                default:
                    return "blank";
            }
        }

        public void SendChatMessage(uint dwTargetID, string strMsg, uint emotion)
        {
            MyUser.SendChatMessage(dwTargetID, strMsg, emotion);
        }

        public byte UserIdToChairId(uint userid)
        {
            return MyUser.UserIdToChairId(userid);
        }

        public User MyUser
        {
            get
            {
                return _user;
            }
        }


        public bool ShowIntro
        {
            get
            {
                return _bShowIntro;
            }
            set
            {
                _bShowIntro = value;
            }
        }

        public ProcessType _State
        {
            get;
            set;
        }
    }
}
