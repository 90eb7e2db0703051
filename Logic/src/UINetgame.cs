/*
 * Drives the table screen of a two-player networked Chinese chess game in Unity. It turns table
 * events and server packets into board sprites, clocks, player panels and dialogs, and turns board
 * clicks into move packets. After the CONNECT_SUC table event registers OnFrameResp and OnGameResp
 * and InitGame builds a fresh GameLogic, the game-start or scene packets fill
 * GameLogic.m_ChessItem and then create the 32 piece sprites from it. Each move updates GameLogic
 * first and the sprites second, whether it comes from OnSubMoveChess or from the two-click
 * selection in OnPieceIvk. Static fields hold the turn, colour, timer type and result state, and
 * SetUserClock records which action OnTimerEnd takes when a clock runs out.
 */
using System;
using Shared;
using Logic;
using UnityEngine;

/// <summary>
/// Most game state below is static, so it is shared by every instance of this component and
/// outlives any one of them.
/// </summary>
public class UINetgame : MonoBehaviour
{
    /// <summary>
    /// Gates UpdateUserView and OnGameEndResp. It is set true by CONNECT_SUC and by both scene
    /// packets, and set false when this client leaves the table through Escape, OnBackIvk or
    /// OnConfirmBackOKIvk.
    /// </summary>
    public static bool _bStart = false;
    /// <summary>
    /// Chooses what OnTimerEnd does. SetUserClock writes it for any chair except byte.MaxValue, and
    /// InitGame resets it to TIMER_START.
    /// </summary>
    private static TimerType _bTimerType = TimerType.TIMER_START;
     private GameObject o_chat_panel;
    /// <summary>
    /// Ready markers indexed by view slot, as SetUserReady receives it: 0 is this client's panel
    /// and 1 the opponent's.
    /// </summary>
    private GameObject[] o_ready = new GameObject[2];
    private GameObject o_ready_buttons;
    private GameObject[] o_chat = new GameObject[2];
    private GameObject o_notice_bar;
    private GameObject o_result;
    private GameObject o_result_face;
    private GameObject[] o_result_score = new GameObject[2];
    private GameObject[] o_result_iExp = new GameObject[2];
    /// <summary>
    /// Move-hint markers for the 90 board points. Slot 0 stays empty, and screen point (x, y) maps
    /// to x + y * 9 + 1, so column 4 of row 9 is slot 86.
    /// </summary>
    private GameObject[] o_auxiliary_point = new GameObject[91];

    private GameObject o_set_btn_effect;
    private GameObject o_set_btn_music;
    /// <summary>
    /// PlaySound indexes this with (int)SoundType, so every SoundType value that is played must be
    /// below 19.
    /// </summary>
    public AudioClip[] _GameSound = new AudioClip[19];

    private GameObject o_light;

    //动态效果坐标
    private float lightx;
    /// <summary>
    /// lightx and lighty are UI positions worked out from the screen row and column, never from
    /// GameLogic rows.
    /// </summary>
    private float lighty;
    //动态效果尺寸
    private int lightscale;
    //动态效果开关
    private bool lightbool;

    //开始动画
    private bool StartAnimation;
    private int StartAnimationCount;
    //吃效果
    private GameObject o_chi;
    //将军效果
    private GameObject o_jiang;
    //胜利效果
    private GameObject o_shengli;
    private GameObject o_baibei;

    /// <summary>
    /// Slot 0 is this client's clock and slot 1 the opponent's. SetUserClock picks between them by
    /// comparing the chair against the own chair.
    /// </summary>
    private GameObject[] o_clock = new GameObject[2];   

    private GameObject[] chess = new GameObject[91];

    /// <summary>
    /// byte.MaxValue marks a value not yet known. _bChessColor holds an enChessColor value plus
    /// one, which is the encoding OnPieceIvk compares tagChessItem.cbColor against.
    /// </summary>
    private static byte _bCurrentUser = byte.MaxValue;
    private static byte _bBlackUser = byte.MaxValue;
    private static byte _bChessColor = byte.MaxValue;

    /// <summary>
    /// Base score taken from the free-scene packet. OnReadyIvk requires the player's score to be at
    /// least five times this value.
    /// </summary>
    private static short _nBaseScore = 0;

    /// <summary>
    /// InitGame creates this anew on connect and on ready, so every packet handler that reads it
    /// depends on InitGame having run first.
    /// </summary>
    private GameLogic mGameLogic;
    /// <summary>
    /// OnGameEndResp fills these result fields and ShowResultView reads them three seconds later.
    /// ShowResultView treats a WinUser of 65535 as a separate case.
    /// </summary>
    private static ushort WinUser;
    private static long[] UserScore = new long[2];
    private static long[] UserlExp = new long[2];

    /// <summary>
    /// Environment.TickCount of the last chat bubble or clear. Update hides the chat bubbles and
    /// the notice bar once more than 3000 ms have passed since then.
    /// </summary>
    private int _nInfoTickCount;

    /// <summary>
    /// The 32 piece sprites. setChessBoard and SwitchPlaySetChessBoard build them as num = side *
    /// 16 + slot: 0..15 are GameLogic side 0, drawn in this client's colour, and 16..31 are side 1.
    /// The move handlers look up side 0 by cbChessID and side 1 by cbChessID + 16.
    /// </summary>
    private static GameObject[] Chess = new GameObject[32];
    private int count;

    /// <summary>
    /// Board-to-UI mapping: column x sits at Start_X + x * 49 and screen row y at Start_Y - y * 47,
    /// so point (2, 3) lands at (-98, 99). Chess_Size is the sprite scale.
    /// </summary>
    private static int Chess_Size = 47;
    private static int Chess_Row_Space = 49;
    private static int Chess_Line_Space = 47;
    private static float Start_X = -196;
    private static float Start_Y = 240;
    private static float Start_Z = 0;

    /// <summary>
    /// Number of timeouts this player may still take before OnTimerEnd sends a give-up. It is
    /// loaded from the start packet and from the play-scene packet.
    /// </summary>
    static short wRuleTimeOutCount = 0;
    /// <summary>
    /// 下棋第一个点点击坐标
    /// </summary>
    private byte MouseStart_x;
    /// <summary>
    /// The start and last points hold a screen column and row. The row passes through
    /// SUB_C_TurnValue before any GameLogic call or packet uses it.
    /// </summary>
    private byte MouseStart_y;
    /// <summary>
    /// 下棋第二个点点击坐标
    /// </summary>
    private byte MouseLast_x;
    private byte MouseLast_y;
    /// <summary>
    /// 下棋是否完成
    /// </summary>
    private static bool MoveChessFlag = false;
    /// <summary>
    /// 下棋第一个点
    /// </summary>
    private tagChessItem pStartChessItem;
    /// <summary>
    /// 下棋第二个点
    /// </summary>
    private tagChessItem pLastChessItem;

