using UnityEngine;

public enum eHardKeyKind
{
	A,
	B,
}

public enum eHardKeyInput
{
	Down,
}

public class TouchManager : SingletonMonoBehaviour<TouchManager>
{
	public enum eTouchState
	{
		Clicked,
		Ended,
	}

	private bool isPressed = false;

	void Awake() {
		CheckInstance();
	}

	void Update() {
		if( Input.GetMouseButtonDown( 0 ) ) {
			isPressed = true;
		} else if( !Input.GetMouseButton( 0 ) && !Input.GetMouseButtonUp( 0 ) ) {
			isPressed = false;
		}
	}

	/// <summary>
	/// Clicked: released in this frame after a press. Ended: released in this frame.
	/// </summary>
	public bool GetTouch( eTouchState _state ) {
		if( _state == eTouchState.Clicked ) {
			return isPressed && Input.GetMouseButtonUp( 0 );
		}
		return Input.GetMouseButtonUp( 0 );
	}
}

public class HardKeyManager : SingletonMonoBehaviour<HardKeyManager>
{
	public const KeyCode KEY_A = KeyCode.Z;
	public const KeyCode KEY_B = KeyCode.X;
	public const float INPUT_KEY_DELAY = 0.2f;

	private float delayEndTime = 0f;

	void Awake() {
		CheckInstance();
	}

	public bool GetInputKey( eHardKeyKind _kind, eHardKeyInput _input, bool _isDelay ) {
		if( Time.time < delayEndTime ) {
			return false;
		}
		return Input.GetKeyDown( _kind == eHardKeyKind.A ? KEY_A : KEY_B );
	}

	/// <summary>
	/// A and B read as up for a short while from now.
	/// </summary>
	public void SetInputKeyDelay() {
		delayEndTime = Time.time + INPUT_KEY_DELAY;
	}
}
