/*
 * Provides one shared OK message box: Awake finds the box and its label, Show sets the text and
 * shows or hides the box, and a callback set through MsgOkCallBack runs once when OK is pressed.
 */
using UnityEngine;

public delegate void MsgCancelCall();
public class UIMsgBox : MonoBehaviour
{
    /// <summary>
    /// Static, so one callback is shared across instances; it is cleared after each OK press.
    /// </summary>
    private static MsgOkCall _OkCall = null;
    private static GameObject o_MsgBox = null;
    private static GameObject o_Msg = null;

    private static UIMsgBox instance = null;

    void Start()
    {
    }

    void Update()
    {
    }
    void Awake()
    {
        o_MsgBox = GameObject.Find("scene_msgbox_ok");
        o_Msg = GameObject.Find("scene_msgbox_ok/lbl_msgbox_msg");

        if (instance == null)
        {
            instance = this;
        }
    }
    /// <summary>
    /// Showing activates the box before setting the text; hiding sets the text before deactivating.
    /// </summary>
    public void Show(bool bshow, string strMsg)
    {
        if (bshow)
        {
            o_MsgBox.SetActive(bshow);
            o_Msg.GetComponent<UILabel>().text = strMsg;
        }
        else
        {
            o_Msg.GetComponent<UILabel>().text = strMsg;
            o_MsgBox.SetActive(bshow);
        }
    }
    /// <summary>
    /// Write-only; a new value replaces any callback not yet run.
    /// </summary>
    public MsgOkCall MsgOkCallBack
    {
        set { _OkCall = value; }
    }
    public static UIMsgBox Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("UIMsgBox").AddComponent<UIMsgBox>();
            }
            return instance;
        }
    }
    //OK
    // The box closes and forgets its callback before the callback runs, so that the callback may
    // open the box again.
    void OnOkIvk()
    {
        MsgOkCall call = _OkCall;
        Show(false, "");
        _OkCall = null;
        // With no callback set, OK only closes the box.
        if (call != null)
        {
            call();
        }
    }
}
