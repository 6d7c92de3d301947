// Stand-in for the game's title, field and battle scenes (not the game): each registers with SceneManager
// while loaded and records what it is asked.
using System.Collections.Generic;
using UnityEngine;

public class SceneStandIn : MonoBehaviour
{
	protected virtual UserScene.eSceneKind Kind { get { return UserScene.eSceneKind.Title; } }

	void Awake() {
		SingletonMonoBehaviour<SceneManager>.Instance.AddScene( Kind, this );
	}

	void OnDestroy() {
		if( SingletonMonoBehaviour<SceneManager>.Instance != null ) {
			SingletonMonoBehaviour<SceneManager>.Instance.RemoveScene( Kind, this );
		}
	}
}

public class TitleScene : SceneStandIn
{
	public int LoadAfterInitCount = 0;
	public bool LoadAfterInitFlag = false;

	public void LoadAfterInitSetting( bool _flag ) {
		LoadAfterInitCount++;
		LoadAfterInitFlag = _flag;
	}
}

public class FieldScene : SceneStandIn
{
	public GameObject EncParent;
	public List<string> MapChanges = new List<string>();
	public int EncountCount = 0;

	protected override UserScene.eSceneKind Kind { get { return UserScene.eSceneKind.Field; } }

	public void SetMapChange( int _map, int _x, int _y, int _dir ) {
		MapChanges.Add( "map " + _map + " at (" + _x + ", " + _y + ") dir " + _dir );
	}

	public void SetEncount( bool _isEncount, bool _isBoss ) {
		if( _isEncount ) {
			EncountCount++;
		}
	}
}

/// <summary>
/// The field's enemy tables: each key holds tables of enemy numbers.
/// </summary>
public class EncountTable : MonoBehaviour
{
	public Dictionary<string, int[][]> TableDic = new Dictionary<string, int[][]> {
		{ "Plain", new[] { new[] { 1, 1 }, new[] { 2 } } },
		{ "Cave", new[] { new[] { 3, 4, 3 } } },
	};
}

public class BattleScene : SceneStandIn
{
	/// <summary>Per side: the icon type shown for each state or buff number.</summary>
	public SortedDictionary<int, int>[] StateIcons = { new SortedDictionary<int, int>(), new SortedDictionary<int, int>() };
	public List<string> Asked = new List<string>();

	protected override UserScene.eSceneKind Kind { get { return UserScene.eSceneKind.Battle; } }

	public void AddStateIcon( int _side, int _no, int _type ) {
		StateIcons[ _side ].Add( _no, _type );
	}

	public void OverrideStateIcon( int _side, int _no, int _type ) {
		StateIcons[ _side ][ _no ] = _type;
	}

	public void RemoveStateIcon( int _side, int _no ) {
		StateIcons[ _side ].Remove( _no );
	}

	public void HRP_NextCritical() {
		Asked.Add( "NextCritical" );
	}

	public void HRP_SkillCTReset() {
		Asked.Add( "SkillCTReset" );
	}

	public void HRP_AddBuff() {
		Asked.Add( "AddBuff" );
	}
}
