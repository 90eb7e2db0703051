/*
 * Keeps one shared scene switcher that shows one screen root at a time. Start looks up each root
 * by name while they are still active, since GameObject.Find skips inactive objects. It then opens
 * the login screen and hides the message, confirm and loading boxes. GoUI is a table of allowed
 * moves keyed by the current and next screen. Each listed move hides every root and activates the
 * target, usually calling its Show; a move that is not listed changes nothing.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public GameObject o_login = null;
    GameObject o_reg = null;
    GameObject o_server = null;
    GameObject o_rank = null;
    GameObject o_shop = null;
    GameObject o_help = null;
    GameObject o_award = null;
    GameObject o_person = null;
    GameObject o_notice = null;
    /// <summary>
    /// Public so that UILogin.Update can test whether the game screen is active before letting Home
    /// exit.
    /// </summary>
    public GameObject o_netgame = null;

    /// <summary>
    /// Set by the first Awake, or created on demand by Instance; later instances leave it
    /// unchanged.
    /// </summary>
    private static UIManager instance = null;
    public static UIManager Instance
    {
        get
        {
            // With no manager in the scene yet, a new object carrying the component is made, and
            // its Start then finds the roots.
            if (instance == null)
            {
                instance = new GameObject("UIManager").AddComponent<UIManager>();
            }
            return instance;
        }
    }

    void Start()
    {
        o_reg = GameObject.Find("scene_reg");
        o_server = GameObject.Find("scene_server");
        o_login = GameObject.Find("scene_login");
        o_rank = GameObject.Find("scene_rank");
        o_shop = GameObject.Find("scene_shop");
        o_help = GameObject.Find("scene_help");
        o_award = GameObject.Find("scene_award");
        o_person = GameObject.Find("scene_person");
        o_netgame = GameObject.Find("scene_netgame");
        o_notice = GameObject.Find("scene_notice");
        // SCENE_NONE to SCENE_LOGIN is the only move out of NONE, used here at startup.
        GoUI(enSceneType.SCENE_NONE, enSceneType.SCENE_LOGIN);
        ClearAllMsgBox();

    }


    void Update()
    {
    }
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// stFrom must name the screen currently shown, because the same target can need different work
    /// from different sources. For example, reaching the server from the game also restores the
    /// menu music, while reaching it from rank does not.
    /// </summary>
    public void GoUI(enSceneType stFrom, enSceneType stTo)
    {
        switch (stFrom)
        {
            case enSceneType.SCENE_NONE:
                {
                    if (stTo == enSceneType.SCENE_LOGIN)
                    {

                        HideAllUI();
                        o_login.SetActive(true);
                    }
                }
                break;
            case enSceneType.SCENE_LOGIN:
                {
                    if (stTo == enSceneType.SCENE_REG)
                    {
                        HideAllUI();
                        o_reg.SetActive(true);
                    }
                    else if (stTo == enSceneType.SCENE_SERVER)
                    {
                        HideAllUI();
                        o_server.SetActive(true);
                        o_server.GetComponent<UIServer>().Show();

                    }
                    else if (stTo == enSceneType.SCENE_SINGLEGAME)
                    {
                        // Hides every screen and activates none.
                        HideAllUI();
                    }
                }
                break;
            case enSceneType.SCENE_REG:
                {
                    if (stTo == enSceneType.SCENE_LOGIN)
                    {
                        HideAllUI();
                        o_login.SetActive(true);
                        o_login.GetComponent<UILogin>().Show();
                    }
                }
                break;
            case enSceneType.SCENE_SERVER:
                {
                    if (stTo == enSceneType.SCENE_GAME)
                    {
                        // Menu music pauses while the game screen runs.
                        GameObject.Find("Panel").GetComponent<AudioSource>().Pause();
                        HideAllUI();
                        o_netgame.SetActive(true);

                        o_netgame.GetComponent<UINetgame>().Show();

                    }
                    else if (stTo == enSceneType.SCENE_LOGIN)
                    {
                        HideAllUI();
                        o_login.SetActive(true);
                        o_login.GetComponent<UILogin>().Show();
                    }
                    else if (stTo == enSceneType.SCENE_RANK)
                    {
                        HideAllUI();
                        o_rank.SetActive(true);
                        o_rank.GetComponent<UIRank>().Show();
                    }
                    else if (stTo == enSceneType.SCENE_SHOP)
                    {
                        HideAllUI();
                        o_shop.SetActive(true);
                        o_shop.GetComponent<UIShop>().Show();
                    }
                    else if (stTo == enSceneType.SCENE_HELP)
                    {
                        HideAllUI();
                        o_help.SetActive(true);
                    }
                    else if (stTo == enSceneType.SCENE_AWARD)
                    {
                        HideAllUI();
                        o_award.SetActive(true);
                    }
                    else if (stTo == enSceneType.SCENE_PERSON)
                    {
                        HideAllUI();
                        o_person.SetActive(true);
                        o_person.GetComponent<UIPerson>().ShowPersonInfo();
                    }
                }
                break;

            case enSceneType.SCENE_RANK:
                {
                    if (stTo == enSceneType.SCENE_SERVER)
                    {
                        HideAllUI();
                        o_server.SetActive(true);
                        o_server.GetComponent<UIServer>().Show();
                    }
                }
                break;
            case enSceneType.SCENE_SHOP:
                {
                    if (stTo == enSceneType.SCENE_SERVER)
                    {
                        HideAllUI();
                        o_server.SetActive(true);
                        o_server.GetComponent<UIServer>().Show();
                    }
                }
                break;
            case enSceneType.SCENE_HELP:
                {
                    if (stTo == enSceneType.SCENE_SERVER)
                    {
                        HideAllUI();
                        o_server.SetActive(true);
                        o_server.GetComponent<UIServer>().Show();
                    }
                    else if (stTo == enSceneType.SCENE_LOGIN)
                    {
                        HideAllUI();
                        o_login.SetActive(true);
                        o_login.GetComponent<UILogin>().Show();
                    }

                }
                break;
            case enSceneType.SCENE_AWARD:
                {
                    if (stTo == enSceneType.SCENE_SERVER)
                    {
                        HideAllUI();
                        o_server.SetActive(true);
                        o_server.GetComponent<UIServer>().Show();
                    }
                }
                break;
            case enSceneType.SCENE_PERSON:
                {
                    if (stTo == enSceneType.SCENE_SERVER)
                    {
                        HideAllUI();
                        o_server.SetActive(true);
                        o_server.GetComponent<UIServer>().Show();
                    }
                }
                break;
            case enSceneType.SCENE_GAME:
                {
                    if (stTo == enSceneType.SCENE_LOGIN)
                    {
                        // Activates login without calling its Show, so music is not reapplied on
                        // this move.
                        HideAllUI();
                        o_login.SetActive(true);
                    }
                    else if (stTo == enSceneType.SCENE_SERVER)
                    {
                        // Game audio stops; menu music then plays or stays paused according to the
                        // stored switch, which defaults to on.
                        GameObject.Find("scene_netgame").GetComponent<AudioSource>().Stop();
                        if (PlayerPrefs.GetString("xq_music_switch", "on") == "off")
                        {


                            GameObject.Find("Panel").GetComponent<AudioSource>().Pause();

                        }
                        else
                        {
                            GameObject.Find("Panel").GetComponent<AudioSource>().Play();
                        }
                        HideAllUI();
                        o_server.SetActive(true);
                        o_server.GetComponent<UIServer>().Show();
                    }
                }
                break;
            case enSceneType.SCENE_SINGLEGAME:
                {
                    if (stTo == enSceneType.SCENE_LOGIN)
                    {
                        HideAllUI();
                        o_login.SetActive(true);
                        o_login.GetComponent<UILogin>().Show();

                    }
                }
                break;
        }
    }

    /// <summary>
    /// Deactivates all ten cached roots; every move in GoUI calls it before activating its target.
    /// </summary>
    void HideAllUI()
    {
        o_rank.SetActive(false);
        o_shop.SetActive(false);
        o_reg.SetActive(false);
        o_server.SetActive(false);
        o_login.SetActive(false);
        o_help.SetActive(false);
        o_award.SetActive(false);
        o_person.SetActive(false);
        o_netgame.SetActive(false);
        o_notice.SetActive(false);
    }

    /// <summary>
    /// Hides the confirm box, the message box and the loading screen, passing empty text.
    /// </summary>
    public void ClearAllMsgBox()
    {
        UIConfirmBox.Instance.Show(false, "");
        UIMsgBox.Instance.Show(false, "");
        UILoading.Instance.Show(false);
    }

}
