using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UserLibrary;

/// <summary>
/// Makes a debug menu button: Button, Image, DebugMethodButton and a child Text, its click calling _method.
/// </summary>
public static class DebugButton
{
	public static DebugMethodButton Create( Transform _parent, string _name, string _method, int _selfNumber, string _text ) {
		GameObject go = new GameObject( _name, typeof( RectTransform ), typeof( Image ), typeof( Button ) );
		go.transform.SetParent( _parent );
		GameObject textObject = new GameObject( "Text", typeof( RectTransform ), typeof( Text ) );
		textObject.transform.SetParent( go.transform );
		textObject.GetComponent<Text>().text = _text;
		DebugMethodButton button = go.AddComponent<DebugMethodButton>();
		button.SelfNumber = _selfNumber;
		System.Action call = (System.Action)System.Delegate.CreateDelegate( typeof( System.Action ), button, _method );
		go.GetComponent<Button>().onClick.AddListener( call );
		return button;
	}

	/// <summary>
	/// Removes the buttons under _parent that call _method.
	/// </summary>
	public static void Clear( Transform _parent, string _method ) {
		for( int i = _parent.childCount - 1; i >= 0; i-- ) {
			if( _parent.GetChild( i ).gameObject.name.StartsWith( _method + "_" ) ) {
				Object.Destroy( _parent.GetChild( i ).gameObject );
			}
		}
	}
}

/// <summary>
/// The Font panel's list: one SetFontButton per font in Resources/Fonts.
/// </summary>
public class DebugScrollFont : MonoBehaviour
{
	public int NowSelectID = -1;

	void Awake() {
		Font[] fonts = Resources.LoadAll<Font>( "Fonts" );
		for( int i = 0; i < fonts.Length; i++ ) {
			DebugButton.Create( transform, "SetFontButton_" + i, "SetFontButton", i, fonts[ i ].name );
		}
	}
}

/// <summary>
/// The Enc panel's list: one RunEncount button per entry of the loaded field's EncountTable.
/// </summary>
public class DebugScrollEncount : MonoBehaviour
{
	public List<string> KeyList = new List<string>();
	public List<int> TableList = new List<int>();

	void OnEnable() {
		DebugButton.Clear( transform, "RunEncount" );
		KeyList.Clear();
		TableList.Clear();
		FieldScene field = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<FieldScene>( UserScene.eSceneKind.Field );
		if( field == null ) {
			return;
		}
		foreach( var pair in field.EncParent.GetComponentInChildren<EncountTable>().TableDic ) {
			for( int i = 0; i < pair.Value.Length; i++ ) {
				DebugButton.Create( transform, "RunEncount_" + KeyList.Count, "RunEncount", KeyList.Count, pair.Key + " : " + i );
				KeyList.Add( pair.Key );
				TableList.Add( i );
			}
		}
	}
}

/// <summary>
/// The Item panel's list: one ItemButton per item and one for all items (SelfNumber -1).
/// </summary>
public class DebugScrollItem : MonoBehaviour
{
	void OnEnable() {
		DebugButton.Clear( transform, "ItemButton" );
		OriginalGameData ogd = SingletonMonoBehaviour<OriginalGameData>.Instance;
		for( int i = 0; i < ogd.GetItemArrayLength(); i++ ) {
			SetButtonText( i, DebugButton.Create( transform, "ItemButton_" + i, "ItemButton", i, "" ).gameObject );
		}
		DebugButton.Create( transform, "ItemButton_-1", "ItemButton", -1, "All items" );
	}

	public void SetButtonText( int _item, GameObject _button ) {
		OriginalGameData ogd = SingletonMonoBehaviour<OriginalGameData>.Instance;
		_button.GetComponentInChildren<Text>().text = ogd.itemName[ _item ] + " : " + ogd.itemCount[ _item ];
	}
}

/// <summary>
/// The Event panel's list: one SetEvent button per event in ev_debug.
/// </summary>
public class DebugScrollEvent : MonoBehaviour
{
	public List<string> EventNameList = new List<string>();

	void OnEnable() {
		DebugButton.Clear( transform, "SetEvent" );
		EventNameList.Clear();
		SingletonMonoBehaviour<GEvent>.Instance.CreateEventNameList( "ev_debug", EventNameList );
		for( int i = 0; i < EventNameList.Count; i++ ) {
			DebugButton.Create( transform, "SetEvent_" + i, "SetEvent", i, EventNameList[ i ] );
		}
	}
}
