using System.IO;
using UnityEngine;
using Xunit;

public class DataTests : WorldTest
{
	/// <summary>
	/// A character's buttons sit under a child named Chara_c of the Data panel, so Chara( 1, "Text"
	/// ) gives the path Chara_1/Text there.
	/// </summary>
	static string Chara( int _c, string _button ) {
		return Btn( "Data", "Chara_" + _c + "/" + _button );
	}

	[Fact]
	public void DataPanelAddsGoldHeroPointsAndLevels() {
		Open( "GoData" );
		Click( Btn( "Data", "AddGold_1000" ) );
		Assert.Equal( 1000, Data.UserGold );
		for( int i = 0; i < 3; i++ ) {
			Click( Btn( "Data", "AddHeroPoint_10" ) );
		}
		// Three steps of 10 and one of 1 would make 31, yet the test expects 30, so the last step
		// must not push the points past 30.
		Click( Btn( "Data", "AddHeroPoint_1" ) );
		Assert.Equal( 30, Data.HeroPoint );
		Click( Chara( 1, "ChangeCharaLevel_266" ) );
		Click( Chara( 1, "ChangeCharaLevel_255" ) );
		Assert.Equal( "名前：Bell\nLevel : 10", TextAt( Chara( 1, "Text" ) ) );
		Click( Chara( 1, "ChangeCharaLevel_246" ) );
		Assert.Equal( 1, Data.dataChara[ 1 ][ 0 ] );
		// Ten steps of 10 on character 0 must end at 99 and no higher, while character 1 stays at
		// the level set just above.
		for( int i = 0; i < 10; i++ ) {
			Click( Chara( 0, "ChangeCharaLevel_10" ) );
		}
		Assert.Equal( ( 99, 1 ), ( Data.dataChara[ 0 ][ 0 ], Data.dataChara[ 1 ][ 0 ] ) );
	}

	[Fact]
	public void ItemPanelChoosesACountAndAddsIt() {
		Open( "GoItem" );
		Click( Btn( "Item", "ItemPlus_10" ) );
		Assert.Equal( Menu.GetButtonColor( true ), ColorAt( Btn( "Item", "ItemPlus_10" ) ) );
		Click( Btn( "Item", "ItemButton_1" ) );
		Assert.Equal( "Ether : 10", TextAt( Btn( "Item", "ItemButton_1" ) ) );
		// Item 1 already holds 10; after ItemButton_-1 it holds 20 and the other three hold 10, so
		// -1 adds the chosen count to every item.
		Click( Btn( "Item", "ItemButton_-1" ) );
		Assert.Equal( new[] { 10, 20, 10, 10 }, Data.itemCount );
		// Minus 10 takes the chosen count from 10 to -10. The three clicks below take item 1 from
		// 20 to 10, then 0, then 0, so a count never drops below 0.
		Click( Btn( "Item", "ItemMinus_10" ) );
		Assert.Equal( -10, Menu.DebugItemLength );
		Click( Btn( "Item", "ItemButton_1" ) );
		Click( Btn( "Item", "ItemButton_1" ) );
		Click( Btn( "Item", "ItemButton_1" ) );
		Assert.Equal( 0, Data.itemCount[ 1 ] );
		// Plus 10 adds to the chosen count rather than replacing it: -10 + 10 gives 0.
		Click( Btn( "Item", "ItemPlus_10" ) );
		Assert.Equal( 0, Menu.DebugItemLength );
	}

	[Fact]
	public void SaveThenLoadFromTheTitleReadsTheSlotBack() {
		Open( "GoSave" );
		// Flag 33, the gold and item 2 are changed after the save, so loading the slot must bring
		// all three back.
		Ev.ms_EV_EF_ON( 33 );
		Click( Btn( "Save", "SaveButton_2" ) );
		Assert.Equal( Menu.GetButtonColor( true ), ColorAt( Btn( "Save", "SaveButton_2" ) ) );
		Assert.Equal( new Vector3( 3f, 4f, 0f ).ToString(), Data.PlayerPosition.ToString() );
		// Slot 2 is written as save3.txt, one past the slot number, in the save folder under Dir.
		Assert.True( File.Exists( Path.Combine( Dir, "save", "save3.txt" ) ) );
		Data.UserGold = 77;
		Data.AddItem( 2, 5 );
		Ev.ms_EV_EF_OFF( 33 );
		Host.LoadScene( "TitleScene" );
		Host.PressKey( KeyCode.Escape );
		Click( Btn( "On", "GoLoad" ) );
		// Slot 7 was never saved, and the gold is expected to stay at 77 after clicking it.
		Click( Btn( "Load", "LoadButton_7" ) );
		Assert.Equal( 77, Data.UserGold );
		Click( Btn( "Load", "LoadButton_2" ) );
		Assert.Equal( ( 0, 0, true ), ( Data.UserGold, Data.itemCount[ 2 ], Ev.CheckFlag( 33 ) ) );
		Host.RunSeconds( 0.2f );
		// After 0.2 seconds of frames, the loading manager is expected to have no work left.
		Assert.Equal( 0, SingletonMonoBehaviour<LoadingManager>.Instance.NowProcCount );

		Data.SaveGameData( true, 0, 11 );
		Data.SaveGameData( true, 11, 11 );
		// Both calls pass 11 as the last argument, and with save3.txt already there, the folder
		// must still hold exactly one file.
		Assert.Single( Directory.GetFiles( Path.Combine( Dir, "save" ) ) );
	}

