/*
 * Animates the alpha of the attached Image in Update, from opaque to clear for FadeIn or clear to
 * opaque for FadeOut. When the fade finishes it calls the optional action once. Starting a new
 * fade replaces the running one and its action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FadeController : MonoBehaviour
{
	private float fromAlpha, toAlpha, startTime, fadeTime;
	private Action endAction;
	private bool isFade = false;

	private Image FadeImage { get { return GetComponent<Image>(); } }

	void Update() {
		if( !isFade ) {
			return;
		}
		// A zero or negative time completes on the next Update. Clamping holds the rate between 0
		// and 1, so the alpha never overshoots.
		float rate = fadeTime <= 0f ? 1f : Mathf.Clamp( ( Time.time - startTime ) / fadeTime, 0f, 1f );
		SetAlpha( fromAlpha + ( toAlpha - fromAlpha ) * rate );
		if( rate >= 1f ) {
			isFade = false;
			endAction?.Invoke();
		}
	}

	public void FadeIn( float _time ) {
		FadeIn( _time, null );
	}
	public void FadeIn( float _time, Action _action ) {
		StartFade( 1f, 0f, _time, _action );
	}
	public void FadeOut( float _time ) {
		FadeOut( _time, null );
	}
	public void FadeOut( float _time, Action _action ) {
		StartFade( 0f, 1f, _time, _action );
	}

	/// <summary>
	/// Sets the colour, keeping the alpha.
	/// </summary>
	public void SetFadeColor( Color _color ) {
		_color.a = FadeImage.color.a;
		FadeImage.color = _color;
	}

	private void StartFade( float _from, float _to, float _time, Action _action ) {
		fromAlpha = _from;
		toAlpha = _to;
		startTime = Time.time;
		fadeTime = _time;
		endAction = _action;
		isFade = true;
		// The start alpha is applied at once, so the image does not show its old alpha for a
		// frame.
		SetAlpha( _from );
	}

	private void SetAlpha( float _alpha ) {
		Color c = FadeImage.color;
		c.a = _alpha;
		FadeImage.color = c;
	}
}
