/*
 * Drives the room-selection scene: it shows the user's stats, loads a notice over HTTP, keeps the
 * sound preference and enters a game room. Each room button checks GameScore against a minimum and
 * calls EnterServer with a room level. EnterServer subscribes the engine event handlers and asks
 * the engine to distribute a server. The outcome arrives later through those handlers: each
 * failure handler hides the loader and shows an error, and the enter-game handler switches to the
 * game scene. Back, Escape and OnChange all return to the login scene and invoke the engine's
 * close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Shared;
public class UIServer : MonoBehaviour
{
    private int money;
    void Awake()
    {
        // Found in Awake because WebLoadNoticeData, started in Start, writes to these objects when
        // its request completes.
        notice_msg = GameObject.Find("scene_notice");
        notice_lbl_Msg = GameObject.Find("scene_notice/lbl_msgbox_msg");
    }
    void Start()
    {
        
        StartCoroutine(WebLoadNoticeData());
        SetSelfView();
    }
    void Update()
    {
        // Escape performs the same exit as OnBackIvk: it hides the loader, returns to login and
        // invokes close on the engine.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            UILoading.Instance.Show(false); 
            UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_LOGIN);
            Logic.GameEngine.Instance.Invoke("close");
        }
    }
    #region Server
    /// <summary>
    /// Static, so they are shared by every UIServer instance; Awake reassigns them.
    /// </summary>
    static GameObject notice_msg = null;
    static GameObject notice_lbl_Msg= null;

    /// <summary>
    /// Runs at the start of each room entry. Connection failure, disconnect and the room logon,
    /// find, sit and enter-game events all route back to handlers on this component.
    /// </summary>
    void RegisterEvent()
    {
        Logic.GameEngine.Instance.AddSystemEventHandle(SystemEvents.CONNECT_FAIL, new SystemEventHandle(OnConnectFail));
        Logic.GameEngine.Instance.AddSystemEventHandle(SystemEvents.DISCONNECT, new SystemEventHandle(OnDisConnect));
        Logic.GameEngine.Instance.AddTimeEventHandle(TimeEvents.ROOM_LOGON_SUCCESS, new TimeEventHandle(OnRoomLogonSuccess));
        Logic.GameEngine.Instance.AddTimeEventHandle(TimeEvents.ROOM_LOGON_ERROR, new TimeEventHandle(OnRoomLogonError));
        Logic.GameEngine.Instance.AddTimeEventHandle(TimeEvents.ROOM_FIND_FAIL, new TimeEventHandle(OnRoomFindFail));
        Logic.GameEngine.Instance.AddTimeEventHandle(TimeEvents.ROOM_SIT_FAIL, new TimeEventHandle(OnRoomSitFail));
        Logic.GameEngine.Instance.AddTimeEventHandle(TimeEvents.ROOM_DO_ENTERGAME, new TimeEventHandle(OnRoomEnterGame));
    }

    void OnNewerIvk1()
    {
        // Each room gates on the current GameScore. A score of 499 gets the refusal message, while
        // 500 proceeds to room level 5031; the other rooms use 30000 and 80000 in the same way.
        if (Logic.GameEngine.Instance.MyUser.GameScore < 500)
        {
            UIMsgBox.Instance.Show(true, "您的游戏币不足500，不能进入本房间!");
        }
        else
        {
            EnterServer(5031);
        }
    }

    void OnBeginIvk2()
    {
        if (Logic.GameEngine.Instance.MyUser.GameScore < 30000)
        {
            UIMsgBox.Instance.Show(true, "您的游戏币不足30000，不能进入本房间!");
        }
        else
        {
            EnterServer(5032);
        }
    }

    void OnMiddleIvk1()
    {
        if (Logic.GameEngine.Instance.MyUser.GameScore < 80000)
        {
            UIMsgBox.Instance.Show(true, "您的游戏币不足80000，不能进入本房间!");
        }
        else
        {
            EnterServer(5033);
        }
    }

    void OnChange()
    {
        UILoading.Instance.Show(false);
        UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_LOGIN);
        Logic.GameEngine.Instance.Invoke("close");
    }
	void ReOnBackIvk()
	{
        // Calls the current Android activity's ndExit method through the Unity player bridge;
        // AndroidJavaClass works only on Android.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ndExit");
            }
        }
	}
	
    void OnBackIvk()
    {
        UILoading.Instance.Show(false); 
        UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_LOGIN);
		Logic.GameEngine.Instance.Invoke("close");
    }

    void EnterServer(ushort wLevel)
    {
        // The loader is shown first and is hidden here on failure or later by the failure event
        // handlers.
        UILoading.Instance.Show(true);
        RegisterEvent();
        try
        {
            // A false return shows the room-full message. An exception is reported as a connection
            // failure and also closes the engine's server connection.
            bool bRet = Logic.GameEngine.Instance.DistributeServer(wLevel);
            if (!bRet)
            {
                UILoading.Instance.Show(false);
                UIMsgBox.Instance.Show(true, "房间已爆满,请稍后再试!");
            }
        }
        catch
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, "连接服务器失败!");
			Logic.GameEngine.Instance.CloseFromServer();
        }
    }

    void OnRoomLogonError(TimeEvents evt, TimeTok evtContents)
    {
        UILoading.Instance.Show(false);
        // The message text is the first string argument carried by the event payload;
        // OnRoomSitFail reads it the same way.
        UIMsgBox.Instance.Show(true, evtContents._argstr[0]);
        Logic.GameEngine.Instance.CloseFromServer();
    }

    void OnRoomLogonSuccess(TimeEvents evt, TimeTok evtContents)
    {

    }

    void OnRoomFindFail(TimeEvents evt, TimeTok evtContents)
    {
        UILoading.Instance.Show(false);
        UIMsgBox.Instance.Show(true, "你的网速太不给力了,请重试!");
        Logic.GameEngine.Instance.CloseFromServer();
    }

    void OnRoomSitFail(TimeEvents evt, TimeTok evtContents)
    {
        UILoading.Instance.Show(false);
        UIMsgBox.Instance.Show(true, evtContents._argstr[0]);
        Logic.GameEngine.Instance.CloseFromServer();
    }

    void OnRoomEnterGame(TimeEvents evt, TimeTok evtContents)
    {
        // Switches to the game scene first, then sends the enter-game request through the user
        // object.
        UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_GAME);
        Logic.GameEngine.Instance.MyUser.SendEnterGameReq();
    }

    #endregion

    #region Btn
    /// <summary>
    /// This bag button handler opens the rank scene.
    /// </summary>
    void OnBagIvk()
    {
        UILoading.Instance.Show(false);
        UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_RANK);
    }

    void OnShopIvk()
    {
        UILoading.Instance.Show(false);
        UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_SHOP);
    }

    void OnHelpIvk()
    {
        UIHelp.login = 1;
        UILoading.Instance.Show(false);
        UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_HELP);
    }

    void OnAwardIvk()
    {
        UILoading.Instance.Show(false);
        UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_AWARD);
    }

    void OnPersonIvk()
    {
        UILoading.Instance.Show(false);
        UIManager.Instance.GoUI(enSceneType.SCENE_SERVER, enSceneType.SCENE_PERSON);
    }

    void OnIntroIvk()
    {
        GameObject.Find("scene_server/dlg_intro").SetActive(false);
        // Clearing ShowIntro on the engine keeps the intro dialog hidden on later calls to Show,
        // because Show sets the dialog's active state from this flag.
        Logic.GameEngine.Instance.ShowIntro = false;
    }
    #endregion

    void OnConnectFail(SystemEvents sevt)
    {
        UILoading.Instance.Show(false);
        UIMsgBox.Instance.Show(true, "连接服务器失败!");
    }

    void OnDisConnect(SystemEvents sevt)
    {
        UILoading.Instance.Show(false);
        UIMsgBox.Instance.Show(true, "您的网速不给力,请检查网络!");
        UIManager.Instance.GoUI(enSceneType.SCENE_GAME, enSceneType.SCENE_SERVER);
    }

    /// <summary>
    /// Reads MyUser without a null check, so it needs a logged-in user. The label under 'lick'
    /// shows Exp, and the title label shows the level description derived from GameScore.
    /// </summary>
    void SetSelfView()
    {
        GameObject.Find("scene_server/dlg_bottom_bar/name/lbl_nick").GetComponent<UILabel>().text =
            Logic.GameEngine.Instance.MyUser.Username;
        GameObject.Find("scene_server/dlg_bottom_bar/chenghao/lbl_nick").GetComponent<UILabel>().text =
           GameConfig.Instance.GetLevelDesc((int)Logic.GameEngine.Instance.MyUser.GameScore);
        GameObject.Find("scene_server/dlg_bottom_bar/lick/lbl_money").GetComponent<UILabel>().text =
            Logic.GameEngine.Instance.MyUser.Exp.ToString();
        GameObject.Find("scene_server/dlg_bottom_bar/money/lbl_money").GetComponent<UILabel>().text = 
            Logic.GameEngine.Instance.MyUser.GameScore.ToString(); 
        GameObject.Find("scene_server/dlg_face/sp_face").GetComponent<UISprite>().spriteName =
            Logic.GameEngine.Instance.GetAvatarName(Logic.GameEngine.Instance.MyUser.FaceID); 
	}

	public void Show()
	{
		SetSelfView();
		GameObject.Find("scene_server/dlg_intro").SetActive(Logic.GameEngine.Instance.ShowIntro);
		// The check_sound toggle is checked when music is switched off. A missing preference
		// counts as "on", so the toggle starts unchecked.
		if(PlayerPrefs.GetString("xq_music_switch", "on")=="off")
		{
			GameObject.Find("scene_server/check_sound").GetComponent<UIToggle>().value = true;
		}
		else
		{
			GameObject.Find("scene_server/check_sound").GetComponent<UIToggle>().value = false;
		}
		// Passes userId, kindId and nick joined by commas as one string to the activity's kuozhan
		// method; for example, user 42, kind 7 and nick abc give "42,7,abc".
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				string strUserId = Logic.GameEngine.Instance.MyUser.Userid.ToString();
				string strKindId = Logic.GameLogic.KIND_ID.ToString();
				string strNick = Logic.GameEngine.Instance.MyUser.Username;
				jo.Call("kuozhan", strUserId + "," + strKindId + "," + strNick);
			}
		}
	}

    IEnumerator WebLoadNoticeData()
    {
        string normalUrl = "http://" + GameConfig.Instance.LogonServer + "/web/G_Notice.aspx";
        WWWForm form = new WWWForm();
        form.AddField("gametype", "Xq_tuhao");
        WWW www = new WWW(normalUrl, form); //通过WWW来发送请求 
        yield return www;

        // On failure only the label text changes and notice_msg is not activated, so the notice
        // pops up only after a successful load.
        if (www.error != null)
        {
            notice_lbl_Msg.GetComponent<UILabel>().text = "读取公告信息失败";
        }
        else
        {
            notice_lbl_Msg.GetComponent<UILabel>().text = www.text;
            notice_msg.SetActive(true);
        }
    }

    //公告信息
    void OnOkIvk()
    {
        notice_msg.SetActive(false);
        // Clears the text so a later failed load does not leave stale notice content on the label.
        notice_lbl_Msg.GetComponent<UILabel>().text = string.Empty;
    }

    //声音设置
    void OnBtnSoundIvk()
    {
        UIToggle toggle = GameObject.Find("scene_server/check_sound").GetComponent<UIToggle>();
        // An unchecked toggle means sound on: it saves "on" and plays the Panel's AudioSource. A
        // checked toggle saves "off" and pauses it, which matches how Show maps the preference
        // back onto the toggle.
        if (toggle.value == false)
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
