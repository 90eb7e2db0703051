/*
 * Runs the login and registration screens. It plays or pauses the menu music from stored
 * preferences and calls into the current Android activity. It posts a user id to the logon
 * server's web page, then either logs in or opens registration. The static _State records which
 * flow is running and must be set before ConnectLogonServer, because OnConnectSuccess reads it to
 * choose between a logon packet, a registration packet and a nickname request. OnLogonError ends
 * an attempt by closing the connection; OnLogonFinish also moves to the server scene and resets
 * _State to NULL.
 */
using UnityEngine;
using System;
using System.Collections;

public class UILogin : MonoBehaviour
{
    /// <summary>
    /// Passport sent in the logon and registration packets and copied to MyUser.Passport once logon
    /// finishes; it comes from the web reply on login or from UId on registration.
    /// </summary>
    public static string _strPassport = "";
    /// <summary>
    /// Its hash from Shared.Helper.GetMD5Hash is sent as the password field of both the logon and
    /// the registration packet.
    /// </summary>
    public static string _strRealPass = "111111";
    /// <summary>
    /// Nickname: taken from the web reply on login, or from the scene_reg name input on
    /// registration.
    /// </summary>
    private static string _strUsername = "";
    private static string _strEmail = "";
    /// <summary>
    /// Chosen avatar index, 0 to 3, set by the four face handlers; it is written twice as a byte in
    /// the registration packet, and its parity picks the argument of SendGetNickReq.
    /// </summary>
    private static UInt16 _wAvatarid = 1;

    /// <summary>
    /// Looked up in Awake while still active, since GameObject.Find skips inactive objects, then
    /// hidden in Start and toggled by OnAboutIvk and OnOkIvk.
    /// </summary>
    private GameObject About;
    /// <summary>
    /// Static, so it outlives any single instance; OnConnectSuccess, OnLogonFinish and Start read
    /// it to decide what to send, whether to show the intro and whether to apply music settings.
    /// </summary>
    public static ProcessType _State = ProcessType.NULL;


    /// <summary>
    /// Whole web reply when it holds no comma; OnCreateIvk uses it as the new account's passport.
    /// </summary>
    private static string UId = "";

    void Awake()
    {
        About = GameObject.Find("scene_login/about");
    }

    void Start()
    {
        About.SetActive(false);

        // Music is applied only when no flow is running or a login is in progress; Show repeats
        // the on and off part but not the volume.
        if (_State == ProcessType.LOGIN || _State == ProcessType.NULL)
        {

            if (PlayerPrefs.GetString("xq_music_switch", "on") == "off")
            {
                GameObject.Find("Panel").GetComponent<AudioSource>().Pause();
                // The toggle is inverted: true means music off, matching OnBtnSoundIvk, which
                // plays when the value is false.
                GameObject.Find("scene_login/check_sound").GetComponent<UIToggle>().value = true;
            }
            else
            {
                GameObject.Find("Panel").GetComponent<AudioSource>().Play();
                GameObject.Find("scene_login/check_sound").GetComponent<UIToggle>().value = false;
            }


            // Saved volume, 0.5 when nothing has been stored.
            float f = PlayerPrefs.GetFloat("xq_music", 0.5f);
            GameObject.Find("Panel").GetComponent<AudioSource>().volume = f;
            
        }
    }


