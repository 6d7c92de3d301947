// Stand-in for the game's characters (not the game): the characters the field holds, found by kind and number.
using UnityEngine;

public class CharCtrl : MonoBehaviour
{
	public int Kind;
	public int Number;
}

public class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
	void Awake() {
		CheckInstance();
	}

	public CharCtrl GetCharCtrlClass( int _kind, int _number ) {
		foreach( CharCtrl c in GetComponentsInChildren<CharCtrl>( true ) ) {
			if( c.Kind == _kind && c.Number == _number ) {
				return c;
			}
		}
		return null;
	}

	public void DataClear() {
		foreach( CharCtrl c in GetComponentsInChildren<CharCtrl>( true ) ) {
			Destroy( c.gameObject );
		}
	}
}
