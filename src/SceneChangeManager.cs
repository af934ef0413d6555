/*
 * Switches between the Outgame and Ingame scenes through one shared instance, counting each switch
 * and remembering the scene left behind; maps load additively on top of Ingame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChangeManager : MonoBehaviour 
{
	/// <summary>
	/// 싱글턴 변수
	/// </summary>
	private static SceneChangeManager instance = null;
	public static SceneChangeManager Instance
	{
	    get
	    {
	        if (instance == null)
	        {
	            // The lookup is cached after it first succeeds; while no instance exists it
	            // returns null and searches again.
	            instance = FindObjectOfType(typeof (SceneChangeManager)) as SceneChangeManager;
	        }
	        return instance;
	    }
	}

	private int numberOfSceneChanges;
	private string previousSceneName = string.Empty;

	public string PreviousSceneName 
	{
		get 
		{
			return this.previousSceneName;
		}
	}

	public int NumberOfSceneChanges
	{
		get
		{
			return this.numberOfSceneChanges;
		}
	}

	public void LoadOutGame(bool forceRestart = false)
	{
		// forceRestart reloads Outgame even when it is already active.
		if(SceneManager.GetActiveScene().name != "Outgame" || forceRestart)
		{
			++this.numberOfSceneChanges;
			this.previousSceneName = SceneManager.GetActiveScene().name;
			SceneManager.LoadScene("Outgame");
		}
	}

	public void LoadInGame()
	{
		if(SceneManager.GetActiveScene().name != "Ingame")
		{
			++this.numberOfSceneChanges;
			this.previousSceneName = SceneManager.GetActiveScene().name;
			SceneManager.LoadScene("Ingame");
		}
	}

	public void LoadMap(int mapID)
	{
		if(SceneManager.GetActiveScene().name == "Ingame")
		{
			// D2 pads the id, e.g. 3 loads Map_03; outside Ingame nothing happens.
			SceneManager.LoadScene("Map_" + mapID.ToString("D2"),LoadSceneMode.Additive);
		}
	}
}