	[Fact]
	public void LoadFromTheFieldClearsTheSceneAndGoesToTheTitle() {
		Open( "GoLoad" );
		Data.SaveGameData( true, 1, 11 );
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBgm( "bgm_field", -1f, -1f );
		SingletonMonoBehaviour<EffectManager>.Instance.CreateEffectDataList( 1, new Vector3(), false, 0, 0, false, true );
		SingletonMonoBehaviour<SceneChangeDataHold>.Instance.HoldData[ "map" ] = 1;
		// The manager is fetched before the load click, so the lookup after the click asks that
		// same object.
		CharacterManager chars = CharacterManager.Instance;
		Click( Btn( "Load", "LoadButton_0" ) );
		Assert.Null( SingletonMonoBehaviour<AudioManager>.Instance.NowBgm );
		Assert.Empty( SingletonMonoBehaviour<EffectManager>.Instance.Effects );
		Assert.Empty( SingletonMonoBehaviour<SceneChangeDataHold>.Instance.HoldData );
		Assert.Null( chars.GetCharCtrlClass( 0, 0 ) );
		Host.RunSeconds( 0.2f );
		TitleScene title = SingletonMonoBehaviour<SceneManager>.Instance.GetScene<TitleScene>( UserScene.eSceneKind.Title );
		Assert.Null( SingletonMonoBehaviour<SceneManager>.Instance.GetScene<FieldScene>( UserScene.eSceneKind.Field ) );
		// The title was asked once to set up after a load, with flag true; NowProcCount is 2 here,
		// not 0 as after a load from the title.
		Assert.Equal( ( 1, true ), ( title.LoadAfterInitCount, title.LoadAfterInitFlag ) );
		Assert.Equal( 2, SingletonMonoBehaviour<LoadingManager>.Instance.NowProcCount );
	}

	[Fact]
	public void OnPanelSwitches() {
		Open( "OnPremium", "OnMessage", "FPSOnOff", "MessageAutoSkipOnOff" );
		Assert.Equal( ( true, "広告消去 On", 1, true ), ( Data.SysAdsDel, TextAt( Btn( "On", "OnPremium" ) ), Data.dataUser[ 3 ], Menu.IsDebugMessageAutoSkip ) );
		Host.RunSeconds( 1.1f );
		// RunFrame steps 1/60 s by default, so after one second the counter has seen 60 frames and
		// shows FPS 60.0.
		Assert.Equal( "FPS 60.0", TextAt( "FPSManager/Text" ) );
		Open( "OnPremium", "FPSOnOff" );
		// Pressing both buttons again turns them off; one more frame passes before the FPS text is
		// expected to be inactive.
		Host.RunFrame();
		Assert.Equal( ( false, "広告消去 Off", false ), ( Data.SysAdsDel, TextAt( Btn( "On", "OnPremium" ) ), Active( "FPSManager/Text" ) ) );
	}

	[Fact]
	public void FieldAndBattleSwitchesFlipTheirFlags() {
		var switches = new ( string panel, string button, System.Func<bool> flag, string text )[] {
			( "Field", "MainPlayerCollOnOff", () => Menu.IsDebugMainPlayerColl, "プレイヤー衝突判定 Off" ),
			( "Field", "EncountCanselOnOff", () => Menu.IsDebugEncountCansel, "エンカウントなし" ),
			( "Battle", "EffectSpeedOnOff", () => Menu.IsDebugBattleSpeedEffect, "BattleSpeed エフェクト反映 On" ),
			( "Battle", "DamageSpeedOnOff", () => Menu.IsDebugBattleSpeedDamage, "BattleSpeed ダメージ数値反映 On" ),
			( "Battle", "PlayerInvincible", () => Menu.IsDebugPlayerInvincible, "味方無敵 On" ),
			( "Battle", "EnemyInvincible", () => Menu.IsDebugEnemyInvincible, "敵無敵 On" ),
			( "Battle", "PlayerDeath", () => Menu.IsDebugPlayerDeath, "味方一撃死 On" ),
			( "Battle", "EnemyDeath", () => Menu.IsDebugEnemyDeath, "敵一撃死 On" ),
			( "Battle", "StateOnOff", () => Menu.IsDebugViewState, "StateOnOff" ),
			( "State", "StatePlayerButton", () => Menu.IsDebugStatePlayer, "StatePlayerButton" ),
			( "State", "StateEnemyButton", () => Menu.IsDebugStateEnemy, "StateEnemyButton" ),
		};
		Open();
		foreach( var s in switches ) {
			// Each switch is reached from the On panel: Field through GoField, Battle through
			// GoBattle, and State through GoBattle and then GoState.
			Click( Btn( "On", s.panel == "Field" ? "GoField" : "GoBattle" ) );
			if( s.panel == "State" ) {
				Click( Btn( "Battle", "GoState" ) );
			}
			Click( Btn( s.panel, s.button ) );
			Assert.True( s.flag(), s.button );
			// The first click turns the flag on and sets the text and the selected colour; the
			// second click turns the flag off.
			Assert.Equal( s.text, TextAt( Btn( s.panel, s.button ) ) );
			Assert.Equal( Menu.GetButtonColor( true ), ColorAt( Btn( s.panel, s.button ) ) );
			Click( Btn( s.panel, s.button ) );
			Assert.False( s.flag(), s.button );
			// ChangeWindow returns the menu to the On panel, so the next switch starts from the
			// same place.
			Menu.ChangeWindow( "On", s.panel, "On" );
		}
	}
}
