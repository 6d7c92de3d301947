/*
 * Runs short scripts of audio, message, fade, camera, telop and flash opcodes, then reads the
 * managers and UI objects they drive after frames or seconds of host time. Run turns a list of
 * ints into a one-event file with the string list {"message"} and starts it in the field. Every
 * check is made on state left behind by the script rather than by stepping single instructions.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OpcodeTests : WorldTest
{
	const string Sys = "UIManager/Canvas_SystemMessage";

	static AudioManager Audio { get { return SingletonMonoBehaviour<AudioManager>.Instance; } }

	/// <summary>
	/// Writes the file ev_&lt;name&gt; holding one event named "e", whose whole body is _script in
	/// two-byte values, and returns the field slot it starts in. Each script ends with a further
	/// value after its last opcode.
	/// </summary>
	int Run( string _name, params int[] _script ) {
		WriteEvents( "ev_" + _name, new[] { "message" }, ( "e", new int[ 0 ], Op( _script ) ) );
		return Ev.SetEventer( "ev_" + _name, "e", UserScene.eSceneKind.Field );
	}

	[Fact]
	public void BgmGroup() {
		// After 0.3 s the test expects bgm_battle playing, its fade-in, volume, mute and fade-out
		// set as asserted, and bgm_field left loaded. The -1 operand is written as 0xFFFF.
		Run( "bgm", 109, 2, 107, 0, 108, 1, 2, -1, 110, 0, 100, 1, 101, 2, 150, 80, 102, 50, 103, 106, 200, 1 );
		Host.RunSeconds( 0.3f );
		Assert.Equal( ( "bgm_battle", 1.5f, 0.5f, true, 2f ), ( Audio.NowBgm, Audio.BgmFadeIn, Audio.BgmVolume, Audio.IsBgmMute, Audio.BgmFadeOut ) );
		Assert.Equal( new[] { "bgm_field" }, Audio.LoadedBgm );
		// The second script uses its own file name and clears what the first one set: no BGM, no
		// mute and nothing loaded.
		Run( "bgm2", 104, 105, 111, 100, 99, 1 );
		Host.RunSeconds( 0.2f );
		Assert.Equal( ( null, false, 0 ), ( Audio.NowBgm, Audio.IsBgmMute, Audio.LoadedBgm.Count ) );
	}

	[Fact]
	public void SeGroup() {
		// Expects se_hit with the fade-in, volume and mute asserted, and se_decide loaded. The
		// second script unmutes and empties the loaded list.
		Run( "se", 207, 2, 205, 0, 206, 1, 2, -1, 208, 1, 200, 1, 201, 2, 50, 202, 70, 203, 1 );
		Host.RunSeconds( 0.3f );
		Assert.Equal( ( "se_hit", 0.5f, 0.7f, true ), ( Audio.NowSe, Audio.SeFadeIn, Audio.SeVolume, Audio.IsSeMute ) );
		Assert.Equal( new[] { "se_decide" }, Audio.LoadedSe );
		Run( "se2", 204, 209, 1 );
		Host.RunSeconds( 0.2f );
		Assert.Equal( ( false, 0 ), ( Audio.IsSeMute, Audio.LoadedSe.Count ) );
	}

	[Fact]
	public void SystemMessageHoldsThenClosesOnTapOrKey() {
		// Three messages in a row, each one followed by a step that sets flag 1, 2 or 3, so each
		// flag shows that one message has closed.
		Run( "sys", 300, 1, 301, 11, 1, 300, 1, 301, 11, 2, 300, 1, 301, 11, 3, 1 );
		Host.RunFrame();
		Assert.True( Active( Sys ) );
		Assert.Equal( "message", TextAt( Sys + "/Window/Text" ) );
		// A tap at once is ignored. After half a second the TapWait mark is shown, and only the
		// next tap closes the first message.
		Host.Tap();
		Host.RunSeconds( 0.5f );
		Assert.False( Ev.CheckFlag( 1 ) );
		Assert.True( Active( Sys + "/Window/TapWait" ) );
		Host.Tap();
		Host.RunFrame();
		Assert.True( Ev.CheckFlag( 1 ) );
		Host.RunSeconds( 0.6f );
		// With the key delay set, the first press of KEY_A is ignored and a second press 0.2 s
		// later closes the message. KEY_B also closes one.
		SingletonMonoBehaviour<HardKeyManager>.Instance.SetInputKeyDelay();
		Host.PressKey( HardKeyManager.KEY_A );
		Assert.False( Ev.CheckFlag( 2 ) );
		Host.RunSeconds( 0.2f );
		Host.PressKey( HardKeyManager.KEY_A );
		Host.RunFrame();
		Assert.True( Ev.CheckFlag( 2 ) );
		Host.RunSeconds( 0.6f );
		Host.PressKey( HardKeyManager.KEY_B );
		Host.RunFrame();
		Assert.True( Ev.CheckFlag( 3 ) );
		Assert.False( Active( Sys ) );
	}

	[Fact]
	public void SystemMessageTimeoutOption() {
		// The extra option makes the message close on its own between 0.9 s and 1.1 s after start,
		// with no tap, and then flag 1 is set.
		Run( "sys", 300, 1, 302, 3, 10, 301, 11, 1, 1 );
		Host.RunSeconds( 0.9f );
		Assert.True( Active( Sys ) );
		Host.RunSeconds( 0.2f );
		Assert.False( Active( Sys ) );
		Assert.True( Ev.CheckFlag( 1 ) );
	}

	[Fact]
	public void FadeGroup() {
		Run( "fade", 352, 2, 351, 10, 9, 120, 350, 5, 1 );
		// Midway through the fade the screen colour is red with alpha between 0.4 and 0.6. It
		// reaches 1 by 1.12 s and is back at 0 by 2.72 s.
		Host.RunSeconds( 0.52f );
		Color c = SingletonMonoBehaviour<UIManager>.Instance.GetUI<Image>( UserUI.eUIKind.Canvas_Fade ).color;
		Assert.Equal( ( 1f, 0f ), ( c.r, c.g ) );
		Assert.InRange( c.a, 0.4f, 0.6f );
		Host.RunSeconds( 0.6f );
		Assert.Equal( 1f, SingletonMonoBehaviour<UIManager>.Instance.GetUI<Image>( UserUI.eUIKind.Canvas_Fade ).color.a );
		Host.RunSeconds( 1.6f );
		Assert.Equal( 0f, SingletonMonoBehaviour<UIManager>.Instance.GetUI<Image>( UserUI.eUIKind.Canvas_Fade ).color.a );
	}

	[Fact]
	public void CameraGroup() {
		Run( "cam", 400, 150, 401, 300, 10, 402, 2, 5, 403, 1, 0, 405, 404, 406, 25, 1 );
		Host.RunFrame();
		BaseCamera cam = Camera.main.GetComponent<BaseCamera>();
		// After one frame the zoom is 1.5. By 1.2 s the zoom and rotation have reached 3 and 2.
		Assert.Equal( 1.5f, cam.Zoom );
		Host.RunSeconds( 1.2f );
		Assert.Equal( ( 3f, 2f ), ( cam.Zoom, cam.Rotation ) );
		// Camera tracking is expected to follow the object named Villager, moving, with a late
		// speed of 0.25.
		CameraTrakingSetting tracking = Camera.main.GetComponent<MoveCamera>().TrakingSetting;
		Assert.Equal( "Villager", tracking.TargetObject.gameObject.name );
		Assert.Equal( ( true, 0.25f ), ( tracking.IsMove, tracking.LateSpeed ) );
	}

	[Fact]
	public void TelopPlacesTextAndShowsItsBackgroundLateInTheGame() {
		// Two telops: the first waits for a tap and then sets flag 1; the second closes by timeout
		// and then sets flag 2.
		Run( "telop", 900, 1, 100, 200, 300, 50, 102, 2, 901, 11, 1, 900, 1, 0, 0, 10, 10, 255, 0, 902, 3, 10, 901, 11, 2, 1 );
		Host.RunSeconds( 0.6f );
		RectTransform window = (RectTransform)Host.Find( "UIManager/Canvas_Telop/Window" ).transform;
		Assert.Equal( ( 100f, 200f, 300f, 50f ), ( window.anchoredPosition.x, window.anchoredPosition.y, window.sizeDelta.x, window.sizeDelta.y ) );
		Assert.Equal( new Color( 1f, 0f, 0f, 0.4f ), Host.Find( "UIManager/Canvas_Telop/Window/Text" ).GetComponent<Text>().color );
		Assert.True( Active( "UIManager/Canvas_Telop/Window/TapWait" ) );
		// Early in the game the first telop has no background.
		Assert.False( Active( "UIManager/Canvas_Telop/Window/bg" ) );
		Host.Tap();
		Host.RunFrame();
		Assert.True( Ev.CheckFlag( 1 ) );
		// Chapter 4 at progress 95 is set between the two telops, so only the second telop is
		// expected to show its bg object.
		Data.NowChapter = 4;
		Data.ChapterProgress[ 4 ] = 95;
		Host.RunSeconds( 0.6f );
		Assert.True( Active( "UIManager/Canvas_Telop/Window/bg" ) );
		Host.RunSeconds( 0.5f );
		Assert.True( Ev.CheckFlag( 2 ) );
		Assert.False( Active( "UIManager/Canvas_Telop" ) );
	}

	[Fact]
	public void FlashShowsForItsTime() {
		// The flash is visible after one frame. At 0.25 s it is white in red and green with alpha
		// between 0.2 and 0.3, and it is gone by about 1.05 s.
		Run( "flash", 950, 0, 2, 10, 1 );
		Host.RunFrame();
		Assert.True( Active( "UIManager/Canvas_Flash" ) );
		Host.RunSeconds( 0.25f );
		Color c = Host.Find( "UIManager/Canvas_Flash" ).GetComponent<Image>().color;
		Assert.Equal( ( 1f, 1f ), ( c.r, c.g ) );
		Assert.InRange( c.a, 0.2f, 0.3f );
		Host.RunSeconds( 0.8f );
		Assert.False( Active( "UIManager/Canvas_Flash" ) );
	}
}