    /// <summary>
    /// Gate for OnLoginIvk: the Android call runs only while this is zero.
    /// </summary>
    static int i = 0;
    void Update()
    {
        // Escape exits at any time; Home exits only while the network game screen is inactive.
        if (Input.GetKeyDown(KeyCode.Escape) || (Input.GetKeyDown(KeyCode.Home) && !UIManager.Instance.o_netgame.activeSelf))
        {

            // Both handles are disposed by the using blocks once ndExit has been called on the
            // current activity.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("ndExit");
                }
            }
        }
    }


    /// <summary>
    /// Asks GameEngine to run its quit handler; the string argument is ignored.
    /// </summary>
    private void back(string s)
    {
        Logic.GameEngine.Instance.Invoke("quit");
    }
    private void contnue(string s12)
    {
    }



    private void OnExit()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ndExit");
            }
        }
    }

    void OnConfirmQuitIvk()
    {
        Logic.GameEngine.Instance.Invoke("quit");
    }
    void OnConfirmCancelIvk()
    {
        // Drops both callbacks so neither stays attached to the confirm box after cancelling.
        UIConfirmBox.Instance.ConfirmCallBack = null;
        UIConfirmBox.Instance.CancelCallBack = null;
    }

    /// <summary>
    /// Hooks connection events, logon result timers, and system and extra packets to this screen;
    /// the login, quick login and create flows call it right before each ConnectLogonServer.
    /// </summary>
    void RegisterEvent()
    {
        //System Event
        Logic.GameEngine.Instance.AddSystemEventHandle(Shared.SystemEvents.CONNECT_SUCCESS, new Shared.SystemEventHandle(OnConnectSuccess));
        Logic.GameEngine.Instance.AddSystemEventHandle(Shared.SystemEvents.CONNECT_FAIL, new Shared.SystemEventHandle(OnConnectFail));
        Logic.GameEngine.Instance.AddSystemEventHandle(Shared.SystemEvents.DISCONNECT, new Shared.SystemEventHandle(OnDisConnect));
        //time event
        Logic.GameEngine.Instance.AddTimeEventHandle(Shared.TimeEvents.LogonError, new Shared.TimeEventHandle(OnLogonError));
        Logic.GameEngine.Instance.AddTimeEventHandle(Shared.TimeEvents.LogonFinish, new Shared.TimeEventHandle(OnLogonFinish));
        //packet
        Logic.GameEngine.Instance.AddPacketHandle(Shared.TagDefine.SystemMessage, new Shared.PacketHandle(OnSystemResp));
        Logic.GameEngine.Instance.AddPacketHandle(Shared.TagDefine.ExtraDefine, new Shared.PacketHandle(OnExtraResp));
    }




    /// <summary>
    /// Starts platform login by calling StartActivity0 on the current Android activity, only while
    /// i is zero.
    /// </summary>
    void OnLoginIvk()
    {
        if (i==0)
        {

            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("StartActivity0");
                }
            }
        }
    }

    /// <summary>
    /// An empty id only shows a message box; any other id starts the web lookup in GetUser.
    /// </summary>
    private void Java_Get(string uid)
    {
        if (uid != "")
        {
            StartCoroutine(GetUser(uid));

        }
        else
        {
            UIMsgBox.Instance.Show(true, "请注册91账号！");
        }
    }


    /// <summary>
    /// Posts UserId and a fixed PlatFormId to LoginUId.aspx on the logon server and resumes once
    /// the request has ended.
    /// </summary>
    IEnumerator GetUser(string uid)
    {
        string normalUrl = "http://" + GameConfig.Instance.LogonServer + "/web/LoginUId.aspx";
        WWWForm form = new WWWForm();
        form.AddField("UserId", uid);
        form.AddField("PlatFormId", "09");

        WWW www = new WWW(normalUrl, form);
        yield return www;

        // A transport error is shown as is, and no login or registration starts.
        if (www.error != null)
        {
            UIMsgBox.Instance.Show(true, www.error);
        }
        else
        {
            string txtContent = www.text;

            // A reply with a comma means an existing account: for example "p1,Bob" splits into
            // passport p1 and name Bob, then logs in, and parts after the second are ignored. A
            // reply without a comma is kept whole as a new user id and opens registration.
            if (txtContent.IndexOf(',') >= 0)
            {
                string[] arrayitem = txtContent.Split(',');
                _strPassport = arrayitem[0];
                _strUsername = arrayitem[1];
                OnLoginIvk1();
            }
            else
            {
                UId = www.text;
                OnRegIvk();
            }
        }
    }
    /// <summary>
    /// Logs in with the passport from GetUser: it shows loading, sets _State before connecting so
    /// OnConnectSuccess sends the logon packet, registers handlers, then connects; a throwing
    /// connect hides loading and shows an error.
    /// </summary>
    void OnLoginIvk1()
    {
        UILoading.Instance.Show(true);
        _State = ProcessType.LOGIN;
        RegisterEvent();
        try
        {
            Logic.GameEngine.Instance.ConnectLogonServer(GameConfig.Instance.LogonServer, GameConfig.Instance.Port);
        }
        catch
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, "连接服务器失败!");
        }
    }


    /// <summary>
    /// Switches to registration, highlights face 0 and resets _wAvatarid to 0 to match; _State
    /// becomes GET_NICK so a following connect asks for a nickname.
    /// </summary>
    void OnRegIvk()
    {
        UILoading.Instance.Show(false);
        UIManager.Instance.GoUI(enSceneType.SCENE_LOGIN, enSceneType.SCENE_REG);
        GameObject.Find("scene_reg/dlg_face_0/sp_bg").GetComponent<UISprite>().spriteName = "regbg1";
        GameObject.Find("scene_reg/dlg_face_1/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_2/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_3/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        _wAvatarid = 0;
        _State = ProcessType.GET_NICK;
    }
    /// <summary>
    /// Same steps as OnLoginIvk1 but with LOGIN_QUICK, which OnConnectSuccess treats like LOGIN.
    /// </summary>
    void OnLoginQuickIvk()
    {
        UILoading.Instance.Show(true);
        _State = ProcessType.LOGIN_QUICK;
        RegisterEvent();
        try
        {
            Logic.GameEngine.Instance.ConnectLogonServer(GameConfig.Instance.LogonServer, GameConfig.Instance.Port);
        }
        catch
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, "连接服务器失败!");
        }
    }


    void OnExitIvk()
    {

        // The server connection is closed before the application quits.
        Logic.GameEngine.Instance.CloseFromServer();
        Application.Quit();
    }
    void OnHelpIvk()
    {
        UIHelp.login = 0;
        UILoading.Instance.Show(false);
        UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_HELP);
    }

    void OnBackIvk()
    {
        UIManager.Instance.GoUI(enSceneType.SCENE_REG, enSceneType.SCENE_LOGIN);
        UILoading.Instance.Show(false);


    }

    /// <summary>
    /// Creates the account: the passport is UId from GetUser and the name is the scene_reg input
    /// text. Either one empty hides loading and returns before any handler is registered or
    /// connection made.
    /// </summary>
    void OnCreateIvk()
    {
        UILoading.Instance.Show(true);
        _State = ProcessType.REG;
        _strPassport = UId;
        _strUsername = GameObject.Find("scene_reg/In_username").GetComponentInChildren<UIInput>().label.text;
        if (_strPassport.Length < 1)
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, "请输入有效的帐号!");
            return;
        }
        if (_strUsername.Length < 1)
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, "请输入有效的帐号!");
            return;
        }
        RegisterEvent();
        try
        {
            Logic.GameEngine.Instance.ConnectLogonServer(GameConfig.Instance.LogonServer, GameConfig.Instance.Port);
        }
        catch
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, "连接服务器失败!");
        }

    }
    /// <summary>
    /// Connects only to fetch a suggested nickname. It registers connection events and the extra
    /// packet handler, but not the logon timers or system packets; OnExtraResp fills the name field
    /// and closes the connection.
    /// </summary>
    void OnSelNickIvk()
    {
        _State = ProcessType.GET_NICK;

        //NICK
        //System Event
        Logic.GameEngine.Instance.AddSystemEventHandle(Shared.SystemEvents.CONNECT_SUCCESS, new Shared.SystemEventHandle(OnConnectSuccess));
        Logic.GameEngine.Instance.AddSystemEventHandle(Shared.SystemEvents.CONNECT_FAIL, new Shared.SystemEventHandle(OnConnectFail));
        Logic.GameEngine.Instance.AddSystemEventHandle(Shared.SystemEvents.DISCONNECT, new Shared.SystemEventHandle(OnDisConnect));
        //packet
        Logic.GameEngine.Instance.AddPacketHandle(Shared.TagDefine.ExtraDefine, new Shared.PacketHandle(OnExtraResp));
        try
        {
            Logic.GameEngine.Instance.ConnectLogonServer(GameConfig.Instance.LogonServer, GameConfig.Instance.Port);
        }
        catch
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, "连接服务器失败!");
        }
    }
    void OnLoginQQIvk()
    {

    }
    void OnLoginSinaIvk()
    {

    }
    void OnNoticeIvk()
    {

    }
    /// <summary>
    /// Runs once the logon server accepts the connection and sends the request matching _State; any
    /// other state sends nothing. Failures inside a branch, or thrown outside one, hide loading and
    /// show an error.
    /// </summary>
    void OnConnectSuccess(Shared.SystemEvents sevt)
    {
        Debug.Log("_State===========" + _State);
        try
        {
            if (_State == ProcessType.LOGIN || _State == ProcessType.LOGIN_QUICK)
            {
                try
                {
                    string strPass = Shared.Helper.GetMD5Hash(_strRealPass);
                    // Field order makes up the logon packet: KIND_ID, then the passport with
                    // length 32, then the password hash with length 33.
                    Shared.NPacket loginPacket = Shared.NPacketPool.GetEnablePacket();
                    loginPacket.CreateHead(Shared.TagDefine.AccountSystemCommand, Shared.SubCommand.SUB_GP_LOGON_ACCOUNTS);
                    loginPacket.AddUInt(Logic.GameLogic.KIND_ID);
                    loginPacket.AddString(_strPassport, 32);
                    loginPacket.AddString(strPass, 33);
                    Logic.GameEngine.Instance.Send(loginPacket);
                }
                catch
                {
                    UILoading.Instance.Show(false);
                    UIMsgBox.Instance.Show(true, "连接服务器失败!");
                }
            }
            else if (_State == ProcessType.REG)
            {
                try
                {
                    string strPass = Shared.Helper.GetMD5Hash(_strRealPass);
                    // Registration packet: version, email, passport, username and hash, then the
                    // avatar id twice; the byte cast keeps the low 8 bits, so ids 0 to 3 pass
                    // unchanged.
                    Shared.NPacket regPacket = Shared.NPacketPool.GetEnablePacket();
                    regPacket.CreateHead(Shared.TagDefine.AccountSystemCommand, Shared.SubCommand.SUB_GP_REGISTER_ACCOUNTS);
                    regPacket.AddUInt(Shared.Config.Instance.Version);
                    regPacket.AddString(_strEmail, 32);
                    regPacket.AddString(_strPassport, 32);
                    regPacket.AddString(_strUsername, 32);
                    regPacket.AddString(strPass, 33);
                    regPacket.Addbyte((byte)_wAvatarid);
                    regPacket.Addbyte((byte)_wAvatarid);
                    Logic.GameEngine.Instance.Send(regPacket);
                }
                catch
                {
                    UILoading.Instance.Show(false);
                    UIMsgBox.Instance.Show(true, "连接服务器失败!");
                }
            }
            else if (_State == ProcessType.GET_NICK)
            {
                try
                {
                    // Even ids, 0 and 2 from the two woman-face handlers, send true; for example
                    // id 3 gives 3 % 2 = 1 and sends false.
                    if (_wAvatarid % 2 == 0)
                    {
                        Logic.GameEngine.Instance.MyUser.SendGetNickReq(true);
                    }
                    else
                    {
                        Logic.GameEngine.Instance.MyUser.SendGetNickReq(false);
                    }
                }
                catch
                {
                    UILoading.Instance.Show(false);
                    UIMsgBox.Instance.Show(true, "连接服务器失败!");
                }
            }
        }
        catch (System.Exception ex)
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, ex.Message);
        }
    }
    void OnConnectFail(Shared.SystemEvents sevt)
    {
        UILoading.Instance.Show(false);
        UIMsgBox.Instance.Show(true, "连接服务器失败!");
    }
    /// <summary>
    /// A dropped connection only hides loading, with no message.
    /// </summary>
    void OnDisConnect(Shared.SystemEvents sevt)
    {
        UILoading.Instance.Show(false);
    }

    /// <summary>
    /// Shows the timer event's first string argument and closes the connection; _State is left
    /// unchanged.
    /// </summary>
    void OnLogonError(Shared.TimeEvents evt, Shared.TimeTok evtContents)
    {
        UILoading.Instance.Show(false);
        UIMsgBox.Instance.Show(true, evtContents._argstr[0]);
        Logic.GameEngine.Instance.CloseFromServer();
    }
    /// <summary>
    /// The intro is shown only after a registration. The passport is handed to MyUser before the
    /// connection closes and the server screen opens, and _State returns to NULL.
    /// </summary>
    void OnLogonFinish(Shared.TimeEvents evt, Shared.TimeTok evtContents)
    {
        if (_State == ProcessType.REG)
        {
            Logic.GameEngine.Instance.ShowIntro = true;
        }
        else
        {
            Logic.GameEngine.Instance.ShowIntro = false;
        }
        Logic.GameEngine.Instance.MyUser.Passport = _strPassport;

        Logic.GameEngine.Instance.CloseFromServer();
        UIManager.Instance.GoUI(enSceneType.SCENE_LOGIN, enSceneType.SCENE_SERVER);
        UILoading.Instance.Show(false);
        _State = ProcessType.NULL;
    }
    /// <summary>
    /// Reads a nickname of length 32 into the registration name field, then closes the connection;
    /// other subcommands are ignored.
    /// </summary>
    void OnExtraResp(UInt16 protocol, UInt16 subcmd, Shared.NPacket packet)
    {
        if (subcmd == Shared.SubCommand.SUB_GP_GET_NICK)
        {
            packet.BeginRead();
            GameObject.Find("scene_reg/In_username").GetComponentInChildren<UIInput>().label.text = packet.GetString(32);
            Logic.GameEngine.Instance.Invoke("close");
        }
    }
    /// <summary>
    /// The version reply holds two bools: update available, then update forced. No update or an
    /// optional update does nothing. A forced update hides loading, shows a box whose OK runs
    /// OnVersionOkIvk, and closes the connection. SendMsgBox is accepted and ignored.
    /// </summary>
    void OnSystemResp(UInt16 protocol, UInt16 subcmd, Shared.NPacket packet)
    {
        switch (subcmd)
        {
            case Shared.TagDefine.SystemCommand_SoftVersionRep:
                {
                    #region
                    packet.BeginRead();
                    bool bupdate = packet.GetBool();
                    bool bforceupdate = packet.GetBool();
                    if (!bupdate)
                    {
                        return;
                    }
                    if (!bforceupdate)
                    {
                    }
                    else
                    {
                        UILoading.Instance.Show(false);
                        // Set before Show so that pressing OK runs it; UIMsgBox clears it after
                        // one use.
                        UIMsgBox.Instance.MsgOkCallBack = OnVersionOkIvk;
                        UIMsgBox.Instance.Show(true, "游戏已经有新版本,必须更新才能继续游戏!");
                        Logic.GameEngine.Instance.Invoke("close");
                    }
                    #endregion
                }
                break;
            case Shared.TagDefine.SystemCommand_SendMsgBox:
                {
                }
                break;
        }
    }
    void OnVersionOkIvk()
    {
        Application.OpenURL(@"http://www.baidu.com");
    }
    void OnVersionCancelIvk()
    {

    }
    /// <summary>
    /// UIManager calls this when returning to login: it hides About and reapplies the on and off
    /// music preference without touching the volume.
    /// </summary>
    public void Show()
    {
        About.SetActive(false);
        if (PlayerPrefs.GetString("xq_music_switch", "on") == "off")
        {


            GameObject.Find("Panel").GetComponent<AudioSource>().Pause();
            GameObject.Find("scene_login/check_sound").GetComponent<UIToggle>().value = true;

        }
        else
        {
            GameObject.Find("Panel").GetComponent<AudioSource>().Play();
            GameObject.Find("scene_login/check_sound").GetComponent<UIToggle>().value = false;
        }
    }
    /// <summary>
    /// Each face handler marks its own sp_bg with regbg1, sets the other three to regbg2 and stores
    /// its index; here face 1 gives id 1.
    /// </summary>
    void OnFaceManIvk()
    {

        GameObject.Find("scene_reg/dlg_face_1/sp_bg").GetComponent<UISprite>().spriteName = "regbg1";
        GameObject.Find("scene_reg/dlg_face_0/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_2/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_3/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        _wAvatarid = 1;
    }
    /// <summary>
    /// Face 3 highlighted, id 3.
    /// </summary>
    void OnFaceManIvk1()
    {
        GameObject.Find("scene_reg/dlg_face_3/sp_bg").GetComponent<UISprite>().spriteName = "regbg1";
        GameObject.Find("scene_reg/dlg_face_0/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_1/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_2/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        _wAvatarid = 3;
    }
    /// <summary>
    /// Face 0 highlighted, id 0, the same choice OnRegIvk sets by default.
    /// </summary>
    void OnFaceWomanIvk()
    {

        GameObject.Find("scene_reg/dlg_face_0/sp_bg").GetComponent<UISprite>().spriteName = "regbg1";
        GameObject.Find("scene_reg/dlg_face_1/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_2/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_3/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        _wAvatarid = 0;
    }
    /// <summary>
    /// Face 2 highlighted, id 2.
    /// </summary>
    void OnFaceWomanIvk1()
    {
        GameObject.Find("scene_reg/dlg_face_2/sp_bg").GetComponent<UISprite>().spriteName = "regbg1";
        GameObject.Find("scene_reg/dlg_face_1/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_0/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        GameObject.Find("scene_reg/dlg_face_3/sp_bg").GetComponent<UISprite>().spriteName = "regbg2";
        _wAvatarid = 2;
    }
    void OnAboutIvk()
    {
        About.SetActive(true);
    }
    void OnOkIvk()
    {
        About.SetActive(false);
    }
    /// <summary>
    /// A false toggle stores on and plays, a true one stores off and pauses; Start, Show and GoUI
    /// read the stored value later.
    /// </summary>
    void OnBtnSoundIvk()
    {
        UIToggle toggle = GameObject.Find("scene_login/check_sound").GetComponent<UIToggle>();


        if (!toggle.value)
        {
            PlayerPrefs.SetString("xq_music_switch", "on");
            GameObject.Find("Panel").GetComponent<AudioSource>().Play();

        }
        else
        {
            PlayerPrefs.SetString("xq_music_switch", "off");
            GameObject.Find("Panel").GetComponent<AudioSource>().Pause();
        }
    }
}
