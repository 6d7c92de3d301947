/*
 * Builds the world once, then reads standard input to its end and hands each non-blank, trimmed
 * line to Run. Run treats the first word as a command and the rest of the line as its argument,
 * and echoes the line first. Most commands drive Host: clicking buttons, pressing keys, tapping,
 * running frames or seconds, and loading the scenes World registered. show prints the active part
 * of an object tree with its texts and colours. inspect prints each component's public fields and
 * properties through Format, which renders nested values recursively.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: builds the world, then runs one command a line from standard input.
/// </summary>
public static class Program
{
	public static void Main() {
		// UTF-8 output lets non-ASCII strings from the world, such as language names and character
		// texts, print intact.
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		World.Build();
		string line;
		while( ( line = Console.ReadLine() ) != null ) {
			if( line.Trim().Length > 0 ) {
				Run( line.Trim() );
			}
		}
	}

	public static void Run( string _line ) {
		Console.WriteLine( "> " + _line );
		// Splitting into at most two parts keeps any spaces in the argument, so "click a b" passes
		// "a b" whole.
		string[] words = _line.Split( new[] { ' ' }, 2 );
		string arg = words.Length > 1 ? words[ 1 ].Trim() : "";
		switch( words[ 0 ] ) {
			case "click":
				// When nothing is found, Object has already printed "no object at", and this
				// branch then adds "no button at".
				Button button = Object( arg )?.GetComponent<Button>();
				if( button == null ) {
					Console.WriteLine( "no button at " + arg );
					return;
				}
				button.onClick.Invoke();
				Host.RunFrame();
				Console.WriteLine( "clicked " + arg );
				break;
			case "key":
				KeyCode key;
				if( !Enum.TryParse( arg, out key ) ) {
					// An unknown key name prints every KeyCode name as the list of valid choices.
					Console.WriteLine( "no key " + arg + " (keys: " + string.Join( ", ", Enum.GetNames( typeof( KeyCode ) ) ) + ")" );
					return;
				}
				Host.PressKey( key );
				Console.WriteLine( "pressed " + key );
				break;
			case "tap":
				Host.Tap();
				Console.WriteLine( "tapped" );
				break;
			case "frame":
				// A missing or unparsable count means one frame, and zero or a negative count runs
				// none.
				int frames = int.TryParse( arg, out frames ) ? frames : 1;
				for( int i = 0; i < frames; i++ ) {
					Host.RunFrame();
				}
				Console.WriteLine( "ran " + frames + " frames, time " + Time.time.ToString( "0.00" ) );
				break;
			case "wait":
				// The invariant culture makes "0.5" parse the same under any locale, and an
				// unparsable value waits 0 seconds.
				float seconds = float.TryParse( arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds ) ? seconds : 0f;
				Host.RunSeconds( seconds );
				Console.WriteLine( "time " + Time.time.ToString( "0.00" ) );
				break;
			case "scene":
				if( !Host.Scenes.ContainsKey( arg ) ) {
					Console.WriteLine( "no scene " + arg + " (scenes: " + string.Join( ", ", Host.Scenes.Keys ) + ")" );
					return;
				}
				Host.LoadScene( arg );
				Console.WriteLine( "loaded " + arg );
				break;
			case "show":
				GameObject shown = Object( arg );
				if( shown != null ) {
					Show( shown.transform, arg );
				}
				break;
			case "inspect":
				GameObject inspected = Object( arg );
				if( inspected != null ) {
					Inspect( inspected );
				}
				break;
			default:
				Console.WriteLine( "unknown command: " + words[ 0 ] + " (commands: click, key, tap, frame, wait, scene, show, inspect)" );
				break;
		}
	}

	static GameObject Object( string _path ) {
		GameObject go = Host.Find( _path );
		if( go == null ) {
			Console.WriteLine( "no object at " + _path );
		}
		return go;
	}

	/// <summary>
	/// Walks depth-first, building each child's path by appending "/" and its name. An inactive
	/// object is skipped along with all its descendants, and newlines in text are escaped so each
	/// object stays on one line.
	/// </summary>
	static void Show( Transform _t, string _path ) {
		if( !_t.gameObject.activeInHierarchy ) {
			return;
		}
		string line = "  " + _path;
		Text text = _t.gameObject.GetComponent<Text>();
		if( text != null ) {
			line += " text \"" + text.text.Replace( "\n", "\\n" ) + "\" " + text.color;
		}
		Image image = _t.gameObject.GetComponent<Image>();
		if( image != null ) {
			line += " image " + image.color;
		}
		Console.WriteLine( line );
		for( int i = 0; i < _t.childCount; i++ ) {
			Show( _t.GetChild( i ), _path + "/" + _t.GetChild( i ).gameObject.name );
		}
	}

	/// <summary>
	/// Members declared on these engine types (enabled, transform, name and so on) are filtered
	/// out, so only members from other types in the chain are printed.
	/// </summary>
	static readonly Type[] engineBases = { typeof( UnityEngine.Object ), typeof( Component ), typeof( Behaviour ), typeof( MonoBehaviour ), typeof( Transform ) };

	static void Inspect( GameObject _go ) {
		foreach( Component c in _go.GetComponents() ) {
			// Indexers are excluded because they cannot be read without index arguments.
			var members = c.GetType().GetMembers( BindingFlags.Instance | BindingFlags.Public )
				.Where( m => ( m is FieldInfo || ( m is PropertyInfo p && p.GetIndexParameters().Length == 0 ) ) && !engineBases.Contains( m.DeclaringType ) )
				.ToArray();
			// Components left with no members, such as a bare Transform, print nothing at all, not
			// even their type name.
			if( members.Length == 0 ) {
				continue;
			}
			Console.WriteLine( "  " + c.GetType().Name );
			foreach( MemberInfo m in members ) {
				object value;
				try {
					value = m is FieldInfo f ? f.GetValue( c ) : ( (PropertyInfo)m ).GetValue( c );
				} catch( Exception ex ) {
					// A getter that throws is wrapped by reflection in TargetInvocationException,
					// so the inner exception's type name is printed instead of the value.
					value = "(" + ( ex.InnerException ?? ex ).GetType().Name + ")";
				}
				Console.WriteLine( "    " + m.Name + " = " + Format( value ) );
			}
		}
	}

	static string Format( object _value ) {
		// Unity's overloaded == makes destroyed objects equal null, so a stale reference prints
		// "null" rather than throwing from ToString.
		if( _value == null || ( _value is UnityEngine.Object o && o == null ) ) {
			return "null";
		}
		if( _value is string s ) {
			return "\"" + s.Replace( "\n", "\\n" ) + "\"";
		}
		// Two-dimensional arrays are printed row by row; otherwise the IEnumerable branch would
		// flatten them. For example, mapData prints as [[0, 10, 10, 2], [1, 4, 20, 0], [2, 15, 3,
		// 1]].
		if( _value is Array a && a.Rank == 2 ) {
			return "[" + string.Join( ", ", Enumerable.Range( 0, a.GetLength( 0 ) ).Select( i => "[" + string.Join( ", ", Enumerable.Range( 0, a.GetLength( 1 ) ).Select( j => Format( a.GetValue( i, j ) ) ) ) + "]" ) ) + "]";
		}
		// Strings are handled above because a string is IEnumerable and would otherwise print as a
		// list of characters.
		if( _value is IEnumerable e ) {
			return "[" + string.Join( ", ", e.Cast<object>().Select( Format ) ) + "]";
		}
		Type type = _value.GetType();
		// Plain classes without their own ToString are shown through their public fields, so
		// LocaleSetting, which has none, prints as "{}". Structs such as Vector3 fall through to
		// ToString.
		if( type.IsClass && !( _value is UnityEngine.Object ) && type.GetMethod( "ToString", Type.EmptyTypes ).DeclaringType == typeof( object ) ) {
			return "{" + string.Join( ", ", type.GetFields().Select( f => f.Name + "=" + Format( f.GetValue( _value ) ) ) ) + "}";
		}
		return _value.ToString();
	}
}
