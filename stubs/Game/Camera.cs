// Stand-in for the game's camera (not the game): it keeps the zoom, turns and tracking it is asked for.
using System;
using System.Collections;
using UnityEngine;

public class BaseCamera : MonoBehaviour
{
	public float Zoom = 1f;
	public float Rotation = 0f;

	public void SetZoom( float _zoom ) {
		Zoom = _zoom;
	}

	public IEnumerator SetZoomFade( float _zoom, float _time, Action _action ) {
		float from = Zoom, start = Time.time;
		while( Time.time - start < _time ) {
			Zoom = from + ( _zoom - from ) * ( Time.time - start ) / _time;
			yield return null;
		}
		Zoom = _zoom;
		_action?.Invoke();
	}

	public IEnumerator SetRotation( int _count, float _time ) {
		float from = Rotation, start = Time.time;
		while( Time.time - start < _time ) {
			Rotation = from + ( _count - from ) * ( Time.time - start ) / _time;
			yield return null;
		}
		Rotation = _count;
	}
}

public class CameraTrakingSetting
{
	public Transform TargetObject;
	public bool IsMove;
	public float LateSpeed;
}

public class MoveCamera : MonoBehaviour
{
	public CameraTrakingSetting TrakingSetting = new CameraTrakingSetting();
}