    /// <summary>
    /// Caches every scene object this screen drives, by hierarchy path, and registers
    /// OnTableUserEvent. Packet handlers are added later, on CONNECT_SUC.
    /// </summary>
    void Awake()
    {
        for (int i = 1; i < 91; i++)
        {
            o_auxiliary_point[i] = GameObject.Find("scene_netgame/AuxiliaryPoint/auxiliary_point_" + i);
        }
        o_clock[0] = GameObject.Find("scene_netgame/dlg_player_0/dlg_clock_0");
        o_clock[1] = GameObject.Find("scene_netgame/dlg_player_1/dlg_clock_1");
        
        o_chat_panel = GameObject.Find("scene_netgame/dlg_chat");
        o_ready_buttons = GameObject.Find("scene_netgame/dlg_ready_buttons");
        o_notice_bar = GameObject.Find("scene_netgame/dlg_notice_bar");
        o_result = GameObject.Find("scene_netgame/dlg_result");
        o_result_face = GameObject.Find("scene_netgame/dlg_result/sp_face");
        o_light = GameObject.Find("scene_netgame/light");

        for (int i = 0; i < 2; i++)
        {
            o_ready[i] = GameObject.Find("scene_netgame/sp_ready_" + i);
            o_chat[i] = GameObject.Find("scene_netgame/dlg_chat_msg_" + i);
            o_result_score[i] = GameObject.Find("scene_netgame/dlg_result/lbl_score_" + i);
            o_result_iExp[i] = GameObject.Find("scene_netgame/dlg_result/lbl_iExp_" + i);
        }

        o_set_btn_effect = GameObject.Find("scene_netgame/dlg_setting/btn_effect");
        o_set_btn_music = GameObject.Find("scene_netgame/dlg_setting/btn_music");

        o_chi = GameObject.Find("scene_netgame/chi");
        o_jiang = GameObject.Find("scene_netgame/jiang");
        o_shengli = GameObject.Find("scene_netgame/shengli");
        o_baibei = GameObject.Find("scene_netgame/baibei");

        GameEngine.Instance.SetTableEventHandle(OnTableUserEvent);

        StartAnimation = true;
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Returns the table to a blank state for a new game: a new GameLogic with zero step counts,
    /// unknown turn and colour, timer type TIMER_START, no piece sprites, zeroed clocks and result
    /// labels, and every panel, hint and effect hidden. It runs on CONNECT_SUC and when this client
    /// readies.
    /// </summary>
    private void InitGame()
    {
        mGameLogic = new GameLogic();
        mGameLogic.m_wStepCount[0] = 0;
        mGameLogic.m_wStepCount[1] = 0;
        _bCurrentUser = byte.MaxValue;
        _bBlackUser = byte.MaxValue;
        _bTimerType = TimerType.TIMER_START;
        _bChessColor = byte.MaxValue;

        // Destroys the previous game's sprites before setChessBoard or SwitchPlaySetChessBoard
        // makes new ones.
        delChessBoard();

        for (int i = 0; i < 2; i++)
        {
            o_clock[i].GetComponent<UIClock>().SetTimer(0);

            o_chat[i].SetActive(false);

            o_result_score[i].GetComponent<UILabel>().text = "0";
            o_result_iExp[i].GetComponent<UILabel>().text = "0";
        }

        o_chat_panel.SetActive(false);
        o_ready_buttons.SetActive(false);
        o_notice_bar.SetActive(false);
        o_result.SetActive(false);
        o_light.SetActive(false);
        for (int i = 1; i < 91; i++)
        {
            o_auxiliary_point[i].SetActive(false);
        }
        StartAnimationCount = 0;
        o_chi.SetActive(false);
        o_jiang.SetActive(false);
        o_shengli.SetActive(false);
        o_baibei.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Selection highlight: lightscale grows by 2 each frame and the sprite is drawn 32 +
        // lightscale wide. A selection starts it at 1, so it runs 1, 3 … 29, 31 and then holds at
        // 31 (size 63) while the piece stays picked. After a move it is set to 30, drawn once at
        // 62 and hidden, and it is hidden again every frame while lightbool stays true.
        if (lightbool)
        {
            o_light.transform.localPosition = new Vector3(lightx, lighty, 0);
            o_light.GetComponent<UIWidget>().SetDimensions(32 + lightscale, 32 + lightscale);
            if (lightscale < 30)
            {
                lightscale += 2;
            }
            else if (lightscale == 30)
            {
                o_light.SetActive(false);
            }
            else
            {
                lightscale = 31;
            }
        }

        // Every 3000 ms the chat bubbles and the notice bar are cleared. ShowUserChat pushes
        // _nInfoTickCount forward, so a new bubble stays up for about three seconds.
        if (System.Environment.TickCount - _nInfoTickCount > 3000)
        {
            ClearAllInfo();
            _nInfoTickCount = System.Environment.TickCount;
        }

        if (StartAnimation)
        {
            StartAnimationCount += 30;
        }

        // Escape behaves like OnBackIvk. While the table is free it leaves at once; otherwise a
        // confirm box warns of a triple score penalty, and its OK button leaves through
        // OnConfirmBackOKIvk.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GameEngine.Instance.MyUser.GameStatus == (byte)enGameStatus.GS_FREE)
            {
                _bStart = false;
                GameEngine.Instance.MyUser.SendUserQuitGameReq();
                UIManager.Instance.GoUI(enSceneType.SCENE_GAME, enSceneType.SCENE_SERVER);
                GameEngine.Instance.Invoke("close");
            }
            else
            {
                UIConfirmBox.Instance.ConfirmCallBack = OnConfirmBackOKIvk;
                UIConfirmBox.Instance.CancelCallBack = OnConfirmBackCancelIvk;
                UIConfirmBox.Instance.Show(true, "要返回大厅么，确认为逃跑会遭到3倍积分惩罚!");
            }
        }

    }

    /// <summary>
    /// Handles table events from GameEngine. Seat changes only refresh the player panels.
    /// CONNECT_SUC is where the packet handlers, the GameLogic instance and _bStart come into
    /// being.
    /// </summary>
    private void OnTableUserEvent(TableEvents tevt, uint userid, object data)
    {
        Debug.Log("tevt==================="+tevt);
        switch (tevt)
        {
            case TableEvents.USER_COME:
                UpdateUserView();
                break;
            case TableEvents.USER_LEAVE:
                UpdateUserView();
                break;
            case TableEvents.USER_AGAIN_COME:
                UpdateUserView();
                break;
            case TableEvents.USER_READY:
                UpdateUserView();
                break;
            case TableEvents.USER_OFFLINE:
                UpdateUserView();
                break;
            case TableEvents.USER_SCORE_CHANGE:
                break;
            case TableEvents.DATA_CONFIG_COMPLETE:
                break;
            //Game
            case TableEvents.CONNECT_SUC:
                // The handlers are added before InitGame. GameLogic exists only after InitGame has
                // run, and the game packets read it.
                GameEngine.Instance.AddPacketHandle((int)ProtocolCmd.MDM_GF_FRAME, OnFrameResp);
                GameEngine.Instance.AddPacketHandle((int)ProtocolCmd.MDM_GF_GAME, OnGameResp);
                InitGame();
                _bStart = true;
                UpdateUserView();
                UILoading.Instance.Show(false);
                break;
            // byte.MaxValue hides both ready markers.
            case TableEvents.DISCONNECT:
                SetUserReady(byte.MaxValue, false);
                break;
            case TableEvents.RESET_TABLE:
                break;
        }
    }

    /// <summary>
    /// Rebuilds both player panels from TableUserList. This client's seat fills dlg_player_0 and
    /// any other occupied seat fills dlg_player_1. Offline players get face_offline, and an empty
    /// seat is blanked at its ChairToView slot. Exceptions are caught here, so a missing UI path
    /// leaves the remaining seats unrefreshed.
    /// </summary>
    void UpdateUserView()
    {
        //更新自己信息
        GameEngine.Instance.MyUser.Exp = (uint)GameEngine.Instance.MyUser.Self.lExperience;
        GameEngine.Instance.MyUser.GameScore = (uint)(GameEngine.Instance.MyUser.Self.lScore);
        // Exp and GameScore are copied before the _bStart check, so they update even before the
        // table has started.
        try
        {
            if (!_bStart)
                return;

            //设置用户信息
            for (uint i = 0; i < GameLogic.GAME_PLAYER; ++i)
            {
                byte viewid = ChairToView((byte)i);

                tagUserData tud = GameEngine.Instance.MyUser.TableUserList[i];
                // 桌子上有人
                if (tud != null)
                {
                    string strFace = string.Empty;
                    if (tud.UserStatus == (byte)enUserStatus.US_OFFLINE)
                    {
                        strFace = "face_offline";
                    }
                    else
                    {
                        strFace = GameEngine.Instance.GetAvatarName(tud.FaceID);
                    }
                    if (tud.ChairID == GameEngine.Instance.MyUser.Self.ChairID)
                    {
                        GameObject.Find("scene_netgame/dlg_player_0/name/lbl_nick").GetComponent<UILabel>().text = tud.Name;
                        GameObject.Find("scene_netgame/dlg_player_0/sp_face").GetComponent<UISprite>().spriteName = strFace;
                        GameObject.Find("scene_netgame/dlg_player_0/lick/lbl_money").GetComponent<UILabel>().text = tud.lExperience + string.Empty;
                        GameObject.Find("scene_netgame/dlg_player_0/money/lbl_money").GetComponent<UILabel>().text = tud.lScore + string.Empty;
                        if (tud.UserStatus == (byte)enUserStatus.US_READY)
                        {
                            SetUserReady(0, true);
                        }
                        else
                        {
                            SetUserReady(0, false);
                        }
                    }
                    else
                    {
                        GameObject.Find("scene_netgame/dlg_player_1/name/lbl_nick").GetComponent<UILabel>().text = tud.Name;
                        GameObject.Find("scene_netgame/dlg_player_1/sp_face").GetComponent<UISprite>().spriteName = strFace;
                        GameObject.Find("scene_netgame/dlg_player_1/lick/lbl_money").GetComponent<UILabel>().text = tud.lExperience + string.Empty;
                        GameObject.Find("scene_netgame/dlg_player_1/money/lbl_money").GetComponent<UILabel>().text = tud.lScore + string.Empty;
                        if (tud.UserStatus == (byte)enUserStatus.US_READY)
                        {
                            SetUserReady(1, true);
                        }
                        else
                        {
                            SetUserReady(1, false);
                        }
                    }
                }
                else
                {
                    // With two chairs, viewid is 0 for this client's chair and 1 for the other,
                    // which matches the two occupied-seat branches above.
                    GameObject.Find("scene_netgame/dlg_player_" + viewid + "/name/lbl_nick").GetComponent<UILabel>().text = string.Empty;
                    GameObject.Find("scene_netgame/dlg_player_" + viewid + "/sp_face").GetComponent<UISprite>().spriteName = "blank";
                    GameObject.Find("scene_netgame/dlg_player_" + viewid + "/lick/lbl_money").GetComponent<UILabel>().text = string.Empty;
                    GameObject.Find("scene_netgame/dlg_player_" + viewid + "/money/lbl_money").GetComponent<UILabel>().text = string.Empty;
                    SetUserReady(viewid, false);
                }
            }

        }
        catch (Exception e)
        {
            e.ToString();
        }
    }

    /**-------------------------Frame Packet-------------*/
    private void OnFrameResp(ushort protocol, ushort subcmd, NPacket packet)
    {
        // Framework packets. SUB_GF_LOOKON_READY and any sub-command not listed are ignored.
        switch ((ProtocolCmdGame)subcmd)
        {
            case ProtocolCmdGame.SUB_GF_OPTION:  //游戏设置
                OnGameOptionResp(packet);
                break;
            case ProtocolCmdGame.SUB_GF_SCENE:  //游戏场景
                // The scene layout is chosen by the status that the option packet stored, so it
                // depends on SUB_GF_OPTION having set GameStatus first.
                OnGameSceneResp(GameEngine.Instance.MyUser.GameStatus, packet);
                break;
            case ProtocolCmdGame.SUB_GF_USER_READY: //用户同意
                OnUserReadyResp(packet);
                break;
            case ProtocolCmdGame.SUB_GF_MESSAGE:  //系统消息
                OnGameMessageResp(packet);
                break;
            case ProtocolCmdGame.SUB_GF_USER_CHAT:  //用户聊天
                OnUserChatResp(packet);
                break;                                       
            case ProtocolCmdGame.SUB_GF_LOOKON_READY: //旁观同意
                break;
        }
    }

