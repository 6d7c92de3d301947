/*
 * Base class for the game tests. Each test gets a fresh world built against its own temporary
 * folder, which holds the resource files and the save data. The helpers open the debug menu and
 * click its buttons, each click followed by one frame. Others read objects found by scene path,
 * and WriteEvents writes event files and string files in the binary layout the event runner loads.
 * Parallel runs are turned off because the environment variables and singleton instances are
 * shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UserLibrary;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// Each test runs in a new world as the example builds it, with its own resource and save folders.
/// </summary>
public abstract class WorldTest : IDisposable
{
	/// <summary>
	/// A GUID keeps folders of successive tests apart.
	/// </summary>
	protected readonly string Dir = Path.Combine( Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString( "N" ) );

	/// <summary>
	/// The environment variables are set before World.Build, and one frame runs so that each test
	/// starts after the world's first update.
	/// </summary>
	protected WorldTest() {
		Directory.CreateDirectory( Dir );
		Environment.SetEnvironmentVariable( "UNITY_RESOURCES_PATH", Dir );
		Environment.SetEnvironmentVariable( "UNITY_PERSISTENT_DATA_PATH", Path.Combine( Dir, "save" ) );
		World.Build();
		Host.RunFrame();
	}

	/// <summary>
	/// The host is reset before the folder is deleted.
	/// </summary>
	public void Dispose() {
		Host.Reset();
		Directory.Delete( Dir, true );
	}

	protected static GEvent Ev { get { return SingletonMonoBehaviour<GEvent>.Instance; } }
	protected static OriginalGameData Data { get { return SingletonMonoBehaviour<OriginalGameData>.Instance; } }
	protected static DebugController Menu { get { return SingletonMonoBehaviour<DebugController>.Instance; } }

	protected static string Btn( string _panel, string _name ) {
		return "Debug/Canvas/" + _panel + "/MainView/Viewport/Content/" + _name;
	}

	protected static void Click( string _path ) {
		// Runs one frame after the click so that its effects are visible to the next line.
		Host.Find( _path ).GetComponent<Button>().onClick.Invoke();
		Host.RunFrame();
	}

	/// <summary>Opens the menu, then clicks each named button of the On panel.</summary>
	protected static void Open( params string[] _onButtons ) {
		Click( "Debug/Canvas/Off/Debug" );
		foreach( string b in _onButtons ) {
			Click( Btn( "On", b ) );
		}
	}

	protected static bool Active( string _path ) {
		return Host.Find( _path ).activeInHierarchy;
	}

	protected static string TextAt( string _path ) {
		// GetComponentInChildren also checks the object itself, so this works on a button or on a
		// Text object.
		return Host.Find( _path ).GetComponentInChildren<Text>().text;
	}

	protected static Color ColorAt( string _path ) {
		return Host.Find( _path ).GetComponent<Image>().color;
	}

	protected static string ShownPanels() {
		// Names of the active panels, in World.Panels order and joined by commas. For example,
		// "Off" means the menu is closed.
		return string.Join( ",", World.Panels.Where( p => Active( "Debug/Canvas/" + p ) ) );
	}

	/// <summary>Two-byte big-endian values, as opcodes and most operands are read.</summary>
	protected static byte[] Op( params int[] _values ) {
		// The high byte comes first. Op(300) gives 0x01, 0x2C, and Op(-99) gives 0xFF, 0x9D;
		// values above 16 bits lose their upper bits.
		return _values.SelectMany( v => new[] { (byte)( v >> 8 ), (byte)v } ).ToArray();
	}

	protected static byte[] Cat( params byte[][] _parts ) {
		return _parts.SelectMany( p => p ).ToArray();
	}

	/// <summary>
	/// Writes an event file in the layout SetEventer reads, and its string file for each language.
	/// </summary>
	protected void WriteEvents( string _file, string[] _strings, params (string name, int[] blocks, byte[] script)[] _events ) {
		// Each name is written in UTF-8 with a trailing newline, in the same order as the bodies.
		byte[] names = _events.SelectMany( e => System.Text.Encoding.UTF8.GetBytes( e.name + "\n" ) ).ToArray();
		WriteEvents( _file, _strings, names, _events.Select( e => ( e.blocks, e.script ) ).ToArray() );
	}

	protected void WriteEvents( string _file, string[] _strings, byte[] _names, (int[] blocks, byte[] script)[] _events ) {
		// A body is the number of blocks, the block values and then the script, all but the script
		// in two-byte values.
		var bodies = _events.Select( e => Cat( Op( e.blocks.Length ), Op( e.blocks ), e.script ) ).ToArray();
		// Each table entry takes 6 bytes, 4 for the offset and 2 for the length, so the first body
		// starts at 1 + names + 6 * count.
		int namesEnd = 1 + _names.Length, pos = namesEnd + 6 * bodies.Length;
		var file = new System.Collections.Generic.List<byte> { (byte)bodies.Length };
		file.AddRange( _names );
		foreach( byte[] body in bodies ) {
			// The offset written is the body's file position minus the name bytes. With one event
			// named "a", the body sits at byte 9 and the offset is 9 - 2 = 7.
			int offset = pos - namesEnd + 1;
			file.AddRange( new[] { (byte)( offset >> 24 ), (byte)( offset >> 16 ), (byte)( offset >> 8 ), (byte)offset } );
			file.AddRange( Op( body.Length ) );
			pos += body.Length;
		}
		file.AddRange( bodies.SelectMany( b => b ) );
		File.WriteAllBytes( Path.Combine( Dir, _file + ".bytes" ), file.ToArray() );
		foreach( string lang in new[] { "", "_en", "_cn" } ) {
			byte[] lines = System.Text.Encoding.UTF8.GetBytes( string.Concat( _strings.Select( s => s + "\n" ) ) );
			// Each string file holds 11 zero bytes, then a four-byte count with only its low byte
			// set, then the lines. The same content is written under the base, _en and _cn names.
			File.WriteAllBytes( Path.Combine( Dir, "ev_str_" + _file + lang + ".bytes" ), Cat( new byte[ 11 ], new byte[] { 0, 0, 0, (byte)_strings.Length }, lines ) );
		}
	}

	/// <summary>Starts the event in the field's slots.</summary>
	protected static int Start( string _file, string _name ) {
		return Ev.SetEventer( _file, _name, UserScene.eSceneKind.Field );
	}
}
