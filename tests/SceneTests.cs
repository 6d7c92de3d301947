/*
 * Drives the debug menu's field, battle, effect, weather, beta and font panels, then checks what
 * the scene objects, data and managers recorded. Scenes gives access to the Field and Battle
 * scenes. Several tests click a button before and after Host.LoadScene to check that it acts only
 * in the right scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneTests : WorldTest
{
	static SceneManager Scenes { get { return SingletonMonoBehaviour<SceneManager>.Instance; } }
	/// <summary>
	/// Both properties look up the scene from the scene manager on every read, so each read
	/// reflects the scenes that are loaded at that moment.
	/// </summary>
	static FieldScene Field { get { return Scenes.GetScene<FieldScene>( UserScene.eSceneKind.Field ); } }
	static BattleScene Battle { get { return Scenes.GetScene<BattleScene>( UserScene.eSceneKind.Battle ); } }

	[Fact]
	public void MapChangeDeletesFieldEventsAndIsAskedOnce() {
		// Slot 0 gets a field event and slot 3 a battle event before the map change.
		Start( "ev_debug", "message" );
		Ev.SetEventer( "ev_debug", "flag", UserScene.eSceneKind.Battle );
		Open( "GoField" );
		Click( Btn( "Field", "GoMap" ) );
		Click( Btn( "Map", "ChangeMap_1" ) );
		// A second click on the same map is expected to add no further entry to MapChanges.
		Click( Btn( "Map", "ChangeMap_1" ) );
		Assert.Equal( new[] { "map 1 at (4, 20) dir 0" }, Field.MapChanges );
		// The map change is expected to delete the field event and keep the battle event in slot
		// 3.
		Assert.Equal( ( false, "flag" ), ( Ev.IsPlayingEventer( "ev_debug", "message" ), Ev.GetEventerName( 3 ) ) );
	}

	[Fact]
	public void EncountStartsABattleWithTheChosenTable() {
		// Set beforehand so that the test can see the encounter clear it.
		Ev.IsPlayerStopEvent = true;
		Open( "GoField" );
		Click( Btn( "Field", "GoEnc" ) );
		Assert.Equal( "Cave : 0", TextAt( Btn( "Enc", "RunEncount_2" ) ) );
		Click( Btn( "Enc", "RunEncount_2" ) );
		Assert.Equal( ( 1, false ), ( Field.EncountCount, Ev.IsPlayerStopEvent ) );
		Assert.Equal( new[] { 3, 4, 3 }, Data.NextEnemyTable );
	}

	[Fact]
	public void EnemyActionButtonsAreNumberedAndSetTheAction() {
		Open( "GoBattle" );
		Click( Btn( "Battle", "GoEnemyAction" ) );
		// Labels are one-based: button _4 reads 5.
		Assert.Equal( "敵アクション指定：5", TextAt( Btn( "EnemyAction", "SetEnemyAction_4" ) ) );
		Click( Btn( "EnemyAction", "SetEnemyAction_2" ) );
		Assert.Equal( 2, Menu.DebugSetEnemyAction );
		Click( Btn( "EnemyAction", "SetEnemyAction_3" ) );
		// While 3 is chosen, pressing _2 leaves it at 3; pressing _3 again clears the choice to
		// -1.
		Click( Btn( "EnemyAction", "SetEnemyAction_2" ) );
		Assert.Equal( 3, Menu.DebugSetEnemyAction );
		Click( Btn( "EnemyAction", "SetEnemyAction_3" ) );
		Assert.Equal( -1, Menu.DebugSetEnemyAction );
	}

	[Fact]
	public void StatesAndBuffsOnlyInABattleAndForTheChosenSides() {
		Open( "GoBattle" );
		Click( Btn( "Battle", "GoState" ) );
		Click( Btn( "State", "StatePlayerButton" ) );
		// Outside a battle the button is expected to change nothing.
		Click( Btn( "State", "StateOn_2" ) );
		Assert.Equal( 0, Data.btST[ 0 ][ 2 ] );
		Host.LoadScene( "BattleScene" );
		// Repeats, including 5 and 26 twice, are part of the sequence that gives the asserted
		// icons, states and buffs for the player side.
		foreach( int n in new[] { 2, 5, 5, 17, 18, 21, 26, 26 } ) {
			Click( Btn( "State", "StateOn_" + n ) );
		}
		Assert.Equal( "[2, 3],[5, 2],[21, -3]", string.Join( ",", Battle.StateIcons[ 0 ] ) );
		Assert.Equal( ( 2, 2, -3 ), ( Data.btST[ 0 ][ 2 ], Data.btST[ 0 ][ 5 ], Data.btBF[ 0 ][ 2 ] ) );
		Assert.Empty( Battle.StateIcons[ 1 ] );
		Click( Btn( "State", "StateEnemyButton" ) );
		// After switching to the enemy side, the expected values are 0 for the player's btBF[0][2]
		// and 3 for the enemy's btBF[1][2].
		Click( Btn( "State", "StateOn_21" ) );
		Assert.Equal( ( 0, 3 ), ( Data.btBF[ 0 ][ 2 ], Data.btBF[ 1 ][ 2 ] ) );
		Assert.Equal( "[21, 3]", string.Join( ",", Battle.StateIcons[ 1 ] ) );
	}

	[Fact]
	public void EffectPlaysAtTheViewCentreInAScene() {
		// Effects are expected at the camera position (1, 2, -10).
		Camera.main.transform.position = new Vector3( 1f, 2f, -10f );
		Open( "GoEffect" );
		Click( Btn( "Effect", "OnEffect_2" ) );
		Host.LoadScene( "BattleScene" );
		Click( Btn( "Effect", "OnEffect_1" ) );
		Host.LoadScene( "TitleScene" );
		// In the title scene the click records nothing, so only effects 2 and 1 appear, playing as
		// 0 and 1.
		Click( Btn( "Effect", "OnEffect_0" ) );
		EffectManager effects = SingletonMonoBehaviour<EffectManager>.Instance;
		Assert.Equal( new[] { "effect 2 at (1, 2, -10) loop False battle False wait True", "effect 1 at (1, 2, -10) loop False battle True wait True" }, effects.Effects );
		Assert.Equal( new[] { 0, 1 }, effects.Playing );
	}

	[Fact]
	public void WeatherAndBetaButtons() {
		Open( "GoWeather" );
		Click( Btn( "Weather", "ChangeWeather_2" ) );
		Assert.Equal( eWeather.Snow, SingletonMonoBehaviour<UIManager>.Instance.GetUI<WeatherController>( UserUI.eUIKind.Canvas_Weather ).Weather );
		Host.PressKey( KeyCode.Escape );
		Click( Btn( "On", "GoBeta" ) );
		// This click happens before BattleScene is loaded and is not expected in Battle.Asked;
		// only the three clicks made in battle are.
		Click( Btn( "Beta", "HRP_Critical" ) );
		Host.LoadScene( "BattleScene" );
		foreach( string b in new[] { "HRP_Critical", "HRP_SkillReset", "HRP_SetBuf" } ) {
			Click( Btn( "Beta", b ) );
		}
		Assert.Equal( new[] { "NextCritical", "SkillCTReset", "AddBuff" }, Battle.Asked );
	}

	[Fact]
	public void FontPanelGivesTheChosenFontToEveryText() {
		Open( "GoFont" );
		Assert.Equal( "Font", ShownPanels() );
		Assert.Equal( "Mincho", TextAt( Btn( "Font", "SetFontButton_1" ) ) );
		Click( Btn( "Font", "SetFontButton_1" ) );
		// FindObjectsOfTypeAll includes inactive objects, so the font must reach hidden Text
		// components too.
		Text[] texts = (Text[])Resources.FindObjectsOfTypeAll( typeof( Text ) );
		Assert.True( texts.Length > 100 && texts.All( t => t.font != null && t.font.name == "Mincho" ) );
		Assert.Equal( Menu.GetButtonColor( true ), ColorAt( Btn( "Font", "SetFontButton_1" ) ) );
		texts[ 0 ].font = null;
		// Choosing the font that is already selected is expected to reassign nothing, so the null
		// font stays null.
		Click( Btn( "Font", "SetFontButton_1" ) );
		Assert.Null( texts[ 0 ].font );
	}
}