    /// <summary>
    /// Stores the game status and the look-on flag from the first two bytes.
    /// </summary>
    void OnGameOptionResp(NPacket packet)
    {
        try
        {
            packet.BeginRead();

            GameEngine.Instance.MyUser.GameStatus = packet.GetByte(); //游戏状态
            GameEngine.Instance.MyUser.AllowLookon = packet.GetByte(); //允许旁观
        }
        catch (Exception e)
        {
            e.ToString();
        }
    }

    /// <summary>
    /// Only GAME_SCENE_FREE and GAME_SCENE_START have a layout; any other status draws nothing.
    /// </summary>
    private void OnGameSceneResp(byte bGameStatus, NPacket packet)
    {
        switch (bGameStatus)
        {
            case (byte)enChessGameStatus.GAME_SCENE_FREE:
                SwitchFreeSceneView(packet);
                break;
            case (byte)enChessGameStatus.GAME_SCENE_START:
                SwitchPlaySceneView(packet);
                break;
        }
    }

    void OnUserReadyResp(NPacket packet)
    {

    }

    /// <summary>
    /// Reads length, colour, sender, type and text in wire order. Only the sender and the text are
    /// used; the sender is mapped to a chair for ShowUserChat.
    /// </summary>
    void OnUserChatResp(NPacket packet)
    {
        try
        {
            packet.BeginRead();

            ushort chatlen = packet.GetUShort();
            uint dwChatColor = packet.GetUInt();
            uint UserID = packet.GetUInt();
            uint type = packet.GetUInt();
            string strChat = packet.GetString(chatlen);

            byte ChairId = GameEngine.Instance.UserIdToChairId(UserID);

            ShowUserChat(ChairId, strChat);
        }
        catch (Exception e)
        {
            e.ToString();
        }
    }

    /// <summary>
    /// Notice and global messages go to the notice bar and message-box messages go to UIMsgBox;
    /// other types are dropped. The reads sit outside the try, so an exception while reading
    /// reaches the caller.
    /// </summary>
    void OnGameMessageResp(NPacket packet)
    {
        packet.BeginRead();

        UInt16 type = packet.GetUShort();
        UInt16 size = packet.GetUShort();
        string strMsg = packet.GetString(size);

        try
        {
            if (type == (ushort)enMessageType.MS_NOTICE || type == (ushort)enMessageType.MS_GLOBAL)
            {
                ShowNotice(strMsg);
            }
            else if (type == (ushort)enMessageType.MS_MESSAGE_BOX)
            {
                UIMsgBox.Instance.Show(true, strMsg);
            }
        }
        catch (Exception e)
        {
            e.ToString();
        }
    }

    /**------------------Game Pakcet-----------------*/
    void OnGameResp(ushort protocol, ushort subcmd, NPacket packet)
    {
        // Game packets. SUB_S_REGRET_RESULT and unknown sub-commands do nothing.
        switch (subcmd)
        {
            case SubCmd.SUB_S_GAME_START:  //游戏开始
                OnGameStartResp(packet);
                break;
            case SubCmd.SUB_S_MOVE_CHESS: //移动下棋
                OnSubMoveChess(packet);
                break;
            case SubCmd.SUB_S_GAME_END:  //游戏结束
                OnGameEndResp(packet);
                break;
            case SubCmd.SUB_S_CHESS_MANUAL:  //打谱
                OnGameMANUAL(packet);
                break;
            case SubCmd.SUB_S_PEACE_REQ:  //和棋请求
                OnPieceREQ(packet);
                break;
            case SubCmd.SUB_S_PEACE_ANSWER:  //和棋认输
                OnPieceASN(packet);
                break;
            case SubCmd.SUB_S_REGRET_RESULT:  //悔棋结果
                break;
        }
    }

    //游戏开始
    void OnGameStartResp(NPacket packet)
    {
        // The current player starts as the black chair. The step time, limit time and step counts
        // are read only to keep the reader aligned; of the rule values, only the timeout count is
        // kept.
        GameEngine.Instance.MyUser.GameStatus = (byte)enChessGameStatus.GAME_SCENE_START;
        packet.BeginRead();
        _bBlackUser = (byte)packet.GetUShort();
        _bCurrentUser = _bBlackUser;
        short wRuleStepTime = packet.GetShort();
        short wRuleLimitTime = packet.GetShort();
        wRuleTimeOutCount = packet.GetShort();

        Debug.Log("wRuleStepTime============" + wRuleStepTime);
        Debug.Log("wRuleLimitTime============" + wRuleLimitTime);
        Debug.Log("wRuleTimeOutCount============" + wRuleTimeOutCount);

        byte cbMaxStepCount = packet.GetByte();
        byte cbMedStepCount = packet.GetByte();
        byte cbMinStepCount = packet.GetByte();
        // This client plays black when its chair is the black chair, and red otherwise. This
        // colour drives every row flip in SUB_C_TurnValue.
        _bChessColor = _bBlackUser == GetSelfChair() ? (byte)((enChessColor.CHESS_COLOR_BLACK + 1)) : (byte)((enChessColor.CHESS_COLOR_RED + 1));
        // The logic board must be reset before setChessBoard, which reads m_ChessItem to create
        // the 32 sprites.
        mGameLogic.ResetChessBoard();
        setChessBoard();

        // Starts a 30 s turn clock for the player to move. When it runs out, OnTimerEnd handles it
        // as TIMER_SCORE.
        SetUserClock(_bCurrentUser, 30, TimerType.TIMER_SCORE);
        PlaySound(SoundType.START);
    }

    //移动下棋
    void OnSubMoveChess(NPacket packet)
    {
        // Server move broadcast: source and target in GameLogic coordinates, followed by the next
        // player, the clocks and the scores.
        GameEngine.Instance.MyUser.GameStatus = (byte)enChessGameStatus.GAME_SCENE_START;
        packet.BeginRead();
        byte xSourcePos = packet.GetByte();
        byte ySourcePos = packet.GetByte();
        byte xTargetPos = packet.GetByte();
        byte yTargetPos = packet.GetByte();

        _bCurrentUser = (byte)packet.GetUShort();

        //剩余时间
        byte[] bUserClock = new byte[2];
        // The clock and score values are read only to advance the packet.
        bUserClock[0] = (byte)packet.GetUShort();
        bUserClock[1] = (byte)packet.GetUShort();

        //用户输赢分数
        byte[] CurrentUserScore = new byte[2];
        CurrentUserScore[0] = (byte)packet.GetUShort();
        CurrentUserScore[1] = (byte)packet.GetUShort();

        // 254 is not byte.MaxValue, so SetUserClock records TIMER_NULL and, unless 254 equals the
        // own chair, zeroes clock slot 1. The next line then sets the turn clock and its type.
        SetUserClock(254, 0, TimerType.TIMER_NULL);
        SetUserClock(_bCurrentUser, 30, TimerType.TIMER_SCORE);

        Debug.Log("_bCurrentUser===================" + _bCurrentUser);
        // The board changes here only when the turn has come to this client, which means the
        // opponent has just moved. A move this client made was already applied in OnPieceIvk
        // before it was sent.
        if (_bCurrentUser == GetSelfChair())
        {
            tagChessItem oEatChessItem = mGameLogic.MoveChess(xSourcePos, ySourcePos, xTargetPos, yTargetPos);//通过数据处理移动棋子

            if (oEatChessItem != null)//判断是否吃子     
            {
                // The captured piece is on side 0, this client's colour, so its sprite is
                // Chess[cbChessID]. It is parked at (1055, 735), away from the board.
                Chess[oEatChessItem.cbChessID].transform.localPosition = new Vector3(1055, 735, Start_Z);//吃的子需要摆放
            }

            // After MoveChess the target point holds the opponent's piece, hence the + 16. The
            // logic row is flipped back to a screen row to place the sprite.
            tagChessItem MoveChessItem = mGameLogic.GetChessItem(xTargetPos, yTargetPos);
            Chess[MoveChessItem.cbChessID + 16].transform.localPosition = new Vector3(Start_X + xTargetPos * Chess_Row_Space, Start_Y - SUB_C_TurnValue(yTargetPos) * Chess_Line_Space, Start_Z); //移动棋子

            //辅助点
            for (int i = 1; i < 91; i++)
            {
                o_auxiliary_point[i].SetActive(false);
            }
            // Marks the point the opponent moved from. For example, logic point (4, 0) seen by a
            // red player becomes screen row 9 and slot 4 + 81 + 1 = 86.
            o_auxiliary_point[(xSourcePos % 9) + SUB_C_TurnValue(ySourcePos) * 9 + 1].SetActive(true);

            // IsKingDanger is asked about this client's own colour. When it returns true, the
            // check effect shows for 2.5 s and the check sound plays in place of the capture or
            // piece sound.
            bool isJiang;
            if (_bBlackUser == GetSelfChair())
            {
                isJiang = mGameLogic.IsKingDanger((int)enChessColor.CHESS_COLOR_BLACK + 1);
            }
            else
            {
                isJiang = mGameLogic.IsKingDanger((int)enChessColor.CHESS_COLOR_RED + 1);
            }
            if (isJiang)//判断将军效果
            {
                o_jiang.SetActive(true);//将军效果激活
                Invoke("ShowEffectView", 2.5f);
            }

            if (isJiang)
            {
                PlaySound(SoundType.CHESS_Jiang);
            }
            else
            {
                if (oEatChessItem != null)
                {//判断吃效果
                    o_chi.SetActive(true);//判断吃效果
                    Invoke("ShowEffectView", 2.5f);
                    PlaySound(SoundType.CHESS_Eatrensheng);
                }
                else
                {
                    PlaySoundType(MoveChessItem.cbChess);
                }
            }
        }
    }

