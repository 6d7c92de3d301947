// Stand-in for Unity's engine (not Unity): only the members this project calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public string name {
			get { return this is Component c && c.gameObject != null ? c.gameObject.name : objectName; }
			set { objectName = value; }
		}

		/// <summary>
		/// Destruction and OnDestroy happen at once, unlike Unity, which waits until the end of the
		/// frame.
		/// </summary>
		public static void Destroy( Object _obj ) {
			if( _obj is GameObject go ) {
				go.DestroyTree();
			} else if( _obj is Component c && !c.destroyed ) {
				c.destroyed = true;
				Host.Send( c, "OnDestroy" );
				c.gameObject.components.Remove( c );
			}
		}

		public static void DontDestroyOnLoad( Object _obj ) {
			GameObject go = _obj as GameObject ?? ( _obj as Component )?.gameObject;
			// For a child object, this stub keeps its root, unlike Unity, which keeps only root
			// objects and warns for any other.
			go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType( typeof( T ) );
		}

		public static Object FindObjectOfType( Type _type ) {
			return Host.AllComponents( false ).FirstOrDefault( c => _type.IsInstanceOfType( c ) );
		}

		public override string ToString() {
			return name + " (" + GetType().Name + ")";
		}

		public static bool operator ==( Object _a, Object _b ) {
			bool aNull = ReferenceEquals( _a, null ) || _a.destroyed;
			bool bNull = ReferenceEquals( _b, null ) || _b.destroyed;
			if( aNull || bNull ) {
				return aNull && bNull;
			}
			return ReferenceEquals( _a, _b );
		}
		public static bool operator !=( Object _a, Object _b ) {
			return !( _a == _b );
		}
		/// <summary>
		/// Compares references only; Unity's Equals, like its ==, also counts a destroyed object as
		/// equal to null.
		/// </summary>
		public override bool Equals( object _other ) {
			return ReferenceEquals( this, _other );
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool awoken;
		bool active = true;

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); } }

		public GameObject( string _name ) : this( _name, new Type[ 0 ] ) {
		}

		public GameObject( string _name, params Type[] _components ) {
			name = _name;
			transform = _components.Contains( typeof( RectTransform ) ) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add( transform );
			Host.roots.Add( this );
			foreach( Type t in _components.Where( t => t != typeof( RectTransform ) ) ) {
				AddComponent( t );
			}
		}

		public void SetActive( bool _value ) {
			bool was = activeInHierarchy;
			// Deactivating sends no OnDisable, unlike Unity; only becoming active again sends
			// OnEnable.
			active = _value;
			if( !was && activeInHierarchy ) {
				AwakeTree( true );
			}
		}

		internal void AwakeTree( bool _enable ) {
			if( !activeInHierarchy ) {
				return;
			}
			bool first = !awoken;
			awoken = true;
			foreach( Component c in components.ToArray() ) {
				if( first ) {
					Host.Send( c, "Awake" );
				}
				if( first || _enable ) {
					Host.Send( c, "OnEnable" );
				}
			}
			foreach( Transform child in transform.children.ToArray() ) {
				child.gameObject.AwakeTree( _enable );
			}
		}

		internal void DestroyTree() {
			if( destroyed ) {
				return;
			}
			foreach( Transform child in transform.children.ToArray() ) {
				child.gameObject.DestroyTree();
			}
			foreach( Component c in components.ToArray() ) {
				if( !c.destroyed ) {
					c.destroyed = true;
					Host.Send( c, "OnDestroy" );
				}
			}
			destroyed = true;
			transform.parent = null;
			Host.roots.Remove( this );
		}

		public T GetComponent<T>() {
			return (T)(object)GetComponent( typeof( T ) );
		}

		public Component GetComponent( Type _type ) {
			return components.FirstOrDefault( c => _type.IsInstanceOfType( c ) && !c.destroyed );
		}

		public T GetComponentInChildren<T>() {
			return transform.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return transform.GetComponentsInChildren<T>();
		}

		public Component[] GetComponents() {
			return components.ToArray();
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent( typeof( T ) );
		}

		public Component AddComponent( Type _type ) {
			Component c = (Component)Activator.CreateInstance( _type, true );
			c.gameObject = this;
			components.Add( c );
			if( activeInHierarchy ) {
				awoken = true;
				Host.Send( c, "Awake" );
				Host.Send( c, "OnEnable" );
			}
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		internal bool started;

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() {
			return GetComponentsInChildren<T>( false ).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() {
			return GetComponentsInChildren<T>( false );
		}

		public T[] GetComponentsInChildren<T>( bool _includeInactive ) {
			var list = new List<T>();
			Collect( transform, _includeInactive, list );
			return list.ToArray();
		}

		static void Collect<T>( Transform _t, bool _includeInactive, List<T> _list ) {
			if( !_includeInactive && !_t.gameObject.activeInHierarchy ) {
				return;
			}
			_list.AddRange( _t.gameObject.components.Where( c => !c.destroyed ).OfType<T>() );
			foreach( Transform child in _t.children ) {
				Collect( child, _includeInactive, _list );
			}
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field, so setting it sends neither OnEnable nor OnDisable, as Unity
		/// would.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine( System.Collections.IEnumerator _routine ) {
			var co = new Coroutine( this, _routine );
			Host.coroutines.Add( co );
			co.Step();
			return co;
		}
	}

	public class Coroutine
	{
		readonly MonoBehaviour owner;
		readonly System.Collections.IEnumerator routine;
		internal bool done;

		internal Coroutine( MonoBehaviour _owner, System.Collections.IEnumerator _routine ) {
			owner = _owner;
			routine = _routine;
		}

		internal void Step() {
			if( owner == null || !owner.gameObject.activeInHierarchy ) {
				done = true;
				return;
			}
			// Yielded values are ignored and each MoveNext takes one frame, so WaitForSeconds or a
			// nested routine is not waited on as it would be in Unity.
			done = !Host.Guard( () => routine.MoveNext(), owner ) ;
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		/// <summary>
		/// This stub keeps a single position that children do not follow, unlike Unity's world
		/// position.
		/// </summary>
		public Vector3 position;

		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove( this );
				parentTransform = value;
				if( value == null ) {
					if( !gameObject.destroyed && !Host.roots.Contains( gameObject ) ) {
						Host.roots.Add( gameObject );
					}
				} else {
					Host.roots.Remove( gameObject );
					value.children.Add( this );
					gameObject.AwakeTree( false );
				}
			}
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild( int _index ) {
			return children[ _index ];
		}

		public void SetParent( Transform _parent ) {
			parent = _parent;
		}

		public Transform Find( string _path ) {
			Transform t = this;
			foreach( string part in _path.Split( new[] { '/' }, StringSplitOptions.RemoveEmptyEntries ) ) {
				t = t.children.FirstOrDefault( c => c.gameObject.name == part );
				if( t == null ) {
					return null;
				}
			}
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
	}
}
