/*
 * Runs the shop scene, which offers a money purchase through the Android activity and exchanges
 * paid from the user's Exp. The BS exchange asks for confirmation, subscribes engine handlers and
 * connects to the logon server. On connect it sends a buy-score request, and OnExtraResp applies
 * the returned score, deducts 300 Exp and closes the connection. Item exchanges look up their Exp
 * cost by the clicked object's name, ask for confirmation, require an 11-digit phone number for
 * every item except 0, and post the order over HTTP in WebShopData. The Type field carries the
 * selected item across these callbacks.
 */
using UnityEngine;
using System.Collections;
using Shared;
using Logic;

public class UIShop : MonoBehaviour
{
    
    string Type;
    GameObject msgbox;
    GameObject shop1;
    GameObject shop2; 
    GameObject Label;

    /// <summary>
    /// Exp cost per item, indexed by the clicked button's name parsed as an int; button "2" needs
    /// 10000 Exp. The table has 13 entries, so names must be "0" through "12".
    /// </summary>
    int[] Exp =
        {
        10,
        5000,
        10000,
		15000,
		15000,
		40000,
		60000,
		70000,
		136000,
		140000,
		350000,
		700000,
		900000
	};
    /// <summary>
    /// Static so the chosen path is still set when OnConnectSuccess runs; that handler sends the
    /// buy-score packet only for BS.
    /// </summary>
    static BuyType _State = BuyType.MONEY; 
    void Awake ()
    {
        msgbox = GameObject.Find ("scene_shop/msgbox"); 
        shop1 = GameObject.Find ("scene_shop/btn_shop1");
        shop2 = GameObject.Find ("scene_shop/btn_shop2");
		Label = GameObject.Find ("scene_shop/Label");
        // The phone-number dialog starts hidden, and Show hides it again each time the shop opens.
        msgbox.SetActive(false);
    }

    void Start ()
    {
       
    }

    void Update ()
    {
		if (Input.GetKeyDown(KeyCode.Escape)||Input.GetKeyDown(KeyCode.JoystickButton7))
		{
			UIManager.Instance.GoUI(enSceneType.SCENE_SHOP, enSceneType.SCENE_SERVER);
		}        
    }
    /// <summary>
    /// Subscribes the connect, failure and disconnect events and the MDM_GP_EXTRA packet handler.
    /// OnConfirmBuyBsIvk calls it before connecting so the handlers already exist when the
    /// connection result arrives.
    /// </summary>
    void RegisterEvent()
    {
        Logic.GameEngine.Instance.AddSystemEventHandle(SystemEvents.CONNECT_SUCCESS, new SystemEventHandle(OnConnectSuccess));
        Logic.GameEngine.Instance.AddSystemEventHandle(SystemEvents.CONNECT_FAIL, new SystemEventHandle(OnConnectFail));
        Logic.GameEngine.Instance.AddSystemEventHandle(SystemEvents.DISCONNECT, new SystemEventHandle(OnDisConnect));
        Logic.GameEngine.Instance.AddPacketHandle(MainCmd.MDM_GP_EXTRA, OnExtraResp);
    }