    //点击和棋请求
    void OnPieceREQ(NPacket packet)
    {
        // The opponent proposed a draw. Accepting sends answer 1 through OnPieceREQOKIvk, and
        // declining sends answer 0 through OnPieceREQCancelIvk.
        UIConfirmBox.Instance.ConfirmCallBack = OnPieceREQOKIvk;
        UIConfirmBox.Instance.CancelCallBack = OnPieceREQCancelIvk;
        UIConfirmBox.Instance.Show(true, "对家请求和棋,要和棋吗?");
    }

    //点击和棋回应
    void OnPieceASN(NPacket packet)
    {
        // The packet body is not read; any answer packet shows the refusal message.
        UIMsgBox.Instance.Show(true, "对家不同意您和棋");
    }

    //游戏结束
    void OnGameEndResp(NPacket packet)
    {
        // Ends the round: stores the result data, drops any half-made selection, removes the
        // sprites, stops both clocks and refreshes the panels. It then shows the win or loss
        // effect and opens ShowResultView after 3 seconds. Nothing happens while _bStart is false.
        try
        {
            if (!_bStart)
                return;

            packet.BeginRead();
            // Four ints followed by the winner chair. UserScore and UserlExp keep the order in
            // which the server sends them.
            UserScore[0] = packet.GetInt();
            UserScore[1] = packet.GetInt();
            UserlExp[0] = packet.GetInt();
            UserlExp[1] = packet.GetInt();

            WinUser = packet.GetUShort();

            // Cleared so that the next game's first click starts a fresh selection.
            MoveChessFlag = false;

            //清空棋子
            delChessBoard();

            SetUserClock(byte.MaxValue, 0, TimerType.TIMER_NULL);

            UpdateUserView();

            UIMsgBox.Instance.Show(false, string.Empty);

            //胜利动画效果
            if (GameEngine.Instance.MyUser.Self.ChairID == WinUser || WinUser == 65535)
            {
                // The win effect shows when this client is the winner or WinUser is 65535;
                // otherwise the loss effect shows. Any capture effect is hidden first.
                o_chi.SetActive(false);
                o_shengli.SetActive(true);
            }
            else
            {
                o_chi.SetActive(false);
                o_baibei.SetActive(true);
            }
            //顺序播放三个动画效果--------等待动画
            Invoke("ShowResultView", 3f);
        }
        catch (Exception e)
        {
            e.ToString();
        }
    }

    /// <summary>
    /// Free-table scene on connect. The base score is kept in _nBaseScore for the ready check. A 30
    /// s TIMER_START clock starts, and if it runs out OnTimerEnd leaves the table.
    /// </summary>
    private void SwitchFreeSceneView(NPacket packet)
    {
        ResetGameView();

        GameEngine.Instance.MyUser.GameStatus = (byte)enGameStatus.GS_FREE;

        packet.BeginRead();
        _bBlackUser = (byte)packet.GetUShort();
        _nBaseScore = packet.GetShort();

        _bStart = true;

        SetUserClock(GetSelfChair(), 30, TimerType.TIMER_START);

        o_ready_buttons.SetActive(true);

        SetBaseScore(_nBaseScore);

        UpdateUserView();
    }

    /// <summary>
    /// Mid-game scene on connect: reads the full state, loads the 32 pieces into GameLogic,
    /// rebuilds the sprites and restarts the turn clock. The packet is read field by field in wire
    /// order, so every field must be consumed, even those that go unused.
    /// </summary>
    private void SwitchPlaySceneView(NPacket packet)
    {
        _bStart = true;

        GameEngine.Instance.MyUser.GameStatus = (byte)enChessGameStatus.GAME_SCENE_START;
        packet.BeginRead();

        // This base score is only shown; it is not stored in _nBaseScore, which OnReadyIvk checks.
        short nBaseScore = (short)packet.GetUShort();

        //游戏信息
        _bBlackUser = (byte)packet.GetUShort();
        _bCurrentUser = (byte)packet.GetUShort();//操作玩家
        short wUserCount = packet.GetShort();//游戏玩家

        //玩家剩余时间
        short[] bUserTime = new short[2];
        for (int i = 0; i < bUserTime.Length; i++)
        {
            bUserTime[i] = packet.GetShort();
        }
        //玩家所需积分
        short[] bUserScore = new short[2];
        for (int i = 0; i < bUserScore.Length; i++)
        {
            bUserScore[i] = packet.GetShort();
        }

        //玩家输赢积分
        short[] bUserWinORLoseScore = new short[2];
        for (int i = 0; i < bUserWinORLoseScore.Length; i++)
        {
            bUserWinORLoseScore[i] = packet.GetShort();
        }

        short[] iExperience = new short[2];
        for (short i = 0; i < iExperience.Length; i++)
        {
            iExperience[i] = packet.GetShort();
        }

        //棋盘信息
        tagChessItem[,] ChessItem = new tagChessItem[2, 16];
        // Two sides of 16 items each, five bytes per item: x, y, colour, piece type and id.
        for (byte j = 0; j < 2; j++)
        {
            for (byte i = 0; i < 16; i++)
            {
                ChessItem[j, i] = new tagChessItem();
                ChessItem[j, i].cbXPos = packet.GetByte();
                ChessItem[j, i].cbYPos = packet.GetByte();
                ChessItem[j, i].cbColor = packet.GetByte();
                ChessItem[j, i].cbChess = packet.GetByte();
                ChessItem[j, i].cbChessID = packet.GetByte();
            }
        }

        //回放信息
        short nCurStepCount = packet.GetShort();
        // The step counts and step limits are read only to keep the reader aligned; the timeout
        // count replaces the stored one.
        short nAllStepCount = packet.GetShort();
        wRuleTimeOutCount = packet.GetShort();

        Debug.Log("wRuleTimeOutCount========="+wRuleTimeOutCount);

        byte cbMaxStepCount = packet.GetByte();
        byte cbMedStepCount = packet.GetByte();
        byte cbMinStepCount = packet.GetByte();        
        _bChessColor = _bBlackUser == GetSelfChair() ? (byte)((enChessColor.CHESS_COLOR_BLACK + 1)) : (byte)((enChessColor.CHESS_COLOR_RED + 1));
        mGameLogic.ResetChessBoard();

        // As black, the received rows are used as they are, and the array itself replaces
        // m_ChessItem. As red, each row j gets the other colour's row, so the two sides swap while
        // the slot order stays the same.
        if (_bBlackUser == GetSelfChair())
        {
            mGameLogic.m_ChessItem = ChessItem;
        }
        else
        {
            for (byte j = 0; j < 2; j++)
            {
                for (byte i = 0; i < 16; i++)
                {
                    mGameLogic.m_ChessItem[j, i].cbXPos = ChessItem[(j == (byte)enChessColor.CHESS_COLOR_BLACK) ? (byte)(enChessColor.CHESS_COLOR_RED) : (byte)(enChessColor.CHESS_COLOR_BLACK), i].cbXPos;
                    mGameLogic.m_ChessItem[j, i].cbYPos = ChessItem[(j == (byte)enChessColor.CHESS_COLOR_BLACK) ? (byte)(enChessColor.CHESS_COLOR_RED) : (byte)(enChessColor.CHESS_COLOR_BLACK), i].cbYPos;
                    mGameLogic.m_ChessItem[j, i].cbColor = ChessItem[(j == (byte)enChessColor.CHESS_COLOR_BLACK) ? (byte)(enChessColor.CHESS_COLOR_RED) : (byte)(enChessColor.CHESS_COLOR_BLACK), i].cbColor;
                    mGameLogic.m_ChessItem[j, i].cbChess = ChessItem[(j == (byte)enChessColor.CHESS_COLOR_BLACK) ? (byte)(enChessColor.CHESS_COLOR_RED) : (byte)(enChessColor.CHESS_COLOR_BLACK), i].cbChess;
                    mGameLogic.m_ChessItem[j, i].cbChessID = ChessItem[(j == (byte)enChessColor.CHESS_COLOR_BLACK) ? (byte)(enChessColor.CHESS_COLOR_RED) : (byte)(enChessColor.CHESS_COLOR_BLACK), i].cbChessID;
                }
            }
        }
        // The sprites are built before SwitchPlayChessBoard runs, so they are placed from the
        // piece positions as copied above.
        SwitchPlaySetChessBoard();
        mGameLogic.SwitchPlayChessBoard();

        // The clock restarts at a full 30 s; the remaining times read above are not applied.
        SetUserClock(_bCurrentUser, 30, TimerType.TIMER_SCORE);

        SetBaseScore(nBaseScore);


        UpdateUserView();
    }

