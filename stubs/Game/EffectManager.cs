// Stand-in for the game's effect player (not the game): it keeps the effects it is asked for.
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : SingletonMonoBehaviour<EffectManager>
{
	public List<string> Effects = new List<string>();
	public List<int> Playing = new List<int>();

	void Awake() {
		CheckInstance();
	}

	public int CreateEffectDataList( int _no, Vector3 _pos, bool _isLoop, int _a, int _b, bool _isBattle, bool _isWait ) {
		Effects.Add( "effect " + _no + " at " + _pos + " loop " + _isLoop + " battle " + _isBattle + " wait " + _isWait );
		return Effects.Count - 1;
	}

	public void PlayWaitingAnimetion( int _id ) {
		Playing.Add( _id );
	}

	public void DataClear() {
		Effects.Clear();
		Playing.Clear();
	}
}
