using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UserLibrary;

public class DebugController : SingletonMonoBehaviour<DebugController>
{
	/// <summary>
	/// オン画面遷移ルート名.
	/// </summary>
	public const string ON_PATH		= "On";
	/// <summary>
	/// オフ画面遷移ルート名.
	/// </summary>
	public const string OFF_PATH	= "Off";
	/// <summary>
	/// フラグ画面遷移ルート名.
	/// </summary>
	public const string FLAG_PATH 	= "Flag";
	/// <summary>
	/// フィールド画面遷移ルート名.
	/// </summary>
	public const string FIELD_PATH	= "Field";
	/// <summary>
	/// バトル画面遷移ルート名.
	/// </summary>
	public const string BATTLE_PATH	= "Battle";
	/// <summary>
	/// マップ画面遷移ルート名.
	/// </summary>
	public const string MAP_PATH	= "Map";
	/// <summary>
	/// 敵アクション画面遷移ルート名.
	/// </summary>
	public const string ENEMY_ACTION_PATH	= "EnemyAction";
	/// <summary>
	/// 疑似コントローラ画面遷移ルート名.
	/// </summary>
	public const string PAD_PATH	= "Pad";
	/// <summary>
	/// エフェクト画面遷移ルート名.
	/// </summary>
	public const string EFFECT_PATH	= "Effect";
	/// <summary>
	/// フォント画面遷移ルート名.
	/// </summary>
	public const string FONT_PATH	= "Font";
	/// <summary>
	/// セーブ画面遷移ルート名.
	/// </summary>
	public const string SAVE_PATH 	= "Save";
	/// <summary>
	/// ロード画面遷移ルート名.
	/// </summary>
	public const string LOAD_PATH 	= "Load";
	/// <summary>
	/// データ画面遷移ルート名.
	/// </summary>
	public const string DATA_PATH 	= "Data";
	/// <summary>
	/// ステート効果画面遷移ルート名.
	/// </summary>
	public const string STATE_PATH	= "State";
	/// <summary>
	/// エンカウント画面遷移ルート名.
	/// </summary>
	public const string ENC_PATH	= "Enc";
	/// <summary>
	/// アイテム画面遷移ルート名.
	/// </summary>
	public const string ITEM_PATH	= "Item";
	/// <summary>
	/// 天気画面遷移ルート名.
	/// </summary>
	public const string WEATHER_PATH= "Weather";
	/// <summary>
	/// 体験版用画面遷移ルート名.
	/// </summary>
	public const string BETA_PATH	= "Beta";
	/// <summary>
	/// イベント画面遷移ルート名.
	/// </summary>
	public const string EVENT_PATH	= "Event";
	/// <summary>
	/// デバッグセーブファイル数
	/// </summary>
	public const int DEBUG_SAVE_FILE_COUNT = 10;

	[SerializeField] private GameObject DebugObject = null;
	[NonSerialized] public bool IsDebug = true;					// デバッグ処理をするか
	private bool IsRunInit = false;
	private bool IsDebugProc = false;			// デバッグ処理中か

	private string PathNow = ON_PATH;			// 現在のルート
	private string PathPrev = string.Empty;		// 1つ前のルート
	private string PathPrevBack = string.Empty;	// PrevのPrev

	/// <summary> 自キャラの移動判定を打ち消す</summary>
	[NonSerialized] public bool IsDebugMainPlayerColl = false;
	/// <summary> 敵アクションを強制上書きする</summary>
	[NonSerialized] public int DebugSetEnemyAction = -1;
	/// <summary> バトル進行速度のレート</summary>
	[NonSerialized] public float DebugBattleWaitRate;
	/// <summary> バトル進行速度</summary>
	[NonSerialized] public float DebugBattleSpeed = 1.0f;
	/// <summary> バトルエフェクト進行速度を反映させる</summary>
	[NonSerialized] public bool IsDebugBattleSpeedEffect = false;
	/// <summary> バトルダメージ進行速度を反映させる</summary>
	[NonSerialized] public bool IsDebugBattleSpeedDamage = false;
	/// <summary>EXPレート</summary>
	[NonSerialized] public float DebugGetExpRate = 1.0f;
	/// <summary>GOLDレート</summary>
	[NonSerialized] public float DebugGetGoldRate = 1.0f;