    // 定时器结束
    void OnTimerEnd()
    {
        // Runs the action recorded by the last SetUserClock call that set a type. TIMER_START
        // leaves the table, TIMER_SCORE handles a turn timeout, and TIMER_END closes the result
        // panel and starts the ready clock. TIMER_NULL does nothing.
        try
        {
            switch (_bTimerType)
            {
                case TimerType.TIMER_START:
                    OnConfirmBackOKIvk();
                    break;
                case TimerType.TIMER_SCORE:
                    // Stopping the clocks with byte.MaxValue leaves _bTimerType at TIMER_SCORE.
                    SetUserClock(byte.MaxValue, 0, TimerType.TIMER_NULL);
                    if (_bCurrentUser == GetSelfChair())
                    {
                        // With a count of 3, the first own timeout leaves 2 and the message reads
                        // 1. Once the count is 0, the next timeout sends SUB_C_GIVEUP_REQ.
                        if(wRuleTimeOutCount > 0){

                            wRuleTimeOutCount -- ;
                            UIMsgBox.Instance.Show(true, "您已超时" + (3-wRuleTimeOutCount) + "次，如果超时超过3次自动判定认输");
                        }
                        // Once no timeout is left, the next one gives the game up.
                        else
                        {
                            NPacket endpacket = NPacketPool.GetEnablePacket();
                            endpacket.CreateHead((ushort)ProtocolCmd.MDM_GF_GAME, SubCmd.SUB_C_GIVEUP_REQ);
                            GameEngine.Instance.Send(endpacket, (int)ProtocolCmd.MDM_GF_GAME);
                        }
                    }
                    else
                    {
                        UIMsgBox.Instance.Show(true, "对方已超时，如果超时超过3次自动判定认输");
                    }
                    // The same player's clock is restarted one second later through selftime.
                    Invoke("selftime", 1f);
                    break;
                case TimerType.TIMER_END:
                    // The result panel closes, and a 30 s TIMER_START clock begins for readying
                    // again.
                    o_result.SetActive(false);
                    o_ready_buttons.SetActive(true);
                    SetUserClock(GetSelfChair(), 30, TimerType.TIMER_START);
                    break;
            }
        }
        catch (Exception e)
        {
            e.ToString();
        }
    }

    /// <summary>
    /// Restarts the turn clock for whoever _bCurrentUser is when it runs, one second after a
    /// timeout.
    /// </summary>
    void selftime()
    {
        SetUserClock(_bCurrentUser, 30, TimerType.TIMER_SCORE);
    }

    /// <summary>
    /// Handles a click on a board point. The first click picks an own piece, lights it and marks
    /// every legal target. A second click on another own piece re-picks, and a click on a legal
    /// target moves the piece in GameLogic and on screen and sends the move. Clicks do nothing
    /// while chat is open, when it is not this client's turn, or when the target is neither an own
    /// piece nor a legal point.
    /// </summary>
    void OnPieceIvk(GameObject o)
    {
        if (o_chat_panel.active)
            return;
        //自己的通过
        if (_bCurrentUser == GetSelfChair())
        {
            if (!MoveChessFlag)
            {
                // The point number follows "chess" in the object name. For example, chess23 gives
                // num 22, column 22 % 9 = 4 and screen row 22 / 9 = 2.
                string[] arr = o.name.Split(new string[] { "chess" }, StringSplitOptions.RemoveEmptyEntries);
                int num = int.Parse(arr[0]) - 1;
                MouseStart_x = (byte)(num % 9);
                MouseStart_y = (byte)(num / 9);
                // GameLogic is looked up with the flipped row; a null item means the point is
                // empty.
                pStartChessItem = mGameLogic.GetChessItem(MouseStart_x, SUB_C_TurnValue(MouseStart_y));
                if (pStartChessItem != null && pStartChessItem.cbColor == _bChessColor)
                {
                    MoveChessFlag = true;//自己的子滑动过去
                    o_light.SetActive(true);
                    // The highlight starts at scale 1, so Update grows it and then holds it on.
                    lightx = Start_X + MouseStart_x * Chess_Row_Space;
                    lighty = Start_Y - MouseStart_y * Chess_Line_Space;
                    lightbool = true;
                    lightscale = 1;
                    for (int i = 1; i < 91; i++)
                    {
                        o_auxiliary_point[i].SetActive(false);
                    }
                    // Scans all 9 × 10 screen points, asking GameLogic with the logic row and
                    // lighting the matching screen slot.
                    for (byte x = 0; x < 9; x++)
                    {
                        for (byte y = 0; y < 10; y++)
                        {
                            if (mGameLogic.IsWalkLegality(pStartChessItem, x, SUB_C_TurnValue(y)))
                            {
                                o_auxiliary_point[(x % 9) + y * 9 + 1].SetActive(true);//显示可以移动的坐标
                            }
                        }
                    }
                }
            }
            else
            {
                // Decodes the point the same way as the first click.
                string[] arr = o.name.Split(new string[] { "chess" }, StringSplitOptions.RemoveEmptyEntries);
                int num = int.Parse(arr[0]) - 1;
                MouseLast_x = (byte)(num % 9);
                MouseLast_y = (byte)(num / 9);
                pLastChessItem = mGameLogic.GetChessItem(MouseLast_x, SUB_C_TurnValue(MouseLast_y));//获取当前点击的按钮的信息
                // A click on another own piece replaces the selection and redoes the highlight and
                // the hints. The return keeps MoveChessFlag set.
                if (pLastChessItem != null && pLastChessItem.cbColor == pStartChessItem.cbColor)
                {
                    pStartChessItem = pLastChessItem;
                    MouseStart_x = MouseLast_x;
                    MouseStart_y = MouseLast_y;
                    o_light.SetActive(true);
                    lightx = Start_X + MouseStart_x * Chess_Row_Space;
                    lighty = Start_Y - MouseStart_y * Chess_Line_Space;
                    lightbool = true;
                    lightscale = 1;
                    for (int i = 1; i < 91; i++)
                    {
                        o_auxiliary_point[i].SetActive(false);
                    }
                    for (byte x = 0; x < 9; x++)
                    {
                        for (byte y = 0; y < 10; y++)
                        {
                            if (mGameLogic.IsWalkLegality(pStartChessItem, x, SUB_C_TurnValue(y)))
                            {
                                o_auxiliary_point[(x % 9) + y * 9 + 1].SetActive(true);
                            }
                        }
                    }
                    return;
                }
                //移动下棋过程
                else if (mGameLogic.IsWalkLegality(pStartChessItem, MouseLast_x, SUB_C_TurnValue(MouseLast_y)))//判断是不是有效下子
                {
                    //吃子处理
                    // The logic board is moved first, then the sprites. MoveChess returns the
                    // captured piece, or null when the target square was empty.
                    tagChessItem oEatChessItem = mGameLogic.MoveChess(MouseStart_x, SUB_C_TurnValue(MouseStart_y), MouseLast_x, SUB_C_TurnValue(MouseLast_y));//通过数据处理移动棋子
                    // A capture takes an opponent piece, hence cbChessID + 16, and that sprite is
                    // parked off the board. The moving own piece is Chess[cbChessID].
                    if (oEatChessItem != null)
                    {
                        Chess[oEatChessItem.cbChessID + 16].transform.localPosition = new Vector3(1055, 735, Start_Z);//吃的子要被摆放在另外位置
                    }
                    Chess[pStartChessItem.cbChessID].transform.localPosition = new Vector3(Start_X + MouseLast_x * Chess_Row_Space, Start_Y - MouseLast_y * Chess_Line_Space, Start_Z);//移动棋子

                    //判断吃子
                    if (oEatChessItem != null)
                    {
                        PlaySound(SoundType.CHESS_Eatrensheng);
                    }
                    else
                    {
                        PlaySoundType(pStartChessItem.cbChess);
                    }

                    //动态效果
                    lightx = Start_X + MouseLast_x * Chess_Row_Space;
                    // Scale 30 makes Update hide the highlight instead of growing it.
                    lighty = Start_Y - MouseLast_y * Chess_Line_Space;
                    lightbool = true;
                    lightscale = 30;

                    // Both clocks stop until OnSubMoveChess starts the next turn clock.
                    SetUserClock(byte.MaxValue, 0, TimerType.TIMER_NULL);

                    //辅助点
                    for (int i = 1; i < 91; i++)
                    {
                        o_auxiliary_point[i].SetActive(false);
                    }
                    // Marks, in screen slots, the point the piece left.
                    o_auxiliary_point[(MouseStart_x % 9) + MouseStart_y * 9 + 1].SetActive(true);
                    //发送服务器
                    NPacket movePacket = NPacketPool.GetEnablePacket();
                    movePacket.CreateHead((ushort)ProtocolCmd.MDM_GF_GAME, SubCmd.SUB_C_MOVE_CHESS);
                    // The packet carries GameLogic coordinates, with rows flipped for a red
                    // player, which is the same convention that OnSubMoveChess reads.
                    movePacket.Addbyte(MouseStart_x);
                    movePacket.Addbyte(SUB_C_TurnValue(MouseStart_y));
                    movePacket.Addbyte(MouseLast_x);
                    movePacket.Addbyte(SUB_C_TurnValue(MouseLast_y));
                    GameEngine.Instance.Send(movePacket, (int)ProtocolCmd.MDM_GF_GAME);

                    MoveChessFlag = false;
                }
            }
        }
    }


