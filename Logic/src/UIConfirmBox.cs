/*
 * Shows a scene message box that asks the player to confirm or cancel, then runs one of two stored
 * callbacks. Awake finds the box and its label by object name and keeps the first component as the
 * instance; Instance builds a host object when none exists, and AddComponent runs its Awake. A
 * caller sets ConfirmCallBack and CancelCallBack, then calls Show(true, text). The answer handlers
 * hide the box and clear both callbacks before calling.
 */
using UnityEngine;

public class UIConfirmBox : MonoBehaviour
{
    /// <summary>
    /// Static, so callbacks set through any instance are the ones either handler runs.
    /// </summary>
    private static ConfirmCall _ConfirmCall = null;
    private static CancelCall _CancelCall = null;
    private static GameObject o_ConfirmBox = null;
    private static GameObject o_Msg = null;

    private static UIConfirmBox instance = null;

    void Awake()
    {
        o_ConfirmBox = GameObject.Find("scene_msgbox_confirm");
        o_Msg = GameObject.Find("scene_msgbox_confirm/lbl_msgbox_msg");

        if (instance == null)
        {
            instance = this;
        }
    }
    public void Show(bool bshow, string strMsg)
    {
        o_Msg.GetComponent<UILabel>().text = strMsg;
        o_ConfirmBox.SetActive(bshow);
    }
    public ConfirmCall ConfirmCallBack
    {
        get { return _ConfirmCall; }
        set { _ConfirmCall = value; }
    }
    public CancelCall CancelCallBack
    {
        get { return _CancelCall; }
        set { _CancelCall = value; }
    }
    public static UIConfirmBox Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("UIConfirmBox").AddComponent<UIConfirmBox>();
            }
            return instance;
        }
    }
    /// <summary>
    /// The box closes and forgets both callbacks before the chosen one runs, so that one may
    /// open the box again.
    /// </summary>
    void OnOkIvk()
    {
        ConfirmCall call = _ConfirmCall;
        Show(false, "");
        _ConfirmCall = null;
        _CancelCall = null;
        if (call != null)
        {
            call();
        }
    }
    //Cancel
    void OnCancelIvk()
    {
        // Same order as OnOkIvk, with the cancel callback copied out first.
        CancelCall call = _CancelCall;
        Show(false, "");
        _ConfirmCall = null;
        _CancelCall = null;
        if (call != null)
        {
            call();
        }
    }
}
