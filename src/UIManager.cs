/*
 * UIManager finds its canvases as children named after the eUIKind values. It keeps unique button
 * events as a set for one frame: SetButtonEventUnique adds an event, and LateUpdate clears them.
 * The message and telop setters write their text and layout, and show their canvas only when
 * asked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UserUI
{
	public enum eButtonUniquType
	{
		Debug_On,
		Debug_Off,
		Back,
	}

	public enum eUIKind
	{
		Canvas_SystemMessage,
		Canvas_Telop,
		Canvas_Fade,
		Canvas_Flash,
		Canvas_Weather,
	}
}

/// <summary>
/// The UI canvases are its children, each named after its UserUI.eUIKind.
/// </summary>
public class UIManager : SingletonMonoBehaviour<UIManager>
{
	private readonly HashSet<UserUI.eButtonUniquType> buttonEvents = new HashSet<UserUI.eButtonUniquType>();

	void Awake() {
		CheckInstance();
	}

	void LateUpdate() {
		// Clearing in LateUpdate means an event raised between frames, such as by a button click,
		// is seen by every Update of the next frame and then dropped.
		InitButton();
	}

	/// <summary>
	/// A UI button raises its unique event for this frame.
	/// </summary>
	public void SetButtonEventUnique( UserUI.eButtonUniquType _type ) {
		buttonEvents.Add( _type );
	}

	/// <summary>
	/// Whether the unique button was raised in this frame; with _isBackKey the Escape key counts as it.
	/// </summary>
	public bool IsButtonEventUnique( UserUI.eButtonUniquType _type, bool _isKeep, bool _isBackKey ) {
		if( buttonEvents.Contains( _type ) ) {
			return true;
		}
		// Escape stands in only for Back, and only when _isBackKey is set.
		return _isBackKey && _type == UserUI.eButtonUniquType.Back && Input.GetKeyDown( KeyCode.Escape );
	}

	public void InitButton() {
		buttonEvents.Clear();
	}

	public T GetUI<T>( UserUI.eUIKind _kind ) {
		// A missing child makes transform.Find return null, and .gameObject then throws.
		return transform.Find( _kind.ToString() ).gameObject.GetComponent<T>();
	}

	public T GetUIChild<T>( UserUI.eUIKind _kind, string _path ) {
		return transform.Find( _kind.ToString() + "/" + _path ).gameObject.GetComponent<T>();
	}

	public void SetUIActive( UserUI.eUIKind _kind, bool _isActive ) {
		transform.Find( _kind.ToString() ).gameObject.SetActive( _isActive );
	}

	public void SetSystemMessage( string _text, bool _isActive, Sprite _sprite, int _fontSize ) {
		Text text = GetUIChild<Text>( UserUI.eUIKind.Canvas_SystemMessage, "Window/Text" );
		text.text = _text;
		text.fontSize = _fontSize;
		GetUIChild<Image>( UserUI.eUIKind.Canvas_SystemMessage, "Window" ).sprite = _sprite;
		// Passing false leaves the canvas as it is; it does not hide it.
		if( _isActive ) {
			SetUIActive( UserUI.eUIKind.Canvas_SystemMessage, true );
		}
	}

	public void OffSystemmessage() {
		SetUIActive( UserUI.eUIKind.Canvas_SystemMessage, false );
	}

	public void SetTelop( string _text, bool _isActive, int _x, int _y, int _w, int _h, int _a, Color _color ) {
		// The cast needs the telop window to carry a RectTransform, which World.BuildUI gives it.
		RectTransform window = (RectTransform)transform.Find( UserUI.eUIKind.Canvas_Telop + "/Window" );
		window.anchoredPosition = new Vector2( _x, _y );
		window.sizeDelta = new Vector2( _w, _h );
		Text text = GetUIChild<Text>( UserUI.eUIKind.Canvas_Telop, "Window/Text" );
		text.text = _text;
		// _a runs from 0 to 255 and is scaled to an alpha, so 128 becomes about 0.50.
		_color.a = _a / 255f;
		text.color = _color;
		if( _isActive ) {
			SetUIActive( UserUI.eUIKind.Canvas_Telop, true );
		}
	}

	public void OffTelop() {
		SetUIActive( UserUI.eUIKind.Canvas_Telop, false );
	}
}
