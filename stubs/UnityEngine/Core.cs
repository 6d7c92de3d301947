// Stand-in for Unity's engine (not Unity): only the members this project calls, written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2( float _x, float _y ) { x = _x; y = _y; }
		public static implicit operator Vector3( Vector2 _v ) { return new Vector3( _v.x, _v.y, 0f ); }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3( float _x, float _y, float _z ) { x = _x; y = _y; z = _z; }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color( float _r, float _g, float _b, float _a ) { r = _r; g = _g; b = _b; a = _a; }
		/// <summary>
		/// This stub prints up to three decimals and drops trailing zeros, so white prints as
		/// RGBA(1, 1, 1, 1); Unity prints a fixed three, RGBA(1.000, 1.000, 1.000, 1.000).
		/// </summary>
		public override string ToString() { return "RGBA(" + r.ToString( "0.###" ) + ", " + g.ToString( "0.###" ) + ", " + b.ToString( "0.###" ) + ", " + a.ToString( "0.###" ) + ")"; }
	}

	public static class Mathf
	{
		public static int Abs( int _v ) { return Math.Abs( _v ); }
		public static int Clamp( int _v, int _min, int _max ) { return _v < _min ? _min : _v > _max ? _max : _v; }
		public static float Clamp( float _v, float _min, float _max ) { return _v < _min ? _min : _v > _max ? _max : _v; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log( object _message ) { Console.WriteLine( "Log: " + _message ); }
		public static void LogError( object _message ) { Console.WriteLine( "LogError: " + _message ); }
	}

	public enum KeyCode { Escape, Z, X }

	public static class Input
	{
		public static bool GetKeyDown( KeyCode _key ) { return Host.keysDown.Contains( _key ); }
		public static bool GetMouseButtonDown( int _button ) { return _button == 0 && Host.pointerDown; }
		public static bool GetMouseButton( int _button ) { return _button == 0 && Host.pointerHeld; }
		public static bool GetMouseButtonUp( int _button ) { return _button == 0 && Host.pointerUp; }
	}

	public static class Application
	{
		/// <summary>The folder the environment variable UNITY_PERSISTENT_DATA_PATH names, else ./save.</summary>
		public static string persistentDataPath {
			get { return Environment.GetEnvironmentVariable( "UNITY_PERSISTENT_DATA_PATH" ) ?? Path.GetFullPath( "save" ); }
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}

	public class Font : Object
	{
	}

	public class Sprite : Object
	{
	}

	public static class Resources
	{
		/// <summary>Reads a file from the folder UNITY_RESOURCES_PATH names, else from Resources beside the build.</summary>
		public static Object Load( string _path ) {
			foreach( string dir in new[] { Environment.GetEnvironmentVariable( "UNITY_RESOURCES_PATH" ), Path.Combine( AppContext.BaseDirectory, "Resources" ) } ) {
				if( string.IsNullOrEmpty( dir ) ) {
					continue;
				}
				string folder = Path.GetDirectoryName( Path.Combine( dir, _path ) );
				string name = Path.GetFileName( _path );
				if( !Directory.Exists( folder ) ) {
					continue;
				}
				string file = Directory.GetFiles( folder ).FirstOrDefault( f => Path.GetFileNameWithoutExtension( f ) == name || Path.GetFileName( f ) == name );
				if( file == null ) {
					continue;
				}
				string ext = Path.GetExtension( file ).ToLowerInvariant();
				if( ext == ".ttf" || ext == ".otf" ) {
					return new Font { name = name };
				}
				return new TextAsset { name = name, bytes = File.ReadAllBytes( file ) };
			}
			return null;
		}

		public static T Load<T>( string _path ) where T : Object {
			return Load( _path ) as T;
		}

		public static T[] LoadAll<T>( string _path ) where T : Object {
			string dir = Path.Combine( AppContext.BaseDirectory, "Resources", _path );
			string[] files = Directory.Exists( dir ) ? Directory.GetFiles( dir ) : new string[ 0 ];
			return files.OrderBy( f => f ).Select( f => Load( _path + "/" + Path.GetFileNameWithoutExtension( f ) ) as T ).Where( o => o != null ).ToArray();
		}

		/// <summary>Every object of the type, inactive ones included, in an array of that type.</summary>
		public static Object[] FindObjectsOfTypeAll( Type _type ) {
			// Only the components of loaded objects are searched, so GameObject or asset types
			// give an empty array, unlike Unity, which also returns those.
			Component[] found = Host.AllComponents( true ).Where( c => _type.IsInstanceOfType( c ) ).ToArray();
			Array array = Array.CreateInstance( _type, found.Length );
			Array.Copy( found, array, found.Length );
			return (Object[])array;
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>
		/// Returns the first active Camera whatever its tag, unlike Unity, which needs the
		/// MainCamera tag.
		/// </summary>
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

		public Vector3 ViewportToWorldPoint( Vector3 _viewport ) {
			Vector3 p = transform.position;
			// Both axes are scaled by orthographicSize and rotation is ignored; Unity scales x by
			// the aspect ratio as well.
			return new Vector3( p.x + ( _viewport.x - 0.5f ) * 2f * orthographicSize, p.y + ( _viewport.y - 0.5f ) * 2f * orthographicSize, p.z + _viewport.z );
		}
	}

	[AttributeUsage( AttributeTargets.Field )]
	public class SerializeField : Attribute { }

	[AttributeUsage( AttributeTargets.Field )]
	public class TooltipAttribute : Attribute { public TooltipAttribute( string _tooltip ) { } }

	[AttributeUsage( AttributeTargets.Field )]
	public class RangeAttribute : Attribute { public RangeAttribute( float _min, float _max ) { } }

	[AttributeUsage( AttributeTargets.Field )]
	public class HeaderAttribute : Attribute { public HeaderAttribute( string _header ) { } }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = new Color( 1f, 1f, 1f, 1f );
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
	}

	public class Button : Behaviour
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();

			public void AddListener( Action _call ) {
				listeners.Add( _call );
			}

			/// <summary>Calls each listener; an exception is printed and the rest go on.</summary>
			public void Invoke() {
				foreach( Action call in listeners.ToArray() ) {
					Host.Guard( () => { call(); return true; }, "onClick" );
				}
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>
		/// The scene is swapped at once, and an unknown name throws in Host.LoadScene, unlike
		/// Unity, which loads the scene in the next frame.
		/// </summary>
		public static void LoadScene( string _sceneName ) {
			Host.LoadScene( _sceneName );
		}
	}
}
