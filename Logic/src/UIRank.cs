/*
 * Fetches a ranking list over HTTP and shows up to 15 nickname and score rows in the rank dialog.
 * Awake caches the row labels by path. Show and the rank button both hide the dialog, show the
 * loading indicator and start WebLoadRankData. That coroutine stores the response in static
 * _RankData and hands off to ShowRankData, which splits it into rows and fields. Escape, joystick
 * button 7 and the back button return to the server scene.
 */
using UnityEngine;
using System.Collections;

public class UIRank : MonoBehaviour
{

    GameObject o_dlg_rank;
    /// <summary>
    /// Size 15 matches the row objects rank_item_00 through rank_item_14 found in Awake, and
    /// ShowRankData writes only indices below 15.
    /// </summary>
    GameObject[] o_user_nick = new GameObject[15];
    GameObject[] o_user_score = new GameObject[15];

    void Awake()
    {
        for (int idx = 0; idx < 15; idx++)
        {
            // PadLeft(2, '0') gives two-digit suffixes: idx 3 becomes rank_item_03, and idx 12
            // stays rank_item_12.
            o_user_nick[idx] = GameObject.Find("scene_rank/dlg_rank/rank_item_" + idx.ToString().PadLeft(2, '0') + "/lbl_user_nick");
            o_user_score[idx] = GameObject.Find("scene_rank/dlg_rank/rank_item_" + idx.ToString().PadLeft(2, '0') + "/lbl_user_score");
        }
        o_dlg_rank = GameObject.Find("scene_rank/dlg_rank");
    }
    void Start()
    {

    }
    void Update()
    {
		if (Input.GetKeyDown(KeyCode.Escape)||Input.GetKeyDown(KeyCode.JoystickButton7))
		{
			UIManager.Instance.GoUI(enSceneType.SCENE_RANK, enSceneType.SCENE_SERVER);
		}
    }
	
	void OnBackIvk()
	{
		UIManager.Instance.GoUI(enSceneType.SCENE_RANK, enSceneType.SCENE_SERVER);
	}
    /// <summary>
    /// Static, so the last response text is shared by all UIRank instances and kept after the
    /// component goes away.
    /// </summary>
    static string _RankData = string.Empty;

    public void Show()
    {
        // The dialog stays hidden behind the loader until ShowRankData reactivates it, which
        // happens only after a successful load.
        o_dlg_rank.SetActive(false);
        UILoading.Instance.Show(true);
        StartCoroutine(WebLoadRankData());
    }

    IEnumerator WebLoadRankData()
    {
        string normalUrl = "http://" + GameConfig.Instance.LogonServer + "/web/Rankings.aspx";
        WWWForm form = new WWWForm();
        form.AddField("option", "LANDADEX_xiangqi");
        WWW www = new WWW(normalUrl, form); //通过WWW来发送请求 
        yield return www;

        if (www.error != null)
        {
            UILoading.Instance.Show(false);
            UIMsgBox.Instance.Show(true, "读取排行信息失败");
        }
        else
        {
            UILoading.Instance.Show(false);
            // Trailing commas are trimmed so that a response such as 'a`1,b`2,' does not split
            // into an empty third row.
            _RankData = www.text.TrimEnd(",".ToCharArray());
            ShowRankData();
        }
    }

    void ShowRankData()
    {
        o_dlg_rank.SetActive(true);
        string[] strRankList = _RankData.Split(",".ToCharArray());
        Debug.Log("strRankList.Length==" + strRankList.Length);
        for (int idx = 0; idx < strRankList.Length; idx++)
        {
            string strRankData = strRankList[idx];
            // Rows beyond the 15 label slots are skipped instead of indexing past the cached
            // arrays.
            if (idx < 15)
                CreateRankItem(idx, strRankData);
        }
    }

    void CreateRankItem(int idx, string strRankData)
    {
        // Each row has the form nick`score; a row without a backtick gets an empty score label.
        string[] strRankField = strRankData.Split("`".ToCharArray());
        string strNick = strRankField[0];
        string strScore = strRankField.Length > 1 ? strRankField[1] : "";
        o_user_nick[idx].GetComponent<UILabel>().text = strNick;
        o_user_score[idx].GetComponent<UILabel>().text = strScore;
    }

    #region notic
    private void OnBtnRankIvk()
    {
        o_dlg_rank.SetActive(false);
        UILoading.Instance.Show(true);
        StartCoroutine(WebLoadRankData());
    }
    #endregion
}