	/// <summary>エンカウント キャンセル</summary>
	[NonSerialized] public bool IsDebugEncountCansel = false;
	/// <summary>エンカウント 敵レベル低 最小</summary>
	[NonSerialized] public int DebugEncLowMin = 30;
	/// <summary>エンカウント 敵レベル低 最大</summary>
	[NonSerialized] public int DebugEncLowMax = 50;
	/// <summary>エンカウント 敵レベル中 最小</summary>
	[NonSerialized] public int DebugEncMiddleMin = 25;
	/// <summary>エンカウント 敵レベル中 最大</summary>
	[NonSerialized] public int DebugEncMiddleMax = 40;
	/// <summary>エンカウント 敵レベル高 最小</summary>
	[NonSerialized] public int DebugEncHighMin = 20;
	/// <summary>エンカウント 敵レベル高 最大</summary>
	[NonSerialized] public int DebugEncHighMax = 30;

	/// <summary>C メッセージ自動送りをするか</summary>
	[NonSerialized] public bool IsDebugMessageAutoSkip = false;

	/// <summary>アイテム 追加個数指定</summary>
	[NonSerialized] public int DebugItemLength = 0;

	/// <summary>バトル 味方無敵</summary>
	[NonSerialized] public bool IsDebugPlayerInvincible = false;
	/// <summary>バトル 敵無敵</summary>
	[NonSerialized] public bool IsDebugEnemyInvincible = false;

	/// <summary>バトル 味方一撃死</summary>
	[NonSerialized] public bool IsDebugPlayerDeath = false;
	/// <summary>バトル 敵一撃死</summary>
	[NonSerialized] public bool IsDebugEnemyDeath = false;

	/// <summary>バトル ステート操作</summary>
	[NonSerialized] public bool IsDebugStatePlayer = false;
	[NonSerialized] public bool IsDebugStateEnemy = false;

	/// <summary>バトル ステート表示</summary>
	[NonSerialized] public bool IsDebugViewState = false;

	/// <summary>テキスト マップ追加値</summary>
	[NonSerialized] public float DebugMapAdd = 0.0001f;


	void Awake(){
			CheckInstance();
			if (DebugObject != null) {
				DebugObject.gameObject.SetActive( true );
			}
	}

	void Start() {
		IsRunInit	= false;
		IsDebugProc	= false;
	}

	void Update() {

		if( !IsDebug ) {
			return;
		}

		// Panels are hidden on the first Update instead of in Awake or Start. That frame only
		// initialises, and input is not read until the next one.
		if( !IsRunInit ) {
			RunInit();
			return;
		}

		//オープン
		if( !IsDebugProc ) {
			// The menu opens only with Debug_On while closed. While open, Debug_Off takes priority
			// over Back in the same frame.
			if( SingletonMonoBehaviour<UIManager>.Instance.IsButtonEventUnique( UserUI.eButtonUniquType.Debug_On, false, false ) ) {
				DebugOn();
			}
		//デバッグ使用中
		} else {
			if( SingletonMonoBehaviour<UIManager>.Instance.IsButtonEventUnique( UserUI.eButtonUniquType.Debug_Off, false, false ) ) {
				DebugOff();
			} else
			if( SingletonMonoBehaviour<UIManager>.Instance.IsButtonEventUnique( UserUI.eButtonUniquType.Back, false, true ) ) {
				BackPage();
			}
		}
	}

	/// <summary>
	/// History is two levels deep. Going back from a depth-2 panel returns to its parent, and
	/// PathPrev becomes the root stored in PathPrevBack. PathPrevBack is not cleared, so repeated
	/// Back presses keep stepping through these stored paths.
	/// </summary>
	public void BackPage() {
		SetChildActive( false, PathNow );
		SetChildActive( true, PathPrev );
		PathNow = PathPrev;
		PathPrev = PathPrevBack;
	}

