/*
 * Holds three persistent managers. SceneChangeManager loads a scene by eSceneName as a coroutine,
 * waiting one frame before and one frame after the load. LoadingManager carries a counter.
 * SceneChangeDataHold keeps values by key until AllDataClear empties them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum eSceneName
{
	TitleScene,
}

public class SceneChangeManager : SingletonMonoBehaviour<SceneChangeManager>
{
	void Awake() {
		CheckInstance();
	}

	/// <summary>
	/// Loads the scene and ends once it is loaded.
	/// </summary>
	public IEnumerator ChangeSceneAsync( eSceneName _name ) {
		yield return null;
		// The enum member's name is used as the scene name, so TitleScene loads "TitleScene".
		UnityEngine.SceneManagement.SceneManager.LoadScene( _name.ToString() );
		yield return null;
	}
}

public class LoadingManager : SingletonMonoBehaviour<LoadingManager>
{
	public int NowProcCount = 0;

	void Awake() {
		CheckInstance();
	}
}

public class SceneChangeDataHold : SingletonMonoBehaviour<SceneChangeDataHold>
{
	public Dictionary<string, object> HoldData = new Dictionary<string, object>();

	void Awake() {
		CheckInstance();
	}

	public void AllDataClear() {
		HoldData.Clear();
	}
}
