/*
 * Runs the buttons of the in-game debug menu. Most public methods act on one button, and
 * SelfNumber (set per button, or assigned by GoEnemyAction) chooses the flag, slot, list row, map,
 * item or amount that handler uses. Toggle handlers flip IsToggle, recolor the button through
 * DebugController.GetButtonColor and usually copy the new state into a public field of the
 * DebugController singleton. Page handlers call DebugController.ChangeWindow so that its BackPage
 * can step back through the menus. The remaining handlers call game singletons directly, and
 * several of them return early when the scene they need is not loaded.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using AssetBundles;
using UserLibrary;

public class DebugMethodButton : MonoBehaviour
{
	/// <summary>
	/// Backing field for SelfText, filled on first use.
	/// </summary>
	private Text selfText;
	private Text SelfText {
		get {
			if( selfText == null ) {
				// Lazy lookup: the first Text on this object or its children is fetched once and
				// reused by every later SetText call.
				selfText = GetComponentInChildren<Text>();
			}
			return selfText;
		}

	}

	/// <summary>
	/// Public so list-building code can preset it. Handlers read it after OnToggle, so it already
	/// holds the new state.
	/// </summary>
	[NonSerialized] public bool IsToggle = false;

	/// <summary>
	/// Meaning depends on the handler: a flag number, map row, list row, save slot offset, gold or
	/// point amount, effect or weather id, or a packed character/level value (see
	/// ChangeCharaLevel).
	/// </summary>
	public int SelfNumber = 0;

	void SetText( string _text ) {
		SelfText.text = _text;
	}

	/// <summary>
	/// Ons the toggle.
	/// </summary>
	void OnToggle() {
		// XOR with true flips the flag. The button is then painted with the DebugController
		// colour: reddish when on, bluish when off.
		IsToggle ^= true;
		gameObject.GetComponent<Image>().color = SingletonMonoBehaviour<DebugController>.Instance.GetButtonColor( IsToggle );
	}

	void ChangeColor( DebugMethodButton _button ) {
		// Repaints another button from its own IsToggle, so freshly renumbered buttons show their
		// current state.
		_button.gameObject.GetComponent<Image>().color = SingletonMonoBehaviour<DebugController>.Instance.GetButtonColor( _button.IsToggle );
	}

	/// <summary>
	/// 何もしない
	/// </summary>
	public void NonMethod() {
		;
	}

	/// <summary>
	/// デバッグ開始用ボタン表示
	/// </summary>
	public void DebugButtonOnOff() {

		OnToggle();

		// When toggled on, the Off button fades to alpha 0.01, with its text at 0.02 because
		// SetButtonAlpha doubles the text alpha. When toggled off, it returns to 0.5 (text 1.0).
		if( IsToggle ) {
			SingletonMonoBehaviour<DebugController>.Instance.OffButtonHide();
			SetText( "デバッグボタン Off" );
		} else {
			SingletonMonoBehaviour<DebugController>.Instance.OffButtonShow();
			SetText( "デバッグボタン On" );
		}
	}

	/// <summary>
	/// FPS表示切り替え
	/// </summary>
	public void FPSOnOff() {
		OnToggle();
		SingletonMonoBehaviour<FPSManager>.Instance.IsFpsShow = IsToggle;
		if( IsToggle ) {
			SetText( "FPS On" );
		} else {
			SetText( "FPS Off" );
		}
	}

	public void FPSMode() {
		// Cycles the locale language rather than anything frame-related. Example with 3 languages
		// and the current index 2: 2+1 = 3 reaches the length, so it wraps to 0.
		var lma = SingletonMonoBehaviour<LocaleManager>.Instance;
		var before_lang = lma.m_now_language;
		var next_lang_num = (int)before_lang;
		var max_lang_num = lma.LocaleSetting.GetLocaleLanguageLength();
		next_lang_num++;
		if ( next_lang_num >= max_lang_num ) {
			next_lang_num = 0;
		}
		var next_lang = (eLocaleLanguage)next_lang_num;
		lma.SetLocaleLanguage( next_lang, true, true );

		// Reads the language back from the manager after setting it, so the label shows what was
		// actually applied.
		var now_lang = lma.m_now_language;
		SetText( string.Format( "言語：{0}", now_lang.GetName() ) );

	}

	/// <summary>
	/// フラグ画面へ
	/// </summary>
	public void GoFlag() {
		// Arguments are (target, page being hidden, page before that). From a top-level page,
		// BackPage returns to On, and because PathPrevBack is also On, a second Back stays on On.
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.FLAG_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// フィールド画面へ
	/// </summary>
	public void GoField() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.FIELD_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// バトル画面へ
	/// </summary>
	public void GoBattle() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.BATTLE_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// 疑似コントローラ画面へ
	/// </summary>
	public void GoPad() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.PAD_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// フォント画面へ
	/// </summary>
	public void GoFont() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.FONT_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// エフェクト画面へ
	/// </summary>
	public void GoEffect() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.EFFECT_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// セーブ画面へ
	/// </summary>
	public void GoSave() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.SAVE_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// ロード画面へ
	/// </summary>
	public void GoLoad() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.LOAD_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// データ画面へ
	/// </summary>
	public void GoData() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.DATA_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// エンカウント画面へ
	/// </summary>
	public void GoEnc() {
		// Second-level page: it hides Field, not On. Trace: Now=Enc, Prev=Field, PrevBack=On. Back
		// shows Field with Prev=On, and a second Back shows On.
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.ENC_PATH, DebugController.FIELD_PATH, DebugController.ON_PATH );
	}
	/// <summary>
	/// アイテム画面へ
	/// </summary>
	public void GoItem() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.ITEM_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}

	/// <summary>
	/// 生天気画面へ
	/// </summary>
	public void GoWeather() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.WEATHER_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}

	/// <summary>
	/// 体験版用画面へ
	/// </summary>
	public void GoBeta() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.BETA_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}

	public void GoEvent() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.EVENT_PATH, DebugController.ON_PATH, DebugController.ON_PATH );
	}

	/// <summary>
	/// 広告消去ON/OFF
	/// </summary>
	public void OnPremium() {
		OnToggle();
		// Copies the toggle into OriginalGameData.SysAdsDel. A new button starts off, whatever the
		// stored value is.
		SingletonMonoBehaviour<OriginalGameData>.Instance.SysAdsDel = IsToggle;
		if( IsToggle ) {
			SetText( "広告消去 On" );
		} else {
			SetText( "広告消去 Off" );
		}
	}

	/// <summary>
	/// セリフ表示を可にする
	/// </summary>
	public void OnMessage() {
		OriginalGameData ogd = SingletonMonoBehaviour<OriginalGameData>.Instance;
		// Writes 1 into element 3 of dataUser without toggling or relabelling, so repeated presses
		// change nothing further.
		ogd.dataUser[ 3 ] = 1;
	}

	/// <summary>
	/// フラグON OFF
	/// </summary>
	public void ChangeFlag() {
		OnToggle();

		// Only the button's own IsToggle decides ON or OFF for flag SelfNumber. Unless IsToggle
		// was preset, the first press always calls ON.
		if( IsToggle ) {
			SingletonMonoBehaviour<UserLibrary.GEvent>.Instance.ms_EV_EF_ON( SelfNumber );
		} else {
			SingletonMonoBehaviour<UserLibrary.GEvent>.Instance.ms_EV_EF_OFF( SelfNumber );
		}
	}

	/// <summary>
	/// 衝突判定スキップON OFF
	/// </summary>
	public void MainPlayerCollOnOff() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugMainPlayerColl = IsToggle;
		if( IsToggle ) {
			SetText( "プレイヤー衝突判定 Off" );
		} else {
			SetText( "プレイヤー衝突判定 On" );
		}
	}

	/// <summary>
	/// マップ画面へ
	/// </summary>
	public void GoMap() {
		// Second-level page under Field, like GoEnc.
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.MAP_PATH, DebugController.FIELD_PATH, DebugController.ON_PATH );
	}

	/// <summary>
	/// エンカウントON OFF
	/// </summary>
	public void EncountCanselOnOff() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugEncountCansel = IsToggle;
		if( IsToggle ) {
			SetText( "エンカウントなし" );
		} else {
			SetText( "エンカウントあり" );
		}
	}
	/// <summary>
	/// 先行衝突時もキャラ方向を変えない
	/// </summary>
	public void FrontCollChangeDirCanselOnOff() {
	}

	/// <summary>
	/// メッセージ 自動送りON OFF
	/// </summary>
	public void MessageAutoSkipOnOff() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugMessageAutoSkip = IsToggle;
		if( IsToggle ) {
			SetText( "メッセージ AutoSkip On" );
		} else {
			SetText( "メッセージ AutoSkip Off" );
		}
	}

	/// <summary>
	/// マップ変更
	/// </summary>
	public void ChangeMap() {

		// One-shot: this method only ever sets IsToggle to true, so every later press on the same
		// button returns here.
		if( IsToggle ) {
			return;
		}
		OnToggle();

		// Field eventers are deleted before the map change, so none of them carry over to the new
		// map.
		SingletonMonoBehaviour<UserLibrary.GEvent>.Instance.DeleteAllEventer( UserScene.eSceneKind.Field );

		OriginalGameData ogd = SingletonMonoBehaviour<OriginalGameData>.Instance;

		// Columns 1 to 3 of mapData row SelfNumber are passed along with the row index itself.
		SingletonMonoBehaviour<SceneManager>.Instance.GetScene<FieldScene>( UserScene.eSceneKind.Field ).SetMapChange(
			SelfNumber, ogd.mapData[SelfNumber,1], ogd.mapData[SelfNumber,2], ogd.mapData[SelfNumber,3] );
	}

	/// <summary>
	/// 敵アクション画面へ遷移
	/// </summary>
	public void GoEnemyAction() {
		// Opens the page first, because GetChild looks up EnemyAction/MainView/Viewport/Content
		// under the debug root.
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.ENEMY_ACTION_PATH, DebugController.BATTLE_PATH, DebugController.ON_PATH );

		GameObject content = SingletonMonoBehaviour<DebugController>.Instance.GetChild( DebugController.ENEMY_ACTION_PATH );

		DebugMethodButton[] buttons = content.GetComponentsInChildren< DebugMethodButton >();
		int length = buttons.Length;
		for( int i = 0; i < length; i++ ) {
			// Buttons are numbered 0..n-1 in hierarchy order and labelled from 1. Example: the
			// third button gets SelfNumber 2 and the label suffix 3.
			buttons[ i ].SelfNumber = i;
			buttons[ i ].SetText( "敵アクション指定："+ (i+1)  );
			ChangeColor( buttons[ i ] );
		}
	}

	/// <summary>
	/// エフェクト進行速度を反映をON OFF
	/// </summary>
	public void EffectSpeedOnOff() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugBattleSpeedEffect = IsToggle;
		if( IsToggle ) {
			SetText( "BattleSpeed エフェクト反映 On" );
		} else {
			SetText( "BattleSpeed エフェクト反映 Off" );
		}
	}
	/// <summary>
	/// ダメージ処理の進行速度を反映をON OFF
	/// </summary>
	public void DamageSpeedOnOff() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugBattleSpeedDamage = IsToggle;
		if( IsToggle ) {
			SetText( "BattleSpeed ダメージ数値反映 On" );
		} else {
			SetText( "BattleSpeed ダメージ数値反映 Off" );
		}
	}

	/// <summary>
	/// 味方無敵 ON OFF
	/// </summary>
	public void PlayerInvincible() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugPlayerInvincible = IsToggle;
		if( IsToggle ) {
			SetText( "味方無敵 On" );
		} else {
			SetText( "味方無敵 Off" );
		}
	}

	/// <summary>
	/// 敵無敵 ON OFF
	/// </summary>
	public void EnemyInvincible() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugEnemyInvincible = IsToggle;
		if( IsToggle ) {
			SetText( "敵無敵 On" );
		} else {
			SetText( "敵無敵 Off" );
		}
	}

	/// <summary>
	/// 味方一撃死 ON OFF
	/// </summary>
	public void PlayerDeath() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugPlayerDeath = IsToggle;
		if( IsToggle ) {
			SetText( "味方一撃死 On" );
		} else {
			SetText( "味方一撃死 Off" );
		}
	}

	/// <summary>
	/// 敵一撃死 ON OFF
	/// </summary>
	public void EnemyDeath() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugEnemyDeath = IsToggle;
		if( IsToggle ) {
			SetText( "敵一撃死 On" );
		} else {
			SetText( "敵一撃死 Off" );
		}
	}

	/// <summary>
	/// ステート 調整画面へ遷移
	/// </summary>
	public void GoState() {
		SingletonMonoBehaviour<DebugController>.Instance.ChangeWindow( DebugController.STATE_PATH, DebugController.BATTLE_PATH, DebugController.ON_PATH );
	}

	/// <summary>
	/// ステート表示 ON OFF
	/// </summary>
	public void StateOnOff() {
		OnToggle();
		// Toggles the state display flag without changing the label.
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugViewState = IsToggle;
	}

	/// <summary>
	/// エネミーアクション指定
	/// </summary>
	public void SetEnemyAction() {

		OnToggle();

		// Turning a button on overwrites any earlier choice. Turning it off clears to -1 only if
		// the slot still holds this button's number, so switching off an older button keeps a
		// newer choice.
		if( IsToggle ) {
			SingletonMonoBehaviour<DebugController>.Instance.DebugSetEnemyAction = SelfNumber;
		} else if( SingletonMonoBehaviour<DebugController>.Instance.DebugSetEnemyAction == SelfNumber ) {
			SingletonMonoBehaviour<DebugController>.Instance.DebugSetEnemyAction = -1;
		}
	}

	/// <summary>
	/// フォント変更
	/// </summary>
	public void SetFontButton() {

		DebugScrollFont scroll = transform.parent.GetComponent<DebugScrollFont>();
		// Pressing the already-selected font does nothing, which skips the reload below.
		if( scroll.NowSelectID == SelfNumber ) {
			return;
		}

		scroll.NowSelectID = SelfNumber;
		gameObject.GetComponent<Image>().color = SingletonMonoBehaviour<DebugController>.Instance.GetButtonColor( true );

		// The font file name comes from the button's own label under Resources/Fonts.
		Font setFont = (Font)Resources.Load( "Fonts/"+ gameObject.GetComponentInChildren<Text>().text );
		// FindObjectsOfTypeAll also returns inactive Text objects, so hidden UI gets the font too.
		Text[] texts = Resources.FindObjectsOfTypeAll( typeof( Text ) ) as Text[];
		foreach( Text txt in texts ) {
			txt.font = setFont;
		}
	}

	/// <summary>
	/// データセーブ
	/// </summary>
	public void SaveButton() {
		// Marks the slot as used but never unmarks it, because a second press keeps it on.
		if( !IsToggle ) {
			OnToggle();
		}
		SingletonMonoBehaviour<OriginalGameData>.Instance.MainPlayerPositionSave();
		// Slot numbers start at 1: SelfNumber 0 writes slot 1. The count passed is
		// DEBUG_SAVE_FILE_COUNT + 1, which is 11.
		SingletonMonoBehaviour<OriginalGameData>.Instance.SaveGameData( true, (1+SelfNumber), DebugController.DEBUG_SAVE_FILE_COUNT +1 );
	}

	/// <summary>
	/// データロード
	/// </summary>
	public void LoadButton() {

		// Calls SaveGameData with false as its first argument, using the same slot and count as
		// SaveButton.
		SingletonMonoBehaviour<OriginalGameData>.Instance.SaveGameData( false, (1+SelfNumber), DebugController.DEBUG_SAVE_FILE_COUNT +1 );
		SceneManager scenemgr = SingletonMonoBehaviour<SceneManager>.Instance;
		TitleScene title = scenemgr.GetScene<TitleScene>( UserScene.eSceneKind.Title );
		// On the title screen, nothing more is needed. Anywhere else, audio, effects, held scene
		// data and characters are cleared before returning to the title.
		if( title != null ) {
			return;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.StopBgm();
		SingletonMonoBehaviour<EffectManager>.Instance.DataClear();
		SingletonMonoBehaviour<SceneChangeDataHold>.Instance.AllDataClear();
		// CharacterManager is reached through its own Instance and may be absent, so it is
		// checked.
		if(CharacterManager.Instance != null) CharacterManager.Instance.DataClear();
		StartCoroutine( LoadButtonBackTitle() );
	}
	IEnumerator LoadButtonBackTitle() {

		// Steps the scene-change enumerator by hand and passes each yielded value through, so this
		// coroutine waits exactly as long as the change does.
		var sceneChange = SingletonMonoBehaviour<SceneChangeManager>.Instance.ChangeSceneAsync( eSceneName.TitleScene );
		while( sceneChange.MoveNext() ) {
			yield return sceneChange.Current;
		}
		// Each stage reports progress to LoadingManager by bumping NowProcCount, once after the
		// scene change and once after the title registers.
		SingletonMonoBehaviour<LoadingManager>.Instance.NowProcCount++;

		yield return -1;

		var title = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<TitleScene>( UserScene.eSceneKind.Title );
		// Polls once per frame until the TitleScene is registered with SceneManager, because it
		// may appear after the async change has finished.
		while( title == null ) {
			yield return -1;
			title = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<TitleScene>( UserScene.eSceneKind.Title );
		}
		SingletonMonoBehaviour<LoadingManager>.Instance.NowProcCount++;
		yield return -1;

		// Only called once the title object exists.
		title.LoadAfterInitSetting( true );
	}

	/// <summary>
	/// 資金追加
	/// </summary>
	public void AddGold() {
		// Adds SelfNumber with no bounds, so a negative SelfNumber lowers the gold.
		SingletonMonoBehaviour<OriginalGameData>.Instance.UserGold += SelfNumber;
	}
	/// <summary>
	/// アドバイス購入用アイテム追加
	/// </summary>
	public void AddHeroPoint() {
		SingletonMonoBehaviour<OriginalGameData>.Instance.HeroPoint += SelfNumber;
		// Only an upper cap of 30 is applied. A negative SelfNumber can still lower the value
		// below 0.
		if( SingletonMonoBehaviour<OriginalGameData>.Instance.HeroPoint > 30 ) {
			SingletonMonoBehaviour<OriginalGameData>.Instance.HeroPoint = 30;
		}
	}

	/// <summary>
	/// キャラレベル加算
	/// </summary>
	public void ChangeCharaLevel() {
		// SelfNumber packs the character index in the high bits (times 256) and a signed level
		// change in the low part. The +10 lets changes down to -10 round to the right index.
		// Example: 2*256-5 = 507 gives (517>>8) = 2 and add = 507-512 = -5. 2*256+5 = 517 gives
		// index 2 and add 5.
		int no = ( SelfNumber + 10 ) >> 8;
		int add = SelfNumber - ( no << 8 );

		OriginalGameData ogd = SingletonMonoBehaviour<OriginalGameData>.Instance;
		// The level is kept within 1..99 after the addition.
		ogd.dataChara[ no][ 0 ] =  Mathf.Clamp( ogd.dataChara[ no ][ 0 ] + add, 1, 99 );
		string str = "名前："+ ogd.charStr[ no, 0 ]
					+ "\n"+ "Level : " + ogd.dataChara[ no ][ 0 ].ToString( );
		// Relabels the sibling named Text, which sits under this button's parent.
		transform.parent.Find( "Text" ).gameObject.GetComponent<Text>().text = str;
	}

	/// <summary>
	/// ステート 味方用ボタン
	/// </summary>
	public void StatePlayerButton() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugStatePlayer = IsToggle;
	}
	/// <summary>
	/// ステート 敵用ボタン
	/// </summary>
	public void StateEnemyButton() {
		OnToggle();
		SingletonMonoBehaviour<DebugController>.Instance.IsDebugStateEnemy = IsToggle;
	}

	public void StateOn() {

		BattleScene battlescene = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<BattleScene>( UserScene.eSceneKind.Battle );
		if( battlescene == null ) {
			return;
		}

		OriginalGameData ogd = SingletonMonoBehaviour<OriginalGameData>.Instance;
		// pt 0 is the player side and pt 1 the enemy side. Each side is skipped unless its
		// StatePlayerButton or StateEnemyButton toggle is on.
		for( int pt = 0; pt < 2; pt++ ) {

			if( pt == 0 ) {
				if( !SingletonMonoBehaviour<DebugController>.Instance.IsDebugStatePlayer ) {
					continue;
				}
			} else {
				if( !SingletonMonoBehaviour<DebugController>.Instance.IsDebugStateEnemy ) {
					continue;
				}
			}

			if( SelfNumber < OriginalGameData.STATE_COUNT ) {
				int type = ogd.GetHitState( SelfNumber, -1 );
				// Rows 2 and 9 always show icon type 3, whatever GetHitState returned.
				switch( SelfNumber ) {
					case 2:		 type = 3; break;
					case 9:		 type = 3; break;
					default:    break;
				}
				// A zero entry means no icon exists yet, so an icon is added; otherwise the
				// existing one is replaced.
				if( ogd.btST[ pt ][ SelfNumber ] == 0 ) {
					battlescene.AddStateIcon( pt, SelfNumber, type );
				} else {
					battlescene.OverrideStateIcon( pt, SelfNumber, type );
				}
				// Stores the raw GetHitState value, not the icon type overridden above.
				ogd.btST[ pt ][ SelfNumber ] = ogd.GetHitState( SelfNumber, -1 );
			}
			if( SelfNumber >= 19 ) {
				// Rows from 19 up drive btBF. Offsets 0..4 give +3 on entries 0..4, and offsets
				// 5..9 give -3 on the same entries. Example: 26 gives offset 7, which becomes
				// entry 2 with -3.
				int no = SelfNumber - 19;
				int upDown = 3;
				if( no > 4 ) {
					no -= 5;
					upDown = -3;
				}
				// An opposite-signed value is cancelled to 0 and its icon removed instead of
				// flipped. A second press then applies the new sign.
				if( ( ogd.btBF[ pt ][ no ] > 0 && upDown < 0 ) || ( ogd.btBF[ pt ][ no ] < 0 && upDown > 0 ) ) {
					ogd.btBF[ pt ][ no ] = 0;
					battlescene.RemoveStateIcon( pt, no + 19 );
				} else {
					if( ogd.btBF[ pt ][ no ] == 0 ) {
						battlescene.AddStateIcon( pt, no + 19, upDown );
					} else {
						battlescene.OverrideStateIcon( pt, no + 19, upDown );
					}
					ogd.btBF[ pt ][ no ] = upDown;
				}
			}
		}
	}

	/// <summary>
	/// エンカウント テスト実行
	/// </summary>
	public void RunEncount() {

		FieldScene field = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<FieldScene>( UserScene.eSceneKind.Field );
		// Enables encounters on the field and clears IsPlayerStopEvent, so the player can move
		// while the selected table is in effect.
		field.SetEncount( true, false );

		var encTbl = field.EncParent.GetComponentInChildren<EncountTable>();

		SingletonMonoBehaviour<UserLibrary.GEvent>.Instance.IsPlayerStopEvent = false;

		DebugScrollEncount encScroll = transform.parent.GetComponentInChildren<DebugScrollEncount>();
		// The row's key and table name come from the DebugScrollEncount list, at the same index as
		// this button.
		SingletonMonoBehaviour<OriginalGameData>.Instance.SetTableData( encTbl.TableDic[ encScroll.KeyList[ SelfNumber ] ][ encScroll.TableList[ SelfNumber ] ] );
	}

	/// <summary>
	/// アイテム追加
	/// </summary>
	public void ItemButton() {

		OnToggle();
		OriginalGameData ogd = SingletonMonoBehaviour<OriginalGameData>.Instance;
		DebugScrollItem scr = transform.parent.gameObject.GetComponent<DebugScrollItem>();

		// SelfNumber -1 is the add-to-all button: every item index 0..length-1 gets the amount,
		// and no label is refreshed.
		if( SelfNumber != -1 ) {
			// The amount is DebugItemLength, set by ItemPlus or ItemMinus. It is 0 when neither is
			// on, so the call then adds nothing.
			ogd.AddItem( SelfNumber, SingletonMonoBehaviour<DebugController>.Instance.DebugItemLength );
			scr.SetButtonText( SelfNumber, gameObject );
		} else {
			int add = SingletonMonoBehaviour<DebugController>.Instance.DebugItemLength;
			int length = ogd.GetItemArrayLength();
			for( int i = 0; i < length; i++ ) {
				ogd.AddItem( i, add );
			}
		}
	}

	/// <summary>
	/// アイテム個数追加を不算
	/// </summary>
	public void ItemPlus() {
		OnToggle();
		if( IsToggle ) {
			// While on, the amount is SelfNumber; turning it off resets it to 0. Another amount
			// button pressed later overwrites it.
			SingletonMonoBehaviour<DebugController>.Instance.DebugItemLength = SelfNumber;
		} else {
			SingletonMonoBehaviour<DebugController>.Instance.DebugItemLength = 0;
		}
	}
	/// <summary>
	/// アイテム個数減算を追加
	/// </summary>
	public void ItemMinus() {
		OnToggle();
		if( IsToggle ) {
			// Stores the negated amount. Example: SelfNumber 5 gives -5 per ItemButton press.
			SingletonMonoBehaviour<DebugController>.Instance.DebugItemLength = SelfNumber *-1;
		} else {
			SingletonMonoBehaviour<DebugController>.Instance.DebugItemLength = 0;
		}
	}

	/// <summary>
	/// エフェクト再生
	/// </summary>
	public void OnEffect() {

		FieldScene field = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<FieldScene>( UserScene.eSceneKind.Field );
		BattleScene battle = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<BattleScene>( UserScene.eSceneKind.Battle );
		// An effect needs a field or battle scene.
		if( field == null  &&  battle == null ) {
			return;
		}

		// Spawns at the world point under the centre of the main camera's viewport. The battle
		// flag is true only while a battle scene is loaded.
		int id = SingletonMonoBehaviour<EffectManager>.Instance.CreateEffectDataList( SelfNumber, Camera.main.ViewportToWorldPoint( new Vector2( 0.5f, 0.5f) ), false, 0, 0, battle != null, true );
		SingletonMonoBehaviour<EffectManager>.Instance.PlayWaitingAnimetion( id );
	}

	/// <summary>
	/// 生天気変更
	/// </summary>
	public void ChangeWeather() {

		// SelfNumber is cast straight to eWeather, so button numbers must match its values.
		SingletonMonoBehaviour<UIManager>.Instance.GetUI<WeatherController>( UserUI.eUIKind.Canvas_Weather ).SetWeather( (eWeather)SelfNumber );
	}

	/// <summary>
	/// HPを100%回復させる
	/// </summary>
	public void HRP_Recovary() {

	}

	/// <summary>
	/// エンカウントをしなくする
	/// </summary>
	public void HRP_EncountDisable() {

	}

	/// <summary>
	/// 次の攻撃を必ずクリティカルにする
	/// </summary>
	public void HRP_Critical() {

		// Skipped outside battle, as are the other battle helpers below.
		BattleScene battle = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<BattleScene>( UserScene.eSceneKind.Battle );
		if( battle == null ) {
			return;
		}

		battle.HRP_NextCritical();
	}
	/// <summary>
	/// スキルのCTを0にする
	/// </summary>
	public void HRP_SkillReset() {
		BattleScene battle = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<BattleScene>( UserScene.eSceneKind.Battle );
		if( battle == null ) {
			return;
		}
		battle.HRP_SkillCTReset();
	}
	/// <summary>
	/// 指定したバフをセットする
	/// </summary>
	public void HRP_SetBuf() {

		BattleScene battle = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<BattleScene>( UserScene.eSceneKind.Battle );
		if( battle == null ) {
			return;
		}
		battle.HRP_AddBuff();
	}
	/// <summary>
	/// 勝敗結果を表示させて勝利する
	/// </summary>
	public void HRP_ResultAxcel() {

	}

	/// <summary>
	/// イベント指定
	/// </summary>
	public void SetEvent() {

		DebugScrollEvent scr = transform.parent.gameObject.GetComponent<DebugScrollEvent>();

		FieldScene field = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<FieldScene>( UserScene.eSceneKind.Field );
		// Field takes priority: when a field scene is loaded, the event is attached there even if
		// a battle scene also exists.
		if( field != null ) {
			SingletonMonoBehaviour<UserLibrary.GEvent>.Instance.SetEventer( "ev_debug", scr.EventNameList[ SelfNumber ], UserScene.eSceneKind.Field );
			// Returns to the previous debug page after the event is set.
			SingletonMonoBehaviour<DebugController>.Instance.BackPage();
			return;
		}
		BattleScene battle = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<BattleScene>( UserScene.eSceneKind.Battle );
		if( battle != null ) {
			SingletonMonoBehaviour<UserLibrary.GEvent>.Instance.SetEventer( "ev_debug", scr.EventNameList[ SelfNumber ], UserScene.eSceneKind.Battle );
			SingletonMonoBehaviour<DebugController>.Instance.BackPage();
			return;
		}
	}
}
