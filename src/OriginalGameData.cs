/*
 * A singleton holding the game state in public fields and arrays. GetHitState gives state
 * durations, and AddItem never lets a count go below zero. SaveGameData writes or reads a text
 * file per slot, one line per field, with a key followed by space-separated values. The save also
 * includes GEvent's ef array, so a GEvent instance must exist to save or load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UserLibrary;

/// <summary>
/// The game's data: party, items, maps, battle states, and its save files.
/// </summary>
public class OriginalGameData : SingletonMonoBehaviour<OriginalGameData>
{
	public const int STATE_COUNT = 17;
	public const int BUFF_COUNT = 5;

	public bool SysAdsDel = false;
	public int[] dataUser = new int[ 8 ];
	/// <summary>Per map: the map, then its start x, y and direction.</summary>
	public int[,] mapData = { { 0, 10, 10, 2 }, { 1, 4, 20, 0 }, { 2, 15, 3, 1 } };
	public int UserGold = 0;
	public int HeroPoint = 0;
	/// <summary>Per character: level.</summary>
	public int[][] dataChara = { new[] { 1 }, new[] { 1 }, new[] { 1 } };
	public string[,] charStr = { { "Alto" }, { "Bell" }, { "Cyan" } };
	public string[] itemName = { "Potion", "Ether", "Antidote", "Tent" };
	public int[] itemCount = new int[ 4 ];
	/// <summary>Per side (0 the party, 1 the enemies): state turns and buff levels.</summary>
	public int[][] btST = { new int[ STATE_COUNT ], new int[ STATE_COUNT ] };
	public int[][] btBF = { new int[ BUFF_COUNT ], new int[ BUFF_COUNT ] };
	public int[] NextEnemyTable;
	public Vector3 PlayerPosition;
	public int NowChapter = 0;
	public int[] ChapterProgress = new int[ 6 ];

	private static readonly int[] stateTurns = { 3, 3, 2, 4, 3, 2, 5, 3, 1, 2, 3, 3, 2, 4, 1, 3, 2 };

	void Awake() {
		CheckInstance();
	}

	/// <summary>
	/// The value a state takes when it hits: its turns from the table, or _turns where that is 0 or more.
	/// </summary>
	public int GetHitState( int _state, int _turns ) {
		// For example, state 3 with -1 takes 4 turns from the table, while an explicit 0 gives 0.
		return _turns >= 0 ? _turns : stateTurns[ _state ];
	}

	public void SetTableData( int[] _table ) {
		NextEnemyTable = _table;
	}

	public void AddItem( int _item, int _add ) {
		// The count is clamped at zero, so 2 potions minus 10 leaves 0.
		itemCount[ _item ] = Math.Max( 0, itemCount[ _item ] + _add );
	}

	public int GetItemArrayLength() {
		return itemCount.Length;
	}

	public int GetNowChapter() {
		return NowChapter;
	}

	public int GetChapterProgress( int _chapter ) {
		return ChapterProgress[ _chapter ];
	}

	public void MainPlayerPositionSave() {
		// PlayerPosition keeps its old value when there is no character manager or no character 0,
		// 0.
		if( CharacterManager.Instance != null && CharacterManager.Instance.GetCharCtrlClass( 0, 0 ) != null ) {
			PlayerPosition = CharacterManager.Instance.GetCharCtrlClass( 0, 0 ).transform.position;
		}
	}

	/// <summary>
	/// Writes (_isSave) or reads the data of slot _slot, one of 1 to _count-1, in the save folder.
	/// </summary>
	public void SaveGameData( bool _isSave, int _slot, int _count ) {
		// Slot 0 and slots at or above _count are ignored silently; a _count of 4 allows slots 1
		// to 3.
		if( _slot < 1 || _slot >= _count ) {
			return;
		}
		string path = Path.Combine( Application.persistentDataPath, "save" + _slot + ".txt" );
		GEvent ev = SingletonMonoBehaviour<GEvent>.Instance;
		if( _isSave ) {
			Directory.CreateDirectory( Application.persistentDataPath );
			var lines = new List<string> {
				"UserGold " + UserGold,
				"HeroPoint " + HeroPoint,
				"SysAdsDel " + ( SysAdsDel ? 1 : 0 ),
				"NowChapter " + NowChapter,
				"dataUser " + string.Join( " ", dataUser ),
				"level " + string.Join( " ", dataChara.Select( c => c[ 0 ] ) ),
				"itemCount " + string.Join( " ", itemCount ),
				"ChapterProgress " + string.Join( " ", ChapterProgress ),
				"PlayerPosition " + PlayerPosition.x + " " + PlayerPosition.y + " " + PlayerPosition.z,
				"ef " + string.Join( " ", ev.ef ),
			};
			// WriteAllLines replaces the whole file.
			File.WriteAllLines( path, lines );
			return;
		}
		if( !File.Exists( path ) ) {
			Debug.Log( "no save data in slot " + _slot );
			return;
		}
		foreach( string line in File.ReadAllLines( path ) ) {
			string[] words = line.Split( ' ' );
			// Every value is parsed as a float and truncated, so "3.7" becomes 3. Numbers are
			// written and parsed with the current culture.
			int[] v = words.Skip( 1 ).Select( w => (int)float.Parse( w ) ).ToArray();
			// Unknown keys are skipped.
			switch( words[ 0 ] ) {
				case "UserGold":		UserGold = v[ 0 ]; break;
				case "HeroPoint":		HeroPoint = v[ 0 ]; break;
				case "SysAdsDel":		SysAdsDel = v[ 0 ] != 0; break;
				case "NowChapter":		NowChapter = v[ 0 ]; break;
				// A shorter line fills only the front of the array, and extra values are dropped.
				case "dataUser":		Array.Copy( v, dataUser, Math.Min( v.Length, dataUser.Length ) ); break;
				case "itemCount":		Array.Copy( v, itemCount, Math.Min( v.Length, itemCount.Length ) ); break;
				case "ChapterProgress":	Array.Copy( v, ChapterProgress, Math.Min( v.Length, ChapterProgress.Length ) ); break;
				case "ef":				Array.Copy( v, ev.ef, Math.Min( v.Length, ev.ef.Length ) ); break;
				case "level":
					// Only the first entry of each character's data, the level, is restored.
					for( int i = 0; i < v.Length && i < dataChara.Length; i++ ) {
						dataChara[ i ][ 0 ] = v[ i ];
					}
					break;
				case "PlayerPosition":
					string[] p = words.Skip( 1 ).ToArray();
					// Position values are parsed straight from the words so their fractions are
					// kept.
					PlayerPosition = new Vector3( float.Parse( p[ 0 ] ), float.Parse( p[ 1 ] ), float.Parse( p[ 2 ] ) );
					break;
			}
		}
	}
}