	/// <summary>
	/// Runs the init.
	/// </summary>
	private void RunInit() {

		IsRunInit	= true;
		IsDebugProc	= false;

		SetChildActive( false, ON_PATH );
		SetChildActive( false, FLAG_PATH );
		SetChildActive( false, FIELD_PATH );
		SetChildActive( false, MAP_PATH );
		SetChildActive( false, BATTLE_PATH );
		SetChildActive( false, ENEMY_ACTION_PATH );
		SetChildActive( false, PAD_PATH );
		SetChildActive( false, FONT_PATH );
		SetChildActive( false, SAVE_PATH );
		SetChildActive( false, LOAD_PATH );
		SetChildActive( false, DATA_PATH );
		SetChildActive( false, STATE_PATH );
		SetChildActive( false, ENC_PATH );
		SetChildActive( false, ITEM_PATH );
		SetChildActive( false, EFFECT_PATH );
		SetChildActive( false, WEATHER_PATH );
		SetChildActive( false, BETA_PATH );
		SetChildActive( false, EVENT_PATH );
	}

	/// <summary>
	/// デバッグ中か
	/// </summary>
	/// <returns></returns>
	public bool IsCheckDebugProc() {
		return IsDebugProc;
	}

	/// <summary>
	/// デバッグ開始時の処理
	/// </summary>
	private void DebugOn() {
		IsDebugProc = true;

		SetChildActive( false, OFF_PATH );
		SetChildActive( true, ON_PATH );

		PathNow = ON_PATH;
		// Opening the menu resets history to the root, so Back from the root stays there.
		PathPrev= ON_PATH;
		PathPrevBack = ON_PATH;
	}
	/// <summary>
	/// デバッグ終了時の処理
	/// </summary>
	public void DebugOff() {
		IsDebugProc = false;
		SetChildActive( true, OFF_PATH );
		SetChildActive( false, PathNow );
	}

	/// <summary>
	/// Find needs a direct child with this exact name under DebugObject. Every path constant must
	/// match a child name, or the call fails.
	/// </summary>
	private void SetChildActive( bool _isActive, string _path ) {
		DebugObject.transform.Find( _path ).gameObject.SetActive( _isActive );
	}

	public GameObject GetChild ( string _path ) {
		// Scrollable panels place their buttons under this fixed child path.
		return DebugObject.transform.Find( _path +"/MainView/Viewport/Content" ).gameObject;
	}

	/// <summary>
	/// 次のルート
	/// </summary>
	/// <param name="_change">変更ルート</param>
	/// <param name="_now">現在のルート</param>
	/// <param name="_prev">一つ前のルート</param>
	public void ChangeWindow( string _change, string _now, string _prev  ) {
		SetChildActive( true, _change );
		SetChildActive( false, _now );

		PathNow = _change;
		PathPrev = _now;
		PathPrevBack = _prev;
	}

	/// <summary>
	/// ボタンの色
	/// </summary>
	/// <returns>The button color.</returns>
	/// <param name="_isActive">If set to <c>true</c> active.</param>
	public Color GetButtonColor( bool _isActive ) {
		if( _isActive ) {
			// Red marks the on state and blue the off state. Both use 0.6 alpha.
			return new Color( 1.0f, 0.4f, 0.4f, 0.6f );
		} else {
			return new Color( 0.4f, 0.4f, 1.0f, 0.6f );
		}
	}

	/// <summary>
	/// オフボタンのアルファ値設定
	/// </summary>
	/// <param name="_alpha">Alpha.</param>
	private void SetButtonAlpha( float _alpha ) {
		Image image = DebugObject.transform.Find( "Off/Debug" ).gameObject.GetComponent<Image>();
		Color imgColor = image.color;
		imgColor.a = _alpha;
		image.color = imgColor;

		Text text = DebugObject.transform.Find( "Off/Debug/Text" ).gameObject.GetComponent<Text>();
		Color txtColor = text.color;
		// Text alpha is twice the image alpha: 0.01 gives 0.02 when hidden, and 0.5 gives 1.0 when
		// shown.
		txtColor.a = _alpha * 2;
		text.color = txtColor;
	}

	/// <summary>
	/// オフボタン非表示
	/// </summary>
	public void OffButtonHide()
	{
		// A small non-zero alpha leaves the button almost invisible while its Image still receives
		// clicks.
		SetButtonAlpha( 0.01f );
	}
	/// <summary>
	/// オフボタン表示
	/// </summary>
	public void OffButtonShow()
	{
		SetButtonAlpha( 0.5f );
	}
}