    //返回大厅
    void OnBackIvk()
    {
        // Takes the same branch as Escape in Update.
        try
        {
            if (GameEngine.Instance.MyUser.GameStatus == (byte)enGameStatus.GS_FREE)
            {
                _bStart = false;
                GameEngine.Instance.MyUser.SendUserQuitGameReq();
                UIManager.Instance.GoUI(enSceneType.SCENE_GAME, enSceneType.SCENE_SERVER);
                GameEngine.Instance.Invoke("close");
            }
            else
            {
                UIConfirmBox.Instance.ConfirmCallBack = OnConfirmBackOKIvk;
                UIConfirmBox.Instance.CancelCallBack = OnConfirmBackCancelIvk;
                UIConfirmBox.Instance.Show(true, "要返回大厅么，确认为逃跑会遭到3倍积分惩罚!");
            }
        }
        catch (Exception e)
        {
            e.ToString();
        }
    }

    //回到大厅确定
    void OnConfirmBackOKIvk()
    {
        // _bStart is cleared before leaving, so UpdateUserView and OnGameEndResp return early from
        // then on.
        _bStart = false;
        GameEngine.Instance.MyUser.SendUserQuitGameReq();
        //删除当前游戏场景，返回大厅场景
        UIManager.Instance.GoUI(enSceneType.SCENE_GAME, enSceneType.SCENE_SERVER);
        GameEngine.Instance.Invoke("close");
    }

    //回到大厅取消
    void OnConfirmBackCancelIvk()
    { }

    //聊天
    void OnChatIvk()
    {
        // While the chat panel is open, OnPieceIvk also ignores board clicks.
        o_chat_panel.SetActive(!o_chat_panel.active);
    }

    //和棋
    void OnREQPieceIvk()
    {
        // Asks for a draw only while a game is running; in the free state the click does nothing.
        if (GameEngine.Instance.MyUser.GameStatus == (byte)enGameStatus.GS_FREE)
        {

        }
        else
        {
            UIConfirmBox.Instance.ConfirmCallBack = OnDrawPieceOKIvk;
            UIConfirmBox.Instance.CancelCallBack = OnDrawPieceCancelIvk;
            UIConfirmBox.Instance.Show(true, "您确认要和棋吗?");
        }
    }


    //确认和棋
    void OnDrawPieceOKIvk()
    {
        // The draw request carries no body.
        NPacket packet = NPacketPool.GetEnablePacket();
        packet.CreateHead((ushort)ProtocolCmd.MDM_GF_GAME, SubCmd.SUB_C_PEACE_REQ);
        GameEngine.Instance.Send(packet, (int)ProtocolCmd.MDM_GF_GAME);

        UIMsgBox.Instance.Show(true, "和棋请求已发送!");
    }

    //确认别人请求和棋
    void OnPieceREQOKIvk()
    {
        NPacket packet = NPacketPool.GetEnablePacket();
        packet.CreateHead((ushort)ProtocolCmd.MDM_GF_GAME, SubCmd.SUB_C_PEACE_ANSWER);
        packet.Addbyte(1);//和棋回应确认
        GameEngine.Instance.Send(packet, (int)ProtocolCmd.MDM_GF_GAME);
    }
    //拒绝别人请求和棋
    void OnPieceREQCancelIvk()
    {
        NPacket packet = NPacketPool.GetEnablePacket();
        packet.CreateHead((ushort)ProtocolCmd.MDM_GF_GAME, SubCmd.SUB_C_PEACE_ANSWER);
        packet.Addbyte(0);//和棋回应拒绝
        GameEngine.Instance.Send(packet, (int)ProtocolCmd.MDM_GF_GAME);
    }

    //取消和棋
    void OnDrawPieceCancelIvk()
    { }

    ///设置玩家是否准备
    void SetUserReady(byte chair, bool bshow)//准备事件
    {
        // Takes a view slot (0 own, 1 opponent), not a chair. byte.MaxValue hides both markers;
        // any other value above 1 throws and is caught below.
        try
        {
            if (chair == byte.MaxValue)
            {
                for (byte i = 0; i < 2; i++)
                {
                    o_ready[i].SetActive(false);
                }
            }
            else
            {
                o_ready[chair].SetActive(bshow);
            }
        }
        catch (Exception e)
        {
            e.ToString();
        }
    }

    /// <summary>
    /// Maps a chair to a view slot relative to this client. With own chair 1, chair 0 gives (0 + 2
    /// - 1) % 2 = 1 and chair 1 gives 0. The + 2 keeps the sum from going below zero before the
    /// cast.
    /// </summary>
    byte ChairToView(byte ChairID)
    {
        byte viewid = (byte)(ChairID + 2 - GameEngine.Instance.MyUser.Self.ChairID);
        return (byte)(viewid % 2);
    }

    //用户聊天
    void ShowUserChat(byte bChair, string strMsg)
    {
        // byte.MaxValue hides both bubbles. Any other chair shows bubble 0 when it is this client
        // and bubble 1 otherwise.
        if (bChair == byte.MaxValue)
        {
            for (byte i = 0; i < 2; i++)
            {
                o_chat[i].SetActive(false);
            }
        }
        else
        {
            // Resetting the tick gives the bubble a full 3000 ms before Update clears it.
            _nInfoTickCount = System.Environment.TickCount;
            if (bChair == GameEngine.Instance.MyUser.Self.ChairID)
            {
                o_chat[0].SetActive(true);
                o_chat[0].GetComponentInChildren<UILabel>().text = strMsg;
            }
            else
            {
                o_chat[1].SetActive(true);
                o_chat[1].GetComponentInChildren<UILabel>().text = strMsg;
            }

        }
    }

    //公告信息
    void ShowNotice(string strMsg)
    {
        if (strMsg == string.Empty)
        {
            o_notice_bar.SetActive(false);
        }
        else
        {
            o_notice_bar.SetActive(true);
            o_notice_bar.GetComponentInChildren<UILabel>().text = strMsg;
        }
    }

    void ClearAllInfo()
    {
        for (byte viewid = 0; viewid < 2; viewid++)
        {
            o_chat[viewid].SetActive(false);
            o_notice_bar.SetActive(false);
        }
    }

    //重置视图
    private void ResetGameView()
    {
    }

    /// <summary>设置玩家闹钟时间
    /// 
    /// </summary>
    /// <param name="time"></param>
    void SetUserClock(byte chair, uint time, TimerType timertype)
    {
        // Takes seconds and passes milliseconds to UIClock, so 30 becomes 30000. byte.MaxValue
        // zeroes both clocks without touching _bTimerType. Any other chair records the timer type
        // and sets slot 0 when it is this client, or slot 1 otherwise.
        try
        {
            if (chair == byte.MaxValue)
            {
                for (byte i = 0; i < 2; i++)
                {
                    o_clock[i].GetComponent<UIClock>().SetTimer(0);
                }
            }
            else
            {
                _bTimerType = timertype;
                if (chair == GameEngine.Instance.MyUser.Self.ChairID)
                {
                    o_clock[0].GetComponent<UIClock>().SetTimer(time * 1000);
                }
                else
                {
                    o_clock[1].GetComponent<UIClock>().SetTimer(time * 1000);
                }
            }
        }
        catch (Exception e)
        {
            e.ToString();
        }
    }

    //获取自己的椅子号
    byte GetSelfChair()
    {
        return (byte)GameEngine.Instance.MyUser.Self.ChairID;
    }

    /// <summary>
    /// Writes the title-bar base score label; both scene packets call it.
    /// </summary>
    void SetBaseScore(short nscore)
    {
        GameObject.Find("scene_netgame/dlg_title_bar/btn_difen/lbl_num").GetComponent<UILabel>().text = nscore.ToString();
    }

    void  SetTotalTimes(byte btime)
    {
        GameObject.Find("scene_netgame/dlg_title_bar/lbl_times").GetComponent<UILabel>().text = btime.ToString();
    }

    //查找桌椅
    void OnFindSitIvk()
    {
        // Stands up and searches for another seat, then hides the ready buttons and zeroes both
        // clocks.
        GameEngine.Instance.MyUser.SendUserStandupReq();
        GameEngine.Instance.MyUser.SendSearchSitReq();
        o_ready_buttons.SetActive(false);
        SetUserClock(byte.MaxValue, 0, TimerType.TIMER_NULL);
    }

    //准备开始
    void OnReadyIvk()
    {
        //判断游戏币是否满足房间限制
        if( GameEngine.Instance.MyUser.Self.lScore < _nBaseScore*5){

            // Below five times the base score the player cannot ready; for example, a base of 100
            // needs 500. The box's OK button leaves the table.
            UIMsgBox.Instance.MsgOkCallBack = OnConfirmBackOKIvk;
            UIMsgBox.Instance.Show(true, "您的游戏币低于房间限制 , 不能继续游戏!");

        }else{

            // InitGame runs right after the ready request, so the previous board and result panel
            // are gone before the next start packet arrives.
            GameEngine.Instance.MyUser.SendUserReadyReq();
            InitGame();
        }
    }

