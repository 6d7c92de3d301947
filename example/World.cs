/*
 * Assembles the object tree the host runs. It registers a builder for each of three scenes,
 * creates the managers and the UI so they persist across scene loads, adds the camera, loads
 * FieldScene, and only then builds the debug menu. That order matters because the menu reads
 * OriginalGameData and lists the field's encounters. Make creates each component inactive so Set
 * can fill its fields before Awake. Set walks base types so private inherited fields can be
 * reached. Child, Content, Buttons and Numbered build the panel/MainView/Viewport/Content paths
 * and the "method_number" button names that DebugButton.Clear matches on.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UserLibrary;
using Object = UnityEngine.Object;

/// <summary>
/// What the game's scenes would hold: the managers, the UI canvases, the main camera, the debug menu,
/// and the contents of TitleScene, FieldScene and BattleScene. It starts in FieldScene.
/// </summary>
public static class World
{
	/// <summary>
	/// Each of these names becomes a child of the debug canvas; every one except "Off" also gets a
	/// MainView/Viewport/Content chain for Content to find.
	/// </summary>
	public static readonly string[] Panels = { "On", "Off", "Flag", "Field", "Battle", "Map", "EnemyAction", "Pad", "Effect", "Font", "Save", "Load", "Data", "State", "Enc", "Item", "Weather", "Beta", "Event" };

	public static void Build() {
		Host.Reset();
		// The title and battle builders only create the scene component, while the field builder
		// also adds an encounter table and characters.
		Host.Scenes[ "TitleScene" ] = () => Make<TitleScene>( "TitleScene" );
		Host.Scenes[ "FieldScene" ] = BuildField;
		Host.Scenes[ "BattleScene" ] = () => Make<BattleScene>( "BattleScene" );

		// DontDestroyOnLoad keeps each manager's object across scene loads, so loading a scene
		// never replaces them.
		Keep( Make<HpLib_GSystem>( "HpLib_GSystem" ) );
		Keep( Make<LocaleManager>( "LocaleManager" ) );
		Keep( Make<SceneManager>( "SceneManager" ) );
		Keep( Make<SceneChangeManager>( "SceneChangeManager" ) );
		Keep( Make<LoadingManager>( "LoadingManager" ) );
		Keep( Make<SceneChangeDataHold>( "SceneChangeDataHold" ) );
		Keep( Make<TouchManager>( "TouchManager" ) );
		Keep( Make<HardKeyManager>( "HardKeyManager" ) );
		Keep( Make<OriginalGameData>( "OriginalGameData" ) );
		Keep( Make<AudioManager>( "AudioManager" ) );
		Keep( Make<EffectManager>( "EffectManager" ) );
		BuildUI();
		// GEvent's SystemMessageSprite is assigned through Make before its Awake runs, here two
		// named blank sprites.
		Keep( Make<GEvent>( "GEvent", ( "SystemMessageSprite", new[] { new Sprite { name = "blank0" }, new Sprite { name = "blank1" } } ) ) );
		FPSManager fps = Make<FPSManager>( "FPSManager" );
		// FPSManager.Update looks up this "Text" child by name on every frame, so it has to exist
		// before the first frame. It starts hidden, and Update then shows it according to
		// IsFpsShow.
		Child( fps.transform, "Text", typeof( Text ) ).SetActive( false );
		Keep( fps );
		GameObject cam = new GameObject( "Main Camera", typeof( Camera ), typeof( BaseCamera ), typeof( MoveCamera ) );
		Object.DontDestroyOnLoad( cam );

		// The field is loaded before the debug menu so the Enc list can find it in SceneManager
		// when the menu activates.
		Host.LoadScene( "FieldScene" );
		BuildDebugMenu();
	}

	static void BuildField() {
		FieldScene field = Make<FieldScene>( "FieldScene" );
		// DebugScrollEncount reads the table from this child through GetComponentInChildren on
		// EncParent.
		field.EncParent = Child( field.transform, "EncParent", typeof( EncountTable ) );
		CharacterManager chars = Make<CharacterManager>( "CharacterManager" );
		// Hero takes kind 0, number 0, the pair MainPlayerPositionSave asks CharacterManager for.
		MakeChara( chars.transform, "Hero", 0, 0, new Vector3( 3f, 4f, 0f ) );
		MakeChara( chars.transform, "Villager", 1, 0, new Vector3( -2f, 1f, 0f ) );
	}

	static void MakeChara( Transform _parent, string _name, int _kind, int _number, Vector3 _position ) {
		CharCtrl c = Child( _parent, _name, typeof( CharCtrl ) ).GetComponent<CharCtrl>();
		c.Kind = _kind;
		c.Number = _number;
		c.transform.position = _position;
	}

	/// <summary>
	/// The canvases are named after the UserUI.eUIKind values, and their Window/Text children match
	/// the paths UIManager looks up. The telop window gets a RectTransform because SetTelop casts
	/// to one. The message and telop canvases start hidden.
	/// </summary>
	static void BuildUI() {
		UIManager ui = Make<UIManager>( "UIManager" );
		Transform t = ui.transform;
		GameObject sys = Child( t, "Canvas_SystemMessage" );
		GameObject sysWindow = Child( sys.transform, "Window", typeof( Image ) );
		Child( sysWindow.transform, "Text", typeof( Text ) );
		Child( sysWindow.transform, "TapWait", typeof( Image ) );
		sys.SetActive( false );
		GameObject telop = Child( t, "Canvas_Telop" );
		GameObject telopWindow = Child( telop.transform, "Window", typeof( RectTransform ), typeof( Image ) );
		Child( telopWindow.transform, "Text", typeof( Text ) );
		Child( telopWindow.transform, "TapWait", typeof( Image ) );
		Child( telopWindow.transform, "bg", typeof( Image ) );
		telop.SetActive( false );
		GameObject fade = Child( t, "Canvas_Fade", typeof( Image ), typeof( FadeController ) );
		// The fade image starts fully transparent; FadeController only ever changes its alpha.
		fade.GetComponent<Image>().color = new Color( 0f, 0f, 0f, 0f );
		Child( t, "Canvas_Flash", typeof( Image ) ).SetActive( false );
		Child( t, "Canvas_Weather", typeof( WeatherController ) );
		Keep( ui );
	}

	static void BuildDebugMenu() {
		GameObject root = new GameObject( "Debug" );
		// Keeping the root inactive while it is built delays Awake and OnEnable of the debug
		// components until the whole tree exists, which happens at SetActive(true) below.
		root.SetActive( false );
		GameObject canvas = Child( root.transform, "Canvas" );
		// DebugObject is assigned by reflection, so it may be a non-public field.
		Set( root.AddComponent<DebugController>(), "DebugObject", canvas );
		foreach( string panel in Panels ) {
			GameObject p = Child( canvas.transform, panel );
			if( panel != "Off" ) {
				Child( Child( Child( p.transform, "MainView" ).transform, "Viewport" ).transform, "Content" );
			}
		}
		// The Off panel holds only this half-transparent button; its click raises Debug_On through
		// UIManager.
		GameObject off = Child( canvas.transform.Find( "Off" ), "Debug", typeof( Image ), typeof( Button ) );
		off.GetComponent<Image>().color = new Color( 1f, 1f, 1f, 0.5f );
		Child( off.transform, "Text", typeof( Text ) ).GetComponent<Text>().text = "Debug";
		RaiseOnClick( off, UserUI.eButtonUniquType.Debug_On );

		// Each name is both the button's name and the DebugMethodButton method bound to it, with
		// SelfNumber 0. Delegate.CreateDelegate throws if no such method exists.
		Buttons( canvas, "On", "GoFlag", "GoField", "GoBattle", "GoPad", "GoFont", "GoEffect", "GoSave", "GoLoad", "GoData", "GoItem", "GoWeather", "GoBeta", "GoEvent",
			"DebugButtonOnOff", "FPSOnOff", "FPSMode", "OnPremium", "OnMessage", "MessageAutoSkipOnOff", "NonMethod" );
		GameObject close = Child( Content( canvas, "On" ), "Close", typeof( Image ), typeof( Button ) );
		Child( close.transform, "Text", typeof( Text ) ).GetComponent<Text>().text = "Close";
		RaiseOnClick( close, UserUI.eButtonUniquType.Debug_Off );
		Buttons( canvas, "Field", "GoMap", "GoEnc", "MainPlayerCollOnOff", "EncountCanselOnOff", "FrontCollChangeDirCanselOnOff" );
		Buttons( canvas, "Battle", "GoEnemyAction", "GoState", "EffectSpeedOnOff", "DamageSpeedOnOff", "PlayerInvincible", "EnemyInvincible", "PlayerDeath", "EnemyDeath", "StateOnOff" );
		Buttons( canvas, "Beta", "HRP_Recovary", "HRP_EncountDisable", "HRP_Critical", "HRP_SkillReset", "HRP_SetBuf", "HRP_ResultAxcel" );
		Buttons( canvas, "State", "StatePlayerButton", "StateEnemyButton" );
		// The range is inclusive, so this makes 29 buttons, StateOn_0 to StateOn_28.
		Numbered( canvas, "State", "StateOn", 0, 28 );
		// Only flags 1, 2 and 37 get a button, one each.
		foreach( int n in new[] { 1, 2, 37 } ) {
			Numbered( canvas, "Flag", "ChangeFlag", n, n );
		}
		OriginalGameData ogd = SingletonMonoBehaviour<OriginalGameData>.Instance;
		// There is one button per row of mapData; its three rows give ChangeMap_0 to ChangeMap_2.
		Numbered( canvas, "Map", "ChangeMap", 0, ogd.mapData.GetLength( 0 ) - 1 );
		Numbered( canvas, "EnemyAction", "SetEnemyAction", 0, 4 );
		Numbered( canvas, "Effect", "OnEffect", 0, 2 );
		Numbered( canvas, "Save", "SaveButton", 0, DebugController.DEBUG_SAVE_FILE_COUNT - 1 );
		Numbered( canvas, "Load", "LoadButton", 0, DebugController.DEBUG_SAVE_FILE_COUNT - 1 );
		Numbered( canvas, "Weather", "ChangeWeather", 0, Enum.GetValues( typeof( eWeather ) ).Length - 1 );
		Numbered( canvas, "Data", "AddGold", 1000, 1000 );
		Numbered( canvas, "Data", "AddHeroPoint", 1, 1 );
		Numbered( canvas, "Data", "AddHeroPoint", 10, 10 );
		// Each character gets a text line plus four level buttons. SelfNumber packs the character
		// and the step as c*256+add: character 2 with -10 gives 502, and character 1 with +1 gives
		// 257. Only positive steps get a "+" label, since negative numbers already print their
		// sign.
		for( int c = 0; c < ogd.dataChara.Length; c++ ) {
			Transform chara = Child( Content( canvas, "Data" ), "Chara_" + c ).transform;
			Child( chara, "Text", typeof( Text ) ).GetComponent<Text>().text = "名前：" + ogd.charStr[ c, 0 ] + "\nLevel : " + ogd.dataChara[ c ][ 0 ];
			foreach( int add in new[] { 1, -1, 10, -10 } ) {
				DebugButton.Create( chara, "ChangeCharaLevel_" + ( c * 256 + add ), "ChangeCharaLevel", c * 256 + add, ( add > 0 ? "+" : "" ) + add );
			}
		}
		foreach( int n in new[] { 1, 10 } ) {
			Numbered( canvas, "Item", "ItemPlus", n, n );
			Numbered( canvas, "Item", "ItemMinus", n, n );
		}
		// These list components are added while the root is still inactive. The font list fills in
		// Awake, and the others fill in OnEnable, so all run on activation below.
		Content( canvas, "Item" ).gameObject.AddComponent<DebugScrollItem>();
		Content( canvas, "Font" ).gameObject.AddComponent<DebugScrollFont>();
		Content( canvas, "Enc" ).gameObject.AddComponent<DebugScrollEncount>();
		Content( canvas, "Event" ).gameObject.AddComponent<DebugScrollEvent>();

		root.SetActive( true );
		Object.DontDestroyOnLoad( root );
	}

	/// <summary>
	/// Returns null for "Off" or any unknown panel, because no Content exists there.
	/// </summary>
	static Transform Content( GameObject _canvas, string _panel ) {
		return _canvas.transform.Find( _panel + "/MainView/Viewport/Content" );
	}

	static void Buttons( GameObject _canvas, string _panel, params string[] _methods ) {
		foreach( string method in _methods ) {
			DebugButton.Create( Content( _canvas, _panel ), method, method, 0, method );
		}
	}

	/// <summary>
	/// Both bounds are inclusive, and _from greater than _to creates nothing. Names take the form
	/// method_n, which is the prefix DebugButton.Clear removes by.
	/// </summary>
	static void Numbered( GameObject _canvas, string _panel, string _method, int _from, int _to ) {
		for( int n = _from; n <= _to; n++ ) {
			DebugButton.Create( Content( _canvas, _panel ), _method + "_" + n, _method, n, _method + " " + n );
		}
	}

	static void RaiseOnClick( GameObject _button, UserUI.eButtonUniquType _type ) {
		// The UIManager instance is looked up on each click, not when the listener is added.
		_button.GetComponent<Button>().onClick.AddListener( () => SingletonMonoBehaviour<UIManager>.Instance.SetButtonEventUnique( _type ) );
	}

	static GameObject Child( Transform _parent, string _name, params Type[] _components ) {
		GameObject go = new GameObject( _name, _components );
		// SetParent keeps the world position by default, and new objects start at the origin.
		go.transform.SetParent( _parent );
		return go;
	}

	static void Keep( Component _c ) {
		Object.DontDestroyOnLoad( _c.gameObject );
	}

	/// <summary>
	/// A root object holding T, its serialized fields set before it wakes, as a scene loads it.
	/// </summary>
	static T Make<T>( string _name, params (string field, object value)[] _fields ) where T : Component {
		GameObject go = new GameObject( _name );
		// Being inactive, AddComponent does not run Awake yet, so the fields below are in place
		// before Awake runs at SetActive(true).
		go.SetActive( false );
		T c = go.AddComponent<T>();
		foreach( var f in _fields ) {
			Set( c, f.field, f.value );
		}
		go.SetActive( true );
		return c;
	}

	static void Set( object _target, string _field, object _value ) {
		// DeclaredOnly with a walk up BaseType finds private fields declared in base classes. The
		// most derived match wins, and MissingFieldException is thrown when no type in the chain
		// declares the field.
		for( Type t = _target.GetType(); t != null; t = t.BaseType ) {
			FieldInfo f = t.GetField( _field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
			if( f != null ) {
				f.SetValue( _target, _value );
				return;
			}
		}
		throw new MissingFieldException( _target.GetType().Name, _field );
	}
}