    void OnBuyMoneyIvk()
    {
        _State = BuyType.MONEY; 
        // Positional arguments for the activity's InitializeApp call, with the user id in the
        // seventh slot.
        string[] param =
			{
				"YOUR_CHANNEL_CODE", "YOUR_MERCHANT_ID", "YOUR_CP_ID", string.Empty, string.Empty, string.Empty, 
				Logic.GameEngine.Instance.MyUser.Userid.ToString(), "ChinaMobile"
			};
        Debug.Log("FreeRecharge --> ==================");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("InitializeApp", "03", param);
            }
        }
    }

    void OnBuyBSIvk()
    {
        _State = BuyType.BS;
        UIConfirmBox.Instance.ConfirmCallBack = new ConfirmCall(OnConfirmBuyBsIvk);
        UIConfirmBox.Instance.CancelCallBack = new CancelCall(OnCancelBuyBsIvk);
        UIConfirmBox.Instance.Show(true, "确定要兑换吗?");
    }

	void OnBackIvk()
	{
		UIManager.Instance.GoUI(enSceneType.SCENE_SHOP, enSceneType.SCENE_SERVER);
	}

    void OnConnectSuccess(SystemEvents sevt)
    {
        // Any exception while building or sending the packet is shown in a message box instead of
        // propagating.
        try
        {
            if (_State == BuyType.BS)
            {
                NPacket packet = NPacketPool.GetEnablePacket();
                // The request body is the user id followed by the fixed value 300; OnExtraResp
                // reads the reply.
                packet.CreateHead(MainCmd.MDM_GP_EXTRA, ExtraCmd.SUB_GP_EXP_BUY_SCORE);
                packet.AddUInt(Logic.GameEngine.Instance.MyUser.Userid);
                packet.AddInt(300);
                Logic.GameEngine.Instance.Send(packet, 0);
            }
           
        }
        catch (System.Exception e)
        {
            UIMsgBox.Instance.Show(true, e.Message);
        }
    }
    void OnConnectFail(SystemEvents sevt)
    {
        UIMsgBox.Instance.Show(true, "连接服务器失败!");
    }

    void OnDisConnect(SystemEvents sevt)
    {
    }


    void OnExtraResp(ushort protocol, ushort subcmd, NPacket packet)
    {
        switch (subcmd)
        {
            case ExtraCmd.SUB_GP_EXP_BUY_SCORE:
                packet.BeginRead();
                // The reply carries the new score. A positive value replaces GameScore and deducts
                // 300 Exp, floored at 0: Exp 120 becomes 0 and Exp 1000 becomes 700. Zero or a
                // negative value reports failure.
                int nScore = packet.GetInt();
                    if (nScore > 0)
                    {
                        Logic.GameEngine.Instance.MyUser.GameScore = (uint)nScore;
                        if (Logic.GameEngine.Instance.MyUser.Exp < 300)
                        {
                            Logic.GameEngine.Instance.MyUser.Exp = 0;
                        }
                        else
                        {
                            Logic.GameEngine.Instance.MyUser.Exp = Logic.GameEngine.Instance.MyUser.Exp - 300;
                        }
                        UIMsgBox.Instance.Show(true, "金币兑换成功!");
                    }
                    else
                    {
                        UIMsgBox.Instance.Show(true, "您的宝石数量不足,兑换失败!");
                    }
                    // The logon connection is closed after either outcome.
                    Logic.GameEngine.Instance.Invoke("close");
                break;
        }
    }

    void OnConfirmBuyBsIvk()
    {
        RegisterEvent();
        try
        {
            // The exchange continues in OnConnectSuccess once the connect event fires. An
            // exception here only hides the loader and reports the failure.
            Logic.GameEngine.Instance.ConnectLogonServer(GameConfig.Instance.LogonServer, GameConfig.Instance.Port);
        }
        catch
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, "连接服务器失败!");
        }
    }

    void OnCancelBuyBsIvk()
    {

    }

    #region 无名订单兑换物品 

    public void Show()
    {
        msgbox.SetActive(false);
        shop2.SetActive(false);
        shop1.SetActive(true);
        Label.GetComponent<UILabel>().text = "1/2";
    }

    void OnShopIvk(GameObject gobj)
    {
        Type = gobj.name;
        // Type keeps the button name for OnDrawOKIvk and WebShopData. With name "5", an Exp of
        // 39999 fails against the 40000 cost and exactly 40000 passes.
        if (Logic.GameEngine.Instance.MyUser.Exp >= Exp[int.Parse(Type)])
        {
            UIConfirmBox.Instance.ConfirmCallBack = new ConfirmCall(OnDrawOKIvk);
            UIConfirmBox.Instance.CancelCallBack = new CancelCall(OnDrawCancelIvk);
            UIConfirmBox.Instance.Show(true, "您确认要换取吗?");
        }
        else
        {
            UIMsgBox.Instance.Show(true, "您的土豪金数量不足，快去游戏赚取吧！");
        }
    }

    void OnDrawOKIvk()
    {
        // Item 0 needs no phone number and posts at once; any other item opens the phone dialog
        // and posts from OnOkIvk.
        if (Type == "0")
        {
            StartCoroutine(WebShopData());
        }
        else
        {
            msgbox.SetActive(true);
        }
    }

    void OnDrawCancelIvk()
    {

    }


    void OnPieceREQCancelIvk()
    {
        NPacket packet = NPacketPool.GetEnablePacket();
        packet.CreateHead((ushort)ProtocolCmd.MDM_GF_GAME, SubCmd.SUB_C_PEACE_ANSWER);
        packet.Addbyte(0);
        Logic.GameEngine.Instance.Send(packet, 100);

    }

    void OnOkIvk()
    {
        if (Type == string.Empty)
        {
            UIMsgBox.Instance.Show(true, "请选择兑换物品");
        }
        else
        {
            string phones = GameObject.Find("scene_shop/msgbox/Input").GetComponentInChildren<UIInput>().label.text;
            if (phones.Length == 0)
            {
                UIMsgBox.Instance.Show(true, "请输入正确的手机号！");
                msgbox.SetActive(false);
                return;
            }
            
            // A non-digit or a length other than 11 rejects the input. Because the length test
            // sits inside the loop, ten digits fail on the first character.
            foreach (char c in phones)
            {
                if (c < '0' || c > '9'||phones.Length != 11)
                {
                    UIMsgBox.Instance.Show(true, "请输入正确的手机号！");
                    msgbox.SetActive(false);
                    return;
                }
            }
            StartCoroutine(WebShopData());
        }
        msgbox.SetActive(false); 
        return;
    }

    void OnCancelIvk()
    {
        Type = string.Empty; 
        msgbox.SetActive(false);
    }
    #endregion
    IEnumerator WebShopData()
    {
        UILoading.Instance.Show(true);
        string normalUrl = "http://" + GameConfig.Instance.LogonServer + "/web/G_Shop.aspx";
        WWWForm form = new WWWForm();

        form.AddField("UserId", Logic.GameEngine.Instance.MyUser.Userid.ToString());
        form.AddField("GameCode","LANDADEX_xiangqi");
        form.AddField("Type", Type);
        // Tel is "0" for item 0 and otherwise the text read again from the dialog's input.
        if (Type == "0")
        {
            form.AddField("Tel", "0");
        }
        else
        {
            form.AddField("Tel", GameObject.Find("scene_shop/msgbox/Input").GetComponentInChildren<UIInput>().label.text);
        }
        form.AddField("Time", System.DateTime.Now.ToString());
        WWW www = new WWW(normalUrl, form); //通过WWW来发送请求 

        yield return www;

        if (www.error != null)
        {
            UIMsgBox.Instance.Show(true, "发送失败");
        }
        else
        {
            // Exp is deducted only after a non-error HTTP reply, using the same cost table, and
            // item 0 also adds 3000 to GameScore. Type is then cleared, so a repeated OK click
            // gets the "choose an item" message.
            Logic.GameEngine.Instance.MyUser.Exp -= (uint)Exp[int.Parse(Type)];
            if (int.Parse(Type) == 0)
            {
                Logic.GameEngine.Instance.MyUser.GameScore += 3000;
            }
            UIMsgBox.Instance.Show(true, www.text);
            Type = string.Empty;
        }

        UILoading.Instance.Show(false);
    }

    void OnLeftIvk()
    {
        // Flips between the two shop pages and updates the page label to match, deciding from
        // shop1's active state alone.
        if(shop1.active)
        {
            shop2.SetActive(true);
            shop1.SetActive(false);
			Label.GetComponent<UILabel>().text = "2/2";
        }
        else
        {
            shop1.SetActive(true);
            shop2.SetActive(false);
			Label.GetComponent<UILabel>().text = "1/2";
        }
    }
}