    /// <summary>
    /// Builds the 32 sprites for a resumed game from GameLogic. Side 0 gets this client's colour
    /// and side 1 the other. When this client is red, every row is mirrored with SUB_S_TurnValue,
    /// so row 0 is drawn at row 9; when it is black, rows are drawn as stored.
    /// </summary>
    void SwitchPlaySetChessBoard()
    {
        int num = 0;
        for (byte i = 0; i < 2; i++)
        {
            for (byte j = 0; j < 16; j++)
            {
                if (i == 0)//一方棋子使用_bChessColor传进来的颜色
                {
                    if (_bChessColor == (byte)enChessColor.CHESS_COLOR_BLACK + 1)
                    {
                        //棋子实列化
                        Chess[num] = (GameObject)Instantiate(Resources.Load("Prefabs/Chess"));
                        Chess[num].transform.parent = GameObject.Find("scene_netgame/blackChess").transform;//寄存
                        Chess[num].name = "blackChess" + mGameLogic.m_ChessItem[i, j].cbChessID;
                        //摆放棋子坐标
                        Chess[num].transform.localPosition = new Vector3(Start_X + mGameLogic.m_ChessItem[i, j].cbXPos * Chess_Row_Space, Start_Y - mGameLogic.m_ChessItem[i, j].cbYPos * Chess_Line_Space, Start_Z);
                        Chess[num].transform.localScale = new Vector3(Chess_Size, Chess_Size, 1);
                        //棋子图片改变
                        UISprite icon = Chess[num].GetComponentInChildren<UISprite>();
                        icon.spriteName = ("blackChess_" + mGameLogic.m_ChessItem[i, j].cbChess);
                    }
                    else
                    {
                        //棋子实列化
                        Chess[num] = (GameObject)Instantiate(Resources.Load("Prefabs/Chess"));
                        Chess[num].transform.parent = GameObject.Find("scene_netgame/redChess").transform;
                        Chess[num].name = "redChess" + mGameLogic.m_ChessItem[i, j].cbChessID;
                        //摆放棋子坐标
                        Chess[num].transform.localPosition = new Vector3(Start_X + mGameLogic.m_ChessItem[i, j].cbXPos * Chess_Row_Space, Start_Y - SUB_S_TurnValue(mGameLogic.m_ChessItem[i, j].cbYPos) * Chess_Line_Space, Start_Z);
                        Chess[num].transform.localScale = new Vector3(Chess_Size, Chess_Size, 1);
                        //棋子图片改变
                        UISprite icon = Chess[num].GetComponentInChildren<UISprite>();
                        icon.spriteName = ("redChess_" + mGameLogic.m_ChessItem[i, j].cbChess);
                    }
                }
                else//另方棋子使用相反颜色
                {
                    if (_bChessColor == (byte)enChessColor.CHESS_COLOR_BLACK + 1)//有_bChessColor传进来的颜色判断
                    {
                        Chess[num] = (GameObject)Instantiate(Resources.Load("Prefabs/Chess"));
                        Chess[num].transform.parent = GameObject.Find("scene_netgame/redChess").transform;
                        Chess[num].name = "redChess" + mGameLogic.m_ChessItem[i, j].cbChessID;
                        Chess[num].transform.localPosition = new Vector3(Start_X + mGameLogic.m_ChessItem[i, j].cbXPos * Chess_Row_Space, Start_Y - mGameLogic.m_ChessItem[i, j].cbYPos * Chess_Line_Space, Start_Z);
                        Chess[num].transform.localScale = new Vector3(Chess_Size, Chess_Size, 1);

                        UISprite icon = Chess[num].GetComponentInChildren<UISprite>();
                        icon.spriteName = ("redChess_" + mGameLogic.m_ChessItem[i, j].cbChess);
                    }
                    else
                    {
                        Chess[num] = (GameObject)Instantiate(Resources.Load("Prefabs/Chess"));
                        Chess[num].transform.parent = GameObject.Find("scene_netgame/blackChess").transform;
                        Chess[num].name = "blackChess" + mGameLogic.m_ChessItem[i, j].cbChessID;
                        Chess[num].transform.localPosition = new Vector3(Start_X + mGameLogic.m_ChessItem[i, j].cbXPos * Chess_Row_Space, Start_Y - SUB_S_TurnValue(mGameLogic.m_ChessItem[i, j].cbYPos) * Chess_Line_Space, Start_Z);
                        Chess[num].transform.localScale = new Vector3(Chess_Size, Chess_Size, 1);

                        UISprite icon = Chess[num].GetComponentInChildren<UISprite>();
                        icon.spriteName = ("blackChess_" + mGameLogic.m_ChessItem[i, j].cbChess);
                    }
                }
                // num runs from 0 to 31 in side-then-slot order, which fixes the index the move
                // handlers rely on.
                num++;
            }
        }
    }

    /// <summary>
    /// Builds the 32 sprites for a fresh game the same way as SwitchPlaySetChessBoard, but with no
    /// row flip for either colour, so the start positions from ResetChessBoard are drawn as stored.
    /// </summary>
    void setChessBoard()
    {
        int num = 0;
        for (byte i = 0; i < 2; i++)
        {
            for (byte j = 0; j < 16; j++)
            {
                if (i == 0)//一方棋子使用_bChessColor传进来的颜色
                {
                    if (_bChessColor == (byte)enChessColor.CHESS_COLOR_BLACK + 1)
                    {
                        //棋子实列化
                        Chess[num] = (GameObject)Instantiate(Resources.Load("Prefabs/Chess"));
                        Chess[num].transform.parent = GameObject.Find("scene_netgame/blackChess").transform;//寄存
                        Chess[num].name = "blackChess" + mGameLogic.m_ChessItem[i, j].cbChessID;
                        //摆放棋子坐标
                        Chess[num].transform.localPosition = new Vector3(Start_X + mGameLogic.m_ChessItem[i, j].cbXPos * Chess_Row_Space, Start_Y - mGameLogic.m_ChessItem[i, j].cbYPos * Chess_Line_Space, Start_Z);
                        Chess[num].transform.localScale = new Vector3(Chess_Size, Chess_Size, 1);
                        //棋子图片改变
                        UISprite icon = Chess[num].GetComponentInChildren<UISprite>();
                        icon.spriteName = ("blackChess_" + mGameLogic.m_ChessItem[i, j].cbChess);
                    }
                    else
                    {
                        Chess[num] = (GameObject)Instantiate(Resources.Load("Prefabs/Chess"));
                        Chess[num].transform.parent = GameObject.Find("scene_netgame/redChess").transform;
                        Chess[num].name = "redChess" + mGameLogic.m_ChessItem[i, j].cbChessID;
                        Chess[num].transform.localPosition = new Vector3(Start_X + mGameLogic.m_ChessItem[i, j].cbXPos * Chess_Row_Space, Start_Y - mGameLogic.m_ChessItem[i, j].cbYPos * Chess_Line_Space, Start_Z);
                        Chess[num].transform.localScale = new Vector3(Chess_Size, Chess_Size, 1);

                        UISprite icon = Chess[num].GetComponentInChildren<UISprite>();
                        icon.spriteName = ("redChess_" + mGameLogic.m_ChessItem[i, j].cbChess);
                    }
                }
                else//另方棋子使用相反颜色
                {
                    if (_bChessColor == (byte)enChessColor.CHESS_COLOR_BLACK + 1)//有_bChessColor传进来的颜色判断
                    {
                        Chess[num] = (GameObject)Instantiate(Resources.Load("Prefabs/Chess"));
                        Chess[num].transform.parent = GameObject.Find("scene_netgame/redChess").transform;
                        Chess[num].name = "redChess" + mGameLogic.m_ChessItem[i, j].cbChessID;
                        Chess[num].transform.localPosition = new Vector3(Start_X + mGameLogic.m_ChessItem[i, j].cbXPos * Chess_Row_Space, Start_Y - mGameLogic.m_ChessItem[i, j].cbYPos * Chess_Line_Space, Start_Z);
                        Chess[num].transform.localScale = new Vector3(Chess_Size, Chess_Size, 1);

                        UISprite icon = Chess[num].GetComponentInChildren<UISprite>();
                        icon.spriteName = ("redChess_" + mGameLogic.m_ChessItem[i, j].cbChess);
                    }
                    else
                    {
                        Chess[num] = (GameObject)Instantiate(Resources.Load("Prefabs/Chess"));
                        Chess[num].transform.parent = GameObject.Find("scene_netgame/blackChess").transform;
                        Chess[num].name = "blackChess" + mGameLogic.m_ChessItem[i, j].cbChessID;
                        Chess[num].transform.localPosition = new Vector3(Start_X + mGameLogic.m_ChessItem[i, j].cbXPos * Chess_Row_Space, Start_Y - mGameLogic.m_ChessItem[i, j].cbYPos * Chess_Line_Space, Start_Z);
                        Chess[num].transform.localScale = new Vector3(Chess_Size, Chess_Size, 1);

                        UISprite icon = Chess[num].GetComponentInChildren<UISprite>();
                        icon.spriteName = ("blackChess_" + mGameLogic.m_ChessItem[i, j].cbChess);
                    }
                }
                num++;
            }
        }
    }
    //清空棋子
    void delChessBoard()
    {
        // Destroys every piece sprite and nulls its slot, then hides the highlight and the move
        // hints.
        int num = 0;
        for (byte i = 0; i < 2; i++)
        {
            for (byte j = 0; j < 16; j++)
            {
                Destroy(Chess[num]);
                Chess[num] = null;
                num++;
            }
        }
        o_light.SetActive(false);
        for (int i = 1; i < 91; i++)
        {
            o_auxiliary_point[i].SetActive(false);
        }
    }

