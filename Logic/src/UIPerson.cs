/*
 * Fills the personal-info scene's labels from the engine's current user, and its back handler
 * returns to the server scene. ShowPersonInfo writes passport, nickname, level, level description
 * and score; when the engine has no user it leaves the labels as they were.
 */
using UnityEngine;
using Shared; 
public class UIPerson : MonoBehaviour
{
    void Awake()
    {
    }
    void Start()
    {
       
    }
    void Update()
    {
    }
    
	void OnBackIvk()
	{
		// Back button handler: leaves the person scene for the server scene, the same target the
		// other scenes' back handlers use.
		UIManager.Instance.GoUI(enSceneType.SCENE_PERSON, enSceneType.SCENE_SERVER);
	}
    public void ShowPersonInfo()
    {
        if (Logic.GameEngine.Instance.MyUser != null)
        {
            GameObject.Find("scene_person/lbl_passport").GetComponent<UILabel>().text =
                Logic.GameEngine.Instance.MyUser.Passport;
            GameObject.Find("scene_person/lbl_nick").GetComponent<UILabel>().text =
                Logic.GameEngine.Instance.MyUser.Username;
            // Level and level description are both looked up from GameScore, cast to int before
            // the GameConfig calls.
            GameObject.Find("scene_person/lbl_level").GetComponent<UILabel>().text =
                GameConfig.Instance.GetLevel((int)Logic.GameEngine.Instance.MyUser.GameScore).ToString();
            GameObject.Find("scene_person/lbl_level_desc").GetComponent<UILabel>().text =
                GameConfig.Instance.GetLevelDesc((int)Logic.GameEngine.Instance.MyUser.GameScore);
            GameObject.Find("scene_person/lbl_gamescore").GetComponent<UILabel>().text =
                Logic.GameEngine.Instance.MyUser.GameScore.ToString();
        }
    }
}
