/*
 * Checks how the debug menu opens, closes, moves between its panels and hides its Off button,
 * reading panel visibility and button colours through the WorldTest helpers. The Escape key steps
 * back one panel at a time, and a sub-panel of Field or Battle needs two steps to reach On again.
 */
using UnityEngine;
using Xunit;

public class MenuTests : WorldTest
{
	[Fact]
	public void OpensAndCloses() {
		Assert.Equal( "Off", ShownPanels() );
		// While the menu is closed, only the Off panel is shown; its Debug button opens the On
		// panel and starts the debug process.
		Click( "Debug/Canvas/Off/Debug" );
		Assert.Equal( "On", ShownPanels() );
		Assert.True( Menu.IsCheckDebugProc() );
		Click( Btn( "On", "Close" ) );
		Assert.Equal( "Off", ShownPanels() );
		Assert.False( Menu.IsCheckDebugProc() );
	}

	[Fact]
	public void DebugOffWinsOverBackInTheSameFrame() {
		Open( "GoField" );
		// The Debug_Off request and the Escape key arrive in the same frame. The test expects the
		// menu to close fully rather than step back from Field to On.
		SingletonMonoBehaviour<UIManager>.Instance.SetButtonEventUnique( UserUI.eButtonUniquType.Debug_Off );
		Host.PressKey( KeyCode.Escape );
		Assert.False( Menu.IsCheckDebugProc() );
		Assert.Equal( "Off", ShownPanels() );
	}

	[Fact]
	public void MovesBetweenPanelsAndBack() {
		Open();
		// Escape on the On panel leaves the menu on On.
		Host.PressKey( KeyCode.Escape );
		Host.PressKey( KeyCode.Escape );
		Assert.Equal( "On", ShownPanels() );
		Click( Btn( "On", "GoField" ) );
		Click( Btn( "Field", "GoEnc" ) );
		Assert.Equal( "Enc", ShownPanels() );
		Host.PressKey( KeyCode.Escape );
		Assert.Equal( "Field", ShownPanels() );
		Host.PressKey( KeyCode.Escape );
		Assert.Equal( "On", ShownPanels() );
		// Each entry gives the panel holding the button, the button and the panel it should show.
		// Entries from Field or Battle first open that parent panel and need a second Escape to
		// return to On.
		var opens = new[] {
			( "On", "GoFlag", "Flag" ), ( "On", "GoField", "Field" ), ( "On", "GoBattle", "Battle" ), ( "On", "GoPad", "Pad" ), ( "On", "GoFont", "Font" ),
			( "On", "GoEffect", "Effect" ), ( "On", "GoSave", "Save" ), ( "On", "GoLoad", "Load" ), ( "On", "GoData", "Data" ), ( "On", "GoItem", "Item" ),
			( "On", "GoWeather", "Weather" ), ( "On", "GoBeta", "Beta" ), ( "On", "GoEvent", "Event" ), ( "Field", "GoMap", "Map" ),
			( "Battle", "GoEnemyAction", "EnemyAction" ), ( "Battle", "GoState", "State" ),
		};
		foreach( var ( from, button, panel ) in opens ) {
			if( from != "On" ) {
				Click( Btn( "On", "Go" + from ) );
			}
			Click( Btn( from, button ) );
			Assert.Equal( panel, ShownPanels() );
			Host.PressKey( KeyCode.Escape );
			if( from != "On" ) {
				Host.PressKey( KeyCode.Escape );
			}
			Assert.Equal( "On", ShownPanels() );
		}
	}

	[Fact]
	public void HidesAndShowsTheOffButton() {
		Open( "DebugButtonOnOff" );
		Assert.Equal( "デバッグボタン Off", TextAt( Btn( "On", "DebugButtonOnOff" ) ) );
		Assert.Equal( Menu.GetButtonColor( true ), ColorAt( Btn( "On", "DebugButtonOnOff" ) ) );
		// While hidden, the Off button keeps a near-zero alpha, 0.01 for its image and 0.02 for
		// its label, rather than being deactivated.
		Assert.Equal( 0.01f, ColorAt( "Debug/Canvas/Off/Debug" ).a );
		Assert.Equal( 0.02f, TextColor( "Debug/Canvas/Off/Debug/Text" ).a );
		Click( Btn( "On", "DebugButtonOnOff" ) );
		Assert.Equal( "デバッグボタン On", TextAt( Btn( "On", "DebugButtonOnOff" ) ) );
		Assert.Equal( 0.5f, ColorAt( "Debug/Canvas/Off/Debug" ).a );
		Assert.Equal( 1f, TextColor( "Debug/Canvas/Off/Debug/Text" ).a );
	}

	/// <summary>
	/// Reads the Text component's colour, where ColorAt reads the Image colour.
	/// </summary>
	static Color TextColor( string _path ) {
		return Host.Find( _path ).GetComponent<UnityEngine.UI.Text>().color;
	}
}
