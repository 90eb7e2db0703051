/*
 * Sends the Escape or Home key and the back button to the login scene while the static login flag
 * is 0, and to the server scene otherwise.
 */
using UnityEngine;

public class UIHelp : MonoBehaviour 
{
	public static byte login = 0;
	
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
			OnBackIvk();
		}
	}
	
	void OnBackIvk()
	{
		if (login == 0)
		{
			UIManager.Instance.GoUI(enSceneType.SCENE_HELP, enSceneType.SCENE_LOGIN);
		}
		else
		{
			UIManager.Instance.GoUI(enSceneType.SCENE_HELP, enSceneType.SCENE_SERVER);
		}
	}
	
}
