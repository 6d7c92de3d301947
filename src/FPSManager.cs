/*
 * Counts frames over windows of at least one second of game time and shows their average rate on
 * the child Text while IsFpsShow is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSManager : SingletonMonoBehaviour<FPSManager>
{
	public bool IsFpsShow = false;
	private float fps = 0f;
	private int frames = 0;
	private float countStart = 0f;

	void Awake() {
		CheckInstance();
	}

	void Update() {
		frames++;
		float elapsed = Time.time - countStart;
		if( elapsed >= 1f ) {
			// For example, 62 frames over 1.02 seconds gives 60.8.
			fps = frames / elapsed;
			frames = 0;
			countStart = Time.time;
		}
		GameObject view = transform.Find( "Text" ).gameObject;
		view.SetActive( IsFpsShow );
		view.GetComponent<Text>().text = "FPS " + fps.ToString( "0.0" );
	}
}
