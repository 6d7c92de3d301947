// Stand-in for Unity's engine (not Unity): what the host does that no Unity API names. The example and
// the tests call it to run frames, press keys and the pointer, and supply what each scene holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool pointerDown, pointerHeld, pointerUp;

		/// <summary>What each scene name holds: called when the scene is loaded.</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

		/// <summary>Destroys every object and clears time, input and scenes.</summary>
		public static void Reset() {
			foreach( GameObject go in roots.ToArray() ) {
				go.DestroyTree();
			}
			roots.Clear();
			coroutines.Clear();
			keysDown.Clear();
			pointerDown = pointerHeld = pointerUp = false;
			Scenes.Clear();
			Time.time = 0f;
			Time.unscaledTime = 0f;
			Time.frameCount = 0;
		}

		public static GameObject Find( string _path ) {
			string[] parts = _path.Split( new[] { '/' }, 2 );
			GameObject root = roots.FirstOrDefault( g => g.name == parts[ 0 ] );
			if( root == null || parts.Length == 1 ) {
				return root;
			}
			return root.transform.Find( parts[ 1 ] )?.gameObject;
		}

		public static void RunFrame( float _deltaTime = 1f / 60f ) {
			Time.frameCount++;
			Time.time += _deltaTime;
			Time.unscaledTime += _deltaTime;
			Component[] active = AllComponents( false ).Where( c => !( c is Behaviour b ) || b.enabled ).ToArray();
			foreach( Component c in active.Where( c => !c.started ) ) {
				c.started = true;
				Send( c, "Start" );
			}
			foreach( Component c in active ) {
				Send( c, "Update" );
			}
			foreach( Coroutine co in coroutines.ToArray() ) {
				co.Step();
			}
			coroutines.RemoveAll( co => co.done );
			foreach( Component c in active ) {
				Send( c, "LateUpdate" );
			}
			keysDown.Clear();
			pointerDown = pointerUp = false;
		}

		public static void RunSeconds( float _seconds ) {
			for( float end = Time.time + _seconds - 0.0001f; Time.time < end; ) {
				RunFrame();
			}
		}

		/// <summary>The key is down for one frame.</summary>
		public static void PressKey( KeyCode _key ) {
			keysDown.Add( _key );
			RunFrame();
		}

		/// <summary>The pointer is pressed in one frame and released in the next.</summary>
		public static void Tap() {
			pointerDown = pointerHeld = true;
			RunFrame();
			pointerHeld = false;
			pointerUp = true;
			RunFrame();
		}

		/// <summary>Loads a scene: removes the objects of the scene before it, except those kept on load.</summary>
		public static void LoadScene( string _name ) {
			if( !Scenes.ContainsKey( _name ) ) {
				throw new ArgumentException( "no scene " + _name );
			}
			foreach( GameObject go in roots.Where( g => !g.keepOnLoad ).ToArray() ) {
				go.DestroyTree();
			}
			Scenes[ _name ]();
		}

		internal static IEnumerable<Component> AllComponents( bool _includeInactive ) {
			foreach( GameObject go in roots.ToArray() ) {
				foreach( Component c in go.transform.GetComponentsInChildren<Component>( _includeInactive ) ) {
					yield return c;
				}
			}
		}

		internal static void Send( Component _c, string _message ) {
			MethodInfo m = Find( _c.GetType(), _message );
			if( m != null ) {
				Guard( () => { m.Invoke( _c, null ); return true; }, _c );
			}
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo Find( Type _type, string _name ) {
			if( !methods.TryGetValue( ( _type, _name ), out MethodInfo found ) ) {
				for( Type t = _type; t != null && found == null; t = t.BaseType ) {
					found = t.GetMethod( _name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null );
				}
				methods[ ( _type, _name ) ] = found;
			}
			return found;
		}

		/// <summary>Runs an engine call; an exception is printed, as Unity logs it, and the frame goes on.</summary>
		internal static bool Guard( Func<bool> _call, object _context ) {
			try {
				return _call();
			} catch( Exception ex ) {
				if( ex is TargetInvocationException && ex.InnerException != null ) {
					ex = ex.InnerException;
				}
				Console.WriteLine( "Exception: " + ex.GetType().Name + ": " + ex.Message + " (" + _context + ")" );
				return false;
			}
		}
	}
}
