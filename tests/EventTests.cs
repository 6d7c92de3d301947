/*
 * Drives the event runner in two ways: through the debug menu, and through event files that each
 * test writes itself. It then checks slots, flags, waits and strings. Scripts are built with Op
 * and Cat, saved by WriteEvents and started with Start or SetEventer. They advance one step per
 * Play call, or by whole frames and seconds of the host. Field starts take slots 0 to 2, a Battle
 * start takes slot 3 and a start with no scene takes slot 4, so the tests read names, depths and
 * deletions by those numbers.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

public class EventTests : WorldTest
{
	/// <summary>
	/// The event panel's list, where each SetEvent_N button sits, numbered by its place in the
	/// list.
	/// </summary>
	const string Content = "Debug/Canvas/Event/MainView/Viewport/Content/";

	[Fact]
	public void EventPanelStartsAnEventThatShowsItsMessageAndSetsItsFlag() {
		Open( "GoEvent" );
		Assert.Equal( "message", TextAt( Content + "SetEvent_0" ) );
		Assert.Equal( "talk", TextAt( Content + "SetEvent_2" ) );
		// Clicking a list entry starts that event in the first free field slot and takes the menu
		// back to the On panel.
		Click( Content + "SetEvent_0" );
		Assert.Equal( "On", ShownPanels() );
		Assert.Equal( "message", Ev.GetEventerName( 0 ) );
		Host.RunFrame();
		Assert.True( Active( "UIManager/Canvas_SystemMessage" ) );
		Assert.Equal( "デバッグメッセージです", TextAt( "UIManager/Canvas_SystemMessage/Window/Text" ) );
		// The test expects this first tap to leave the message open; only the tap made after
		// another half second closes it.
		Host.Tap();
		Assert.True( Active( "UIManager/Canvas_SystemMessage" ) );
		Host.RunSeconds( 0.5f );
		Host.Tap();
		Host.RunFrame();
		Assert.False( Active( "UIManager/Canvas_SystemMessage" ) );
		// Once the message closes, the script has set flag 10 and freed its slot, so nothing is
		// left playing.
		Assert.True( Ev.CheckFlag( 10 ) );
		Assert.Equal( 0, Ev.GetPlayingCount() );

		// The menu stays usable after a scene load, and in BattleScene the started event lands in
		// slot 3, the first slot of the battle range.
		Host.LoadScene( "BattleScene" );
		Click( Btn( "On", "GoEvent" ) );
		Click( Content + "SetEvent_1" );
		Assert.Equal( "flag", Ev.GetEventerName( 3 ) );
	}

	[Fact]
	public void FlagPanelTurnsAFlagOnAndOff() {
		Open( "GoFlag" );
		Click( Btn( "Flag", "ChangeFlag_37" ) );
		// Flag 37 shows as bit 5 of ef[1]: 37 = 1 * 32 + 5, which fits 32 flags per element.
		Assert.Equal( 1 << 5, Ev.ef[ 1 ] );
		Assert.Equal( Menu.GetButtonColor( true ), ColorAt( Btn( "Flag", "ChangeFlag_37" ) ) );
		Click( Btn( "Flag", "ChangeFlag_37" ) );
		Assert.Equal( 0, Ev.ef[ 1 ] );
		Assert.Equal( Menu.GetButtonColor( false ), ColorAt( Btn( "Flag", "ChangeFlag_37" ) ) );
	}

	[Fact]
	public void LanguageCyclesAndEventsReadItsStrings() {
		Open( "FPSMode" );
		Assert.Equal( "言語：English", TextAt( Btn( "On", "FPSMode" ) ) );
		Start( "ev_debug", "talk" );
		Host.RunFrame();
		Assert.Equal( "Guide\nHello", TextAt( "UIManager/Canvas_SystemMessage/Window/Text" ) );
		// Each click moves to the next language, English then Chinese then Japanese. The event is
		// deleted and started again so that it reads its strings in the new language.
		Click( Btn( "On", "FPSMode" ) );
		Assert.Equal( "言語：中文", TextAt( Btn( "On", "FPSMode" ) ) );
		Ev.DeleteAllEventer();
		Start( "ev_debug", "talk" );
		Host.RunFrame();
		Assert.Equal( "向导\n你好", TextAt( "UIManager/Canvas_SystemMessage/Window/Text" ) );
		Click( Btn( "On", "FPSMode" ) );
		Assert.Equal( "言語：日本語", TextAt( Btn( "On", "FPSMode" ) ) );
	}

	[Fact]
	public void SlotRangesAndAFullRange() {
		WriteEvents( "ev_t", new string[ 0 ], ( "idle", new int[ 0 ], Op( 9, 100 ) ) );
		// Field starts fill slots 0, 1 and 2; a fourth field start finds no free slot and returns
		// -1.
		Assert.Equal( new[] { 0, 1, 2, -1 }, new[] { Start( "ev_t", "idle" ), Start( "ev_t", "idle" ), Start( "ev_t", "idle" ), Start( "ev_t", "idle" ) } );
		// A Battle start takes slot 3, a start with no scene takes slot 4, and a second start with
		// no scene gets -1, which gives 5 slots playing.
		Assert.Equal( 3, Ev.SetEventer( "ev_t", "idle", UserScene.eSceneKind.Battle ) );
		Assert.Equal( 4, Ev.SetEventer( "ev_t", "idle" ) );
		Assert.Equal( -1, Ev.SetEventer( "ev_t", "idle" ) );
		Assert.Equal( 5, Ev.GetPlayingCount() );
		Assert.True( Ev.IsPlayingEventer( "ev_t", "idle" ) );
		Assert.Equal( "ev_t", Ev.GetFileName( 3 ) );
		// Deleting the Field events frees slots 0 to 2 and leaves 3 and 4.
		Ev.DeleteAllEventer( UserScene.eSceneKind.Field );
		Assert.Equal( 2, Ev.GetPlayingCount() );
		// PlayAll takes a mask of slots and returns how many it ran: 1 << 3 selects slot 3 alone,
		// and no mask runs both slots left.
		Assert.Equal( 1, Ev.PlayAll( 1 << 3 ) );
		Assert.Equal( 2, Ev.PlayAll() );
		Ev.DeleteEventer( 3 );
		Ev.DeleteEventer( 4 );
		Assert.False( Ev.IsPlayingEventer( "ev_t", "idle" ) );
	}

	[Fact]
	public void BlocksJumpsAndDepth() {
		// Each event's block list is written as two-byte values ahead of its script; -99 becomes
		// 0xFF9D through Op.
		WriteEvents( "ev_t", new string[ 0 ],
			( "blocks", new[] { 11 }, Cat( Op( 3 ), new byte[] { 0 }, Op( 0 ), Op( 11, 1, 1 ), Op( 9, 5, 4 ) ) ),
			( "idle", new int[ 0 ], Op( 9, 100 ) ),
			( "jumps", new[] { 11, 17, 23 }, Cat( Op( 2 ), new byte[] { 1 }, Op( 99 ), Op( 5, 2 ), new byte[] { 0, 2 }, Op( 11, 2, 1 ), Op( 11, 3, 1 ), Op( 11, 4, 2 ), new byte[] { 1 }, Op( -99 ) ) ) );
		Start( "ev_t", "blocks" );
		Start( "ev_t", "idle" );
		Ev.PlayAll();
		// After one PlayAll the test expects "blocks" at depth 1 and "idle" at depth 0.
		Assert.Equal( 1, Ev.GetDeep( 0 ) );
		Assert.Equal( 0, Ev.GetDeep( 1 ) );
		// Eight single steps bring "blocks" back to depth 0 with flag 1 set, and the "idle" event
		// in slot 1 is left untouched.
		for( int i = 0; i < 8; i++ ) {
			Ev.Play( 0 );
		}
		Assert.Equal( 0, Ev.GetDeep( 0 ) );
		Assert.True( Ev.CheckFlag( 1 ) );
		Assert.Equal( "idle", Ev.GetEventerName( 1 ) );

		// With the jump number set to 1, the test expects "jumps" to skip the step that sets flag
		// 2 and to set flags 3 and 4.
		Ev.SetJumpNumber( 1 );
		Ev.Play( Start( "ev_t", "jumps" ) );
		Assert.Equal( new[] { false, true, true }, new[] { Ev.CheckFlag( 2 ), Ev.CheckFlag( 3 ), Ev.CheckFlag( 4 ) } );
	}

	[Fact]
	public void SubEventsAndStartedEvents() {
		// The string list puts "sub" at index 1 and "other" at index 2, the same numbers the
		// scripts pass as operands.
		WriteEvents( "ev_t", new[] { "", "sub", "other" },
			( "main", new int[ 0 ], Op( 8, 1, 2, 0, 8, 1, 2, 0, 11, 7, 1 ) ),
			( "sub", new int[ 0 ], Op( 9, 3, 11, 8, 1 ) ),
			( "caller", new int[ 0 ], Op( 8, 1, 2, 0, 14, 2, 99 ) ),
			( "starter", new int[ 0 ], Op( 6, 1, 2, 0, 7, 1, 3, 0 ) ),
			( "other", new int[ 0 ], Op( 9, 100 ) ) );
		Start( "ev_t", "main" );
		Host.RunFrame();
		// One frame after start, "main" has opened "sub" in slot 1. Flag 7 stays off until "sub"
		// has waited and set flag 8.
		Assert.Equal( "sub", Ev.GetEventerName( 1 ) );
		Host.RunFrame();
		Assert.False( Ev.CheckFlag( 7 ) );
		for( int i = 0; i < 6; i++ ) {
			Host.RunFrame();
		}
		Assert.True( Ev.CheckFlag( 8 ) && Ev.CheckFlag( 7 ) );

		Ev.DeleteAllEventer();
		Ev.ms_EV_EF_OFF( 7 );
		Ev.ms_EV_EF_OFF( 8 );
		// Stepped directly with Play instead of by frames, "main" is expected to reach flag 7 and
		// leave no slot playing.
		Ev.Play( Start( "ev_t", "main" ) );
		Assert.True( Ev.CheckFlag( 7 ) );
		Assert.Equal( 0, Ev.GetPlayingCount() );

		World.Build();
		Ev.Play( Start( "ev_t", "caller" ) );
		// While "caller" waits on its sub event, input is expected to be disabled. Deleting the
		// sub event's slot does not clear the wait.
		Assert.True( Ev.IsInputDisable );
		Assert.True( Ev.ms_EV_WAIT_SUB_EVENT() );
		Ev.Play( 0 );
		Assert.True( Ev.ms_EV_CALL_EVENT() );
		Assert.Equal( 2, Ev.GetPlayingCount() );
		Ev.DeleteEventer( 1 );
		Assert.True( Ev.ms_EV_WAIT_SUB_EVENT() );

		Ev.DeleteAllEventer();
		// "starter" is expected to open "sub" and "other" in slots 1 and 2 and to end itself,
		// leaving two slots playing.
		Ev.Play( Start( "ev_t", "starter" ) );
		Assert.Equal( new[] { "sub", "other" }, new[] { Ev.GetEventerName( 1 ), Ev.GetEventerName( 2 ) } );
		Assert.Equal( 2, Ev.GetPlayingCount() );
	}

	[Fact]
	public void TheTwoWaits() {
		WriteEvents( "ev_t", new string[ 0 ], ( "wait", new int[ 0 ], Op( 9, 3, 11, 9, 1 ) ), ( "time", new int[ 0 ], Op( 10, 150, 11, 10, 1 ) ) );
		int slot = Start( "ev_t", "wait" );
		for( int i = 0; i < 4; i++ ) {
			Ev.Play( slot );
		}
		Assert.False( Ev.CheckFlag( 9 ) );
		Ev.Play( slot );
		Assert.True( Ev.CheckFlag( 9 ) );
		Start( "ev_t", "time" );
		Host.RunSeconds( 1.4f );
		Assert.False( Ev.CheckFlag( 10 ) );
		Host.RunSeconds( 0.2f );
		Assert.True( Ev.CheckFlag( 10 ) );
	}

	[Fact]
	public void FlagsAndConditions() {
		WriteEvents( "ev_t", new string[ 0 ], ( "flags", new[] { 17 }, Cat( Op( 11, 40, 12, 40, 11, 41, 3 ), new byte[] { 0 }, Op( -41, 1, 11, 42, 4 ) ) ) );
		Ev.Play( Start( "ev_t", "flags" ) );
		Assert.Equal( new[] { false, true, false }, new[] { Ev.CheckFlag( 40 ), Ev.CheckFlag( 41 ), Ev.CheckFlag( 42 ) } );
		Assert.True( Ev.CheckFlag( 0 ) && Ev.CheckFlag( -40 ) && !Ev.CheckFlag( -41 ) );
	}

	[Fact]
	public void NamesInShiftJisAndUnknownOpcodes() {
		// .NET Core has no code page 932 until this provider is registered.
		Encoding.RegisterProvider( CodePagesEncodingProvider.Instance );
		// The name block mixes Shift-JIS and UTF-8 lines, and the test expects both names to be
		// read back intact.
		byte[] names = Cat( Encoding.GetEncoding( 932 ).GetBytes( "イベント\n" ), Encoding.UTF8.GetBytes( "二番\n" ) );
		WriteEvents( "ev_t", new string[ 0 ], names, new[] { ( new int[ 0 ], Op( 16, 11, 3, 1 ) ), ( new int[ 0 ], Op( 1 ) ) } );
		var list = new List<string>();
		Ev.CreateEventNameList( "ev_t", list );
		Assert.Equal( new[] { "イベント", "二番" }, list );
		Ev.Play( Start( "ev_t", "イベント" ) );
		// The first Play is expected to stop before flag 3; only the next Play sets it.
		Assert.False( Ev.CheckFlag( 3 ) );
		Ev.Play( 0 );
		Assert.True( Ev.CheckFlag( 3 ) );
	}

	[Fact]
	public void OpenedFilesStayUntilNoSlotUsesThem() {
		WriteEvents( "ev_t", new string[ 0 ], ( "a", new int[ 0 ], Op( 11, 1, 1 ) ) );
		Start( "ev_t", "a" );
		Start( "ev_t", "a" );
		// The file on disk changes while two slots still use the old copy.
		WriteEvents( "ev_t", new string[ 0 ], ( "a", new int[ 0 ], Op( 11, 2, 1 ) ) );
		Ev.DeleteEventer( 1 );
		// Slot 0 still uses the file, so the restart runs the old script and sets flag 1.
		Ev.Play( Start( "ev_t", "a" ) );
		Assert.True( Ev.CheckFlag( 1 ) && !Ev.CheckFlag( 2 ) );
		Ev.DeleteEventer( 0 );
		// Once no slot uses the file, a new start reads the rewritten file and sets flag 2.
		Ev.Play( Start( "ev_t", "a" ) );
		Assert.True( Ev.CheckFlag( 2 ) );

		byte[] file = System.IO.File.ReadAllBytes( System.IO.Path.Combine( Dir, "ev_t.bytes" ) );
		// Only the base-language string file is copied under the name ev_mem.
		System.IO.File.Copy( System.IO.Path.Combine( Dir, "ev_str_ev_t.bytes" ), System.IO.Path.Combine( Dir, "ev_str_ev_mem.bytes" ) );
		Ev.OpenEventFile( "ev_mem", file );
		Ev.ReleaseEventFile( "ev_mem" );
		Ev.OpenEventFile( "ev_mem", file );
		// Opening ev_mem, releasing it and opening it again still lets an event start, in slot 0.
		Assert.Equal( 0, Start( "ev_mem", "a" ) );
		Host.RunFrame();
		Assert.True( Ev.IsCheckNowEventPlaying() );
		Host.RunFrame();
		Assert.False( Ev.IsCheckNowEventPlaying() );
		// The test expects -1 once the event has finished, so the name ev_mem no longer starts an
		// event.
		Assert.Equal( -1, Start( "ev_mem", "a" ) );
	}
}
