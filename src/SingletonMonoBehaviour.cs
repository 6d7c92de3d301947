using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance {
		get {
			if( instance == null ) {
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The first instance becomes Instance; a later one destroys itself.
	/// </summary>
	protected bool CheckInstance() {
		if( instance == null ) {
			instance = this as T;
			return true;
		}
		if( instance == this ) {
			return true;
		}
		Destroy( this );
		return false;
	}
}
