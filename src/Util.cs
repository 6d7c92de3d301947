/*
 * Keeps five opaque colours by index (white, black, red, green, blue) and checks whether an int
 * names a value of enum T.
 */
using System;
using UnityEngine;

public static class Util
{
	public static readonly Color[] colorList = {
		new Color( 1f, 1f, 1f, 1f ),
		new Color( 0f, 0f, 0f, 1f ),
		new Color( 1f, 0f, 0f, 1f ),
		new Color( 0f, 1f, 0f, 1f ),
		new Color( 0f, 0f, 1f, 1f ),
	};

	public static bool IsEnumDefined<T>( int _value ) {
		return Enum.IsDefined( typeof( T ), _value );
	}
}
