/*
 * Runs a recharge screen: an amount button opens a confirm box, and confirming passes the amount,
 * user id, a game id and a coin count as a comma-separated string to the Android activity's pay
 * method. OnSuccess posts the returned order text to the logon server's web page, and WebSendData
 * credits GameScore from the reply using the amount still held in money. A second path registers
 * handlers, connects to the logon server and sends an award-buy request whose reply updates Exp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Shared;
using Logic;
using System;

public class UIAward : MonoBehaviour 
{
	/// <summary>
	/// Sent as an int in the award-buy packet; nothing in this class reassigns it, so each request
	/// carries CARD_1.
	/// </summary>
	static private AwardType _Type = AwardType.CARD_1;
	
	void Awake()
	{
	}
	
	void Start() 
	{
		
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)
		||  Input.GetKeyDown(KeyCode.Home) )
		{
			UIManager.Instance.GoUI(enSceneType.SCENE_AWARD, enSceneType.SCENE_SERVER);
		}
	}

	/// <summary>
	/// Must run before ConnectLogonServer so OnConnectSuccess is already registered when the
	/// connection event fires.
	/// </summary>
	void RegisterEvent()
	{
		GameEngine.Instance.AddSystemEventHandle(SystemEvents.CONNECT_SUCCESS , OnConnectSuccess);
		GameEngine.Instance.AddSystemEventHandle(SystemEvents.CONNECT_FAIL    , OnConnectFail);
		GameEngine.Instance.AddSystemEventHandle(SystemEvents.DISCONNECT      , OnDisConnect);

		GameEngine.Instance.AddPacketHandle(MainCmd.MDM_GP_EXTRA, OnExtraResp);
	}
	//RMB充值的 请求验证。
	void OnDrawOKIvk()
	{
		// Reads money, set by the button handler that opened the confirm box; for money 5 the
		// string sent is "5,<userid>,503,16000", and an amount outside 1, 2, 5, 10 and 20 keeps
		// the current GameScore as the coin field.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using(AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
				string user = GameEngine.Instance.MyUser.Userid.ToString();
				ushort gameId = 503;
				string id = gameId.ToString();
				string gold = GameEngine.Instance.MyUser.GameScore.ToString();//用户游戏币
				string paytext;
				if(money == 1)
				{
					gold = "3000";
				}else if(money == 2)
				{
					gold = "6200";
				}else if(money == 5)
				{
					gold = "16000";
				}else if(money == 10)
				{
					gold = "35000";
				}else if(money == 20)
				{
					gold = "75000";
				}
				paytext = money+","+user.ToString()+","+id.ToString()+","+gold.ToString();
                currentActivity.Call("pay", new object[] { "" + paytext });
            }
        }
	}
	void OnDrawCancelIvk()
	{
	}
	/// <summary>
	/// Each amount handler wires the same confirm and cancel callbacks and differs only in the
	/// value stored in money, which OnDrawOKIvk and WebSendData later read.
	/// </summary>
	public void OnAward1Ivk()
	{
		UIConfirmBox.Instance.ConfirmCallBack = OnDrawOKIvk;
		UIConfirmBox.Instance.CancelCallBack  = OnDrawCancelIvk;
		UIConfirmBox.Instance.Show(true, "您确认要充值吗?");
		money = 1;
	}
	void OnAward2Ivk()
	{
		UIConfirmBox.Instance.ConfirmCallBack = OnDrawOKIvk;
		UIConfirmBox.Instance.CancelCallBack  = OnDrawCancelIvk;
		UIConfirmBox.Instance.Show(true, "您确认要充值吗?");
		money = 2;
	}
	void OnAward5Ivk()
	{
		UIConfirmBox.Instance.ConfirmCallBack = OnDrawOKIvk;
		UIConfirmBox.Instance.CancelCallBack  = OnDrawCancelIvk;
		UIConfirmBox.Instance.Show(true, "您确认要充值吗?");
		money = 5;
	}
	void OnAward10Ivk()
	{
		UIConfirmBox.Instance.ConfirmCallBack = OnDrawOKIvk;
		UIConfirmBox.Instance.CancelCallBack  = OnDrawCancelIvk;
		UIConfirmBox.Instance.Show(true, "您确认要充值吗?");
		money = 10;
	}
	void OnAward20Ivk()
	{
		UIConfirmBox.Instance.ConfirmCallBack = OnDrawOKIvk;
		UIConfirmBox.Instance.CancelCallBack  = OnDrawCancelIvk;
		UIConfirmBox.Instance.Show(true, "您确认要充值吗?");
		money=20;
	}
	/// <summary>
	/// Reset to 0 after a credit, so a later reply credits nothing until an amount button is
	/// pressed again.
	/// </summary>
	private	int money;
	void OnSuccess(string money)
	{
		StartCoroutine(WebSendData(money));
	}
	void OnFail(string money)
	{
	}

	IEnumerator WebSendData(string orderId)
	{
		Debug.Log("===="+GameEngine.Instance.MyUser.Userid);
		string normalUrl = "http://"+GameConfig.Instance.LogonServer+"/web/Orders_Game.aspx";
		WWWForm form = new WWWForm();
		// Expects at least two comma-separated parts, posted as o_OrderId and o_PlatFormId; fewer
		// parts throw IndexOutOfRangeException inside the coroutine.
		string[] arrayitem=orderId.Split (',');     
		form.AddField("o_UserId", GameEngine.Instance.MyUser.Userid.ToString());
		form.AddField("o_OrderId", arrayitem[0].ToString());
		form.AddField("o_PlatFormId", arrayitem[1].ToString());
		form.AddField("o_GameCode", "Xq_tuhao");
		WWW www = new WWW(normalUrl.ToString(), form);
		yield return www;
		if (www.error != null)
		{
			UIMsgBox.Instance.Show(true,www.error+"---请记录错误信息,联系客服！");
		}
		else
		{
			// Replies "0" and "2" credit nothing; "11" credits twice the amount used for any other
			// reply, e.g. money 5 adds 32000 on "11" and 16000 otherwise.
			if(www.text=="0")
			{
			}else if(www.text=="2")
			{
			}	
			else if(www.text=="11")
			{
				if(money == 1)
				{
					GameEngine.Instance.MyUser.GameScore += 6000;
				}else if(money == 2)
				{
					GameEngine.Instance.MyUser.GameScore += 12400;
				}else if(money == 5)
				{
					GameEngine.Instance.MyUser.GameScore += 32000;
				}else if(money == 10)
				{
					GameEngine.Instance.MyUser.GameScore += 70000;
				}else if(money == 20)
				{
					GameEngine.Instance.MyUser.GameScore += 150000;
				}
				money=0;
			}
			else
			{
				if(money == 1)
				{
					GameEngine.Instance.MyUser.GameScore += 3000;
				}else if(money == 2)
				{
					GameEngine.Instance.MyUser.GameScore += 6200;
				}else if(money == 5)
				{
					GameEngine.Instance.MyUser.GameScore += 16000;
				}else if(money == 10)
				{
					GameEngine.Instance.MyUser.GameScore += 35000;
				}else if(money == 20)
				{
					GameEngine.Instance.MyUser.GameScore += 75000;
				}
				money=0;
			}
		}
		UILoading.Instance.Show(false);
	}
	void OnBackIvk()
	{
		UIManager.Instance.GoUI(enSceneType.SCENE_AWARD, enSceneType.SCENE_SERVER);
	}

	void OnConnectSuccess(SystemEvents sevt)
	{
		try 
		{
			NPacket packet      = NPacketPool.GetEnablePacket();
			packet.CreateHead(MainCmd.MDM_GP_EXTRA, ExtraCmd.SUB_GP_EXP_BUY_AWARD);
			packet.AddUInt(GameEngine.Instance.MyUser.Userid);
			packet.AddInt((int)_Type);
			GameEngine.Instance.Send(packet);
		} 
		catch (Exception ex)
		{
			UIMsgBox.Instance.Show(true, ex.Message);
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
		switch(subcmd)
		{
			case ExtraCmd.SUB_GP_EXP_BUY_AWARD:				//兑换成功
			{
				//保存并更新本地数据
				packet.BeginRead();
				int nRealExp = packet.GetInt();
				// A negative value from the server means the exchange failed and Exp is left
				// unchanged.
				if (nRealExp >= 0)
				{
					GameEngine.Instance.MyUser.Exp = (uint)nRealExp;
					UIMsgBox.Instance.Show(true, "兑换奖品成功,请等待管理员审核!");
				}
				else
				{
					UIMsgBox.Instance.Show(true, "您的宝石数量不足,兑换失败!");
				}

				GameEngine.Instance.Invoke("close");
			}break;
		}
	}

	void OnConfirmBuyBsIvk()
	{
		RegisterEvent();
		// A connect that throws hides the loading panel and reports failure here; a failure
		// reported later arrives through OnConnectFail instead.
		try {
			GameEngine.Instance.ConnectLogonServer(GameConfig.Instance.LogonServer,GameConfig.Instance.Port);
		} catch {
			UILoading.Instance.Show(false);
			UIMsgBox.Instance.Show(true, "连接服务器失败!");
		}
	}
	
	void OnCancelBuyBsIvk()
	{
	}
}
