/*
 * Registers the loaded scene components by kind. AddScene replaces any earlier entry of the same
 * kind. RemoveScene removes an entry only if it is still the component passed, so an old scene
 * leaving after a new one registered does not unregister the new one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserScene
{
	public enum eSceneKind
	{
		Title,
		Field,
		Battle,
	}
}

/// <summary>
/// The scenes that are loaded, each under its kind.
/// </summary>
public class SceneManager : SingletonMonoBehaviour<SceneManager>
{
	private readonly Dictionary<UserScene.eSceneKind, MonoBehaviour> scenes = new Dictionary<UserScene.eSceneKind, MonoBehaviour>();

	void Awake() {
		CheckInstance();
	}

	public void AddScene( UserScene.eSceneKind _kind, MonoBehaviour _scene ) {
		scenes[ _kind ] = _scene;
	}

	public void RemoveScene( UserScene.eSceneKind _kind, MonoBehaviour _scene ) {
		if( GetScene<MonoBehaviour>( _kind ) == _scene ) {
			scenes.Remove( _kind );
		}
	}

	public T GetScene<T>( UserScene.eSceneKind _kind ) where T : MonoBehaviour {
		MonoBehaviour scene;
		// A destroyed component compares equal to null and is reported as missing. The "as" cast
		// also returns null when the type does not match.
		if( !scenes.TryGetValue( _kind, out scene ) || scene == null ) {
			return null;
		}
		return scene as T;
	}
}