    /// <summary>
    /// Runs 3 s after OnGameEndResp: marks the table free, replaces the win or loss effect with the
    /// result panel and fills the labels. With a winner chair, the scores keep packet order when
    /// this client won and are swapped when it lost. With 65535, the order follows the sign of
    /// UserScore[0].
    /// </summary>
    void ShowResultView()
    {
        GameEngine.Instance.MyUser.GameStatus = (byte)enChessGameStatus.GAME_SCENE_FREE;

        o_result.SetActive(true);
       
        o_shengli.SetActive(false);
        o_baibei.SetActive(false);

        ushort chairID = GameEngine.Instance.MyUser.Self.ChairID;

        //分数
        if (WinUser != 65535)
        {
            if (WinUser == chairID)
            {
                o_result_score[0].GetComponent<UILabel>().text = UserScore[0].ToString();
                o_result_score[1].GetComponent<UILabel>().text = UserScore[1].ToString();
                o_result_iExp[0].GetComponent<UILabel>().text = UserlExp[0].ToString();
                o_result_iExp[1].GetComponent<UILabel>().text = UserlExp[1].ToString();
                PlaySound(SoundType.CALLSCORE);
            }
            else
            {
                o_result_score[0].GetComponent<UILabel>().text = UserScore[1].ToString();
                o_result_score[1].GetComponent<UILabel>().text = UserScore[0].ToString();
                o_result_iExp[0].GetComponent<UILabel>().text = UserlExp[1].ToString();
                o_result_iExp[1].GetComponent<UILabel>().text = UserlExp[0].ToString();
                PlaySound(SoundType.LOSE);
            }
        }
        else
        {
            if (UserScore[0] >= 0)
            {
                o_result_score[0].GetComponent<UILabel>().text = UserScore[0].ToString();
                o_result_score[1].GetComponent<UILabel>().text = UserScore[1].ToString();
                o_result_iExp[0].GetComponent<UILabel>().text = UserlExp[0].ToString();
                o_result_iExp[1].GetComponent<UILabel>().text = UserlExp[1].ToString();
            }
            else
            {
                o_result_score[0].GetComponent<UILabel>().text = UserScore[1].ToString();
                o_result_score[1].GetComponent<UILabel>().text = UserScore[0].ToString();
                o_result_iExp[0].GetComponent<UILabel>().text = UserlExp[1].ToString();
                o_result_iExp[1].GetComponent<UILabel>().text = UserlExp[0].ToString();
            }
            PlaySound(SoundType.CALLSCORE);
        }

        // Chair 2 is not byte.MaxValue, so TIMER_END is recorded and, unless 2 is the own chair,
        // clock slot 1 runs for 5 s. When it runs out, OnTimerEnd closes the panel.
        SetUserClock(2, 5, TimerType.TIMER_END);
    }

    void OnEndQuitIvk()
    {
        OnConfirmBackOKIvk();
    }

    /// <summary>
    /// Playing again from the result panel goes through the same score check as readying.
    /// </summary>
    void OnEndPlayIvk()
    {
        OnReadyIvk();
    }

    /// <summary>
    /// Only marks the game as running; the manual data is not read.
    /// </summary>
    void OnGameMANUAL(NPacket packet)
    {
        //游戏状态
        GameEngine.Instance.MyUser.GameStatus = (byte)enChessGameStatus.GAME_SCENE_START;
        packet.BeginRead();
    }

    /// <summary>
    /// Each quick-chat button sends its own label text and closes the panel. The four handlers that
    /// follow differ only in the button path.
    /// </summary>
    void OnChatMsgIvk0()//快速聊天1
    {
        string strMsg = GameObject.Find("scene_netgame/dlg_chat/btn_msg_0").GetComponentInChildren<UILabel>().text;
        o_chat_panel.SetActive(false);
        GameEngine.Instance.SendChatMessage(0xFF, strMsg, 0);
    }

    void OnChatMsgIvk1()
    {
        string strMsg = GameObject.Find("scene_netgame/dlg_chat/btn_msg_1").GetComponentInChildren<UILabel>().text;
        o_chat_panel.SetActive(false);
        GameEngine.Instance.SendChatMessage(0xFF, strMsg, 0);
    }

    void OnChatMsgIvk2()
    {
        string strMsg = GameObject.Find("scene_netgame/dlg_chat/btn_msg_2").GetComponentInChildren<UILabel>().text;
        o_chat_panel.SetActive(false);
        GameEngine.Instance.SendChatMessage(0xFF, strMsg, 0);
    }

    void OnChatMsgIvk3()
    {
        string strMsg = GameObject.Find("scene_netgame/dlg_chat/btn_msg_3").GetComponentInChildren<UILabel>().text;
        o_chat_panel.SetActive(false);
        GameEngine.Instance.SendChatMessage(0xFF, strMsg, 0);
    }

    void OnChatMsgIvk4()
    {
        string strMsg = GameObject.Find("scene_netgame/dlg_chat/btn_msg_4").GetComponentInChildren<UILabel>().text;
        o_chat_panel.SetActive(false);
        GameEngine.Instance.SendChatMessage(0xFF, strMsg, 0);
    }

    /// <summary>
    /// Sound effects share the xq_music_switch preference with the background music; any value
    /// other than "on" silences them.
    /// </summary>
    void PlaySound(SoundType sound)
    {
        Debug.Log("sound=============="+sound);
        string _bg_music_toggle = PlayerPrefs.GetString("xq_music_switch", "on");
        if (_bg_music_toggle == "on")
        {
            float _value = NGUITools.soundVolume;
            NGUITools.PlaySound(_GameSound[(int)sound], _value, 1.0f);
        }
    }

    /// <summary>
    /// Mirrors a row, so n becomes 9 - n for 0..9 (for example, 2 gives 7). Any other value gives
    /// 0.
    /// </summary>
    private byte SUB_S_TurnValue(byte num)
    {
        byte ynum = 0;
        switch (num)
        {
            case 0:
                ynum = 9;
                break;
            case 1:
                ynum = 8;
                break;
            case 2:
                ynum = 7;
                break;
            case 3:
                ynum = 6;
                break;
            case 4:
                ynum = 5;
                break;
            case 5:
                ynum = 4;
                break;
            case 6:
                ynum = 3;
                break;
            case 7:
                ynum = 2;
                break;
            case 8:
                ynum = 1;
                break;
            case 9:
                ynum = 0;
                break;
        }
        return ynum;
    }

    /// <summary>
    /// 转化成翻转值
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    private byte SUB_C_TurnValue(byte num)
    {
        // Converts between screen row and GameLogic row. For black it returns the row unchanged;
        // for red it mirrors the row like SUB_S_TurnValue (3 gives 6). The mirror is its own
        // inverse, so the same call works in both directions.
        if (_bChessColor == (byte)enChessColor.CHESS_COLOR_BLACK + 1)
        {
            return num;
        }
        else
        {
            byte ynum = 0;
            switch (num)
            {
                case 0:
                    ynum = 9;
                    break;
                case 1:
                    ynum = 8;
                    break;
                case 2:
                    ynum = 7;
                    break;
                case 3:
                    ynum = 6;
                    break;
                case 4:
                    ynum = 5;
                    break;
                case 5:
                    ynum = 4;
                    break;
                case 6:
                    ynum = 3;
                    break;
                case 7:
                    ynum = 2;
                    break;
                case 8:
                    ynum = 1;
                    break;
                case 9:
                    ynum = 0;
                    break;
            }
            return ynum;
        }
    }

    /// <summary>
    /// Piece types 1 to 7 each have a move sound; other values play nothing.
    /// </summary>
    private void PlaySoundType(byte ChessID)
    {
        switch (ChessID)
        {
            case 1:
                PlaySound(SoundType.CHESS_Jiang);
                break;
            case 2:
                PlaySound(SoundType.CHESS_Shi);
                break;
            case 3:
                PlaySound(SoundType.CHESS_Xiang);
                break;
            case 4:
                PlaySound(SoundType.CHESS_Ma);
                break;
            case 5:
                PlaySound(SoundType.CHESS_Che);
                break;
            case 6:
                PlaySound(SoundType.CHESS_Pao);
                break;
            case 7:
                PlaySound(SoundType.CHESS_Bing);
                break;
        }
    }

    /// <summary>
    /// Invoked 2.5 s after a capture or a check to hide both effects.
    /// </summary>
    private void ShowEffectView()
    {
        o_chi.SetActive(false);
        o_jiang.SetActive(false);
    }

    /// <summary>
    /// 音乐开关
    /// </summary>
    void OnBtnSoundIvk()
    {
        // A checked toggle means sound off. Unchecked stores "on" and plays the scene music;
        // checked stores "off" and pauses it.
        UIToggle toggle = GameObject.Find("scene_netgame/dlg_title_bar/check_sound").GetComponent<UIToggle>();
        if (!toggle.value)
        {
            PlayerPrefs.SetString("xq_music_switch", "on");
            GameObject.Find("scene_netgame").GetComponent<AudioSource>().Play();
        }
        else
        {
            PlayerPrefs.SetString("xq_music_switch", "off");
            GameObject.Find("scene_netgame").GetComponent<AudioSource>().Pause();
        }
    }

    /// <summary>
    /// Sets the toggle and the scene music from the stored preference, using the same inverted
    /// meaning as OnBtnSoundIvk.
    /// </summary>
    public void Show()
    {
        if (PlayerPrefs.GetString("xq_music_switch", "on") == "off")
        {
            GameObject.Find("scene_netgame/dlg_title_bar/check_sound").GetComponent<UIToggle>().value = true;
            GameObject.Find("scene_netgame").GetComponent<AudioSource>().Pause();
        }
        else
        {
            GameObject.Find("scene_netgame/dlg_title_bar/check_sound").GetComponent<UIToggle>().value = false;
            GameObject.Find("scene_netgame").GetComponent<AudioSource>().Play();
        }
    }
}
