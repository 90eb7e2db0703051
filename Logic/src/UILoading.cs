/*
 * Shows a loading panel with an animated wait sprite and hides it with a timeout message if it
 * stays up over ten seconds; the static fields are shared by all instances.
 */
using UnityEngine;

public class UILoading : MonoBehaviour
{
	static private GameObject o_loading_panel;
	static private GameObject o_loading_wait;
	
	static private bool _bShow;
	static private int  _nTick;
	static private int  _nQty;
	static private int  _nTotalTime;
	
	static private UILoading instance = null;
	
	static public UILoading Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("UILoading").AddComponent<UILoading>();
			}
			return instance;	
		}
	}
	
	void Start()
	{
		
	}
	
	void FixedUpdate()
	{
		if (_bShow)
		{
			if (System.Environment.TickCount - _nTick > 50)
			{
				// Frames run wait_flag_0 through wait_flag_5, stepping at most once per physics
				// tick after 50 ms have passed.
				if (_nQty > 5)
				{
					_nQty = 0;
				}
				o_loading_wait.GetComponent<UISprite>().spriteName = "wait_flag_"+_nQty;
				_nTick = System.Environment.TickCount;
				_nQty ++;
			}


			// _nTotalTime is set by Show(true), so the timeout counts from the most recent show.
			if (System.Environment.TickCount - _nTotalTime > 10000)
			{
				Show(false);
				UIMsgBox.Instance.Show(true, "您的网络超时,请重试!");
			}
		}
	}

	void Awake()
	{
		o_loading_panel = GameObject.Find("scene_loading");
		o_loading_wait  = GameObject.Find("scene_loading/sp_wait");
		
		if (instance == null)
		{
			instance = this;
		}
	}
	
	public void Show(bool bshow)
	{
		if (bshow)
		{
			o_loading_panel.SetActive(true);
			_nTick = System.Environment.TickCount;
			_nQty = 0;
			_nTotalTime = System.Environment.TickCount;
		}
		else
		{	
			o_loading_panel.SetActive(false);
			_nTick = 0;
			_nQty = 0;
			_nTotalTime = System.Environment.TickCount;
		}
		
		_bShow = bshow;
	}
}
