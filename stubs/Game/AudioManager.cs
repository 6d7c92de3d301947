// Stand-in for the game's sound (not the game): it plays nothing and keeps what it is asked.
using System.Collections.Generic;
using UnityEngine;

namespace AUDIO
{
	public enum eBgmName
	{
		bgm_title,
		bgm_field,
		bgm_battle,
	}

	public enum eSeName
	{
		se_decide,
		se_cancel,
		se_hit,
	}

	public static class AudioNameExtension
	{
		public static string GetName( this eBgmName _name ) {
			return _name.ToString();
		}

		public static string GetName( this eSeName _name ) {
			return _name.ToString();
		}
	}
}

public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	public string NowBgm;
	public float BgmFadeIn, BgmVolume = 1f, BgmFadeOut;
	public bool IsBgmMute;
	public int LoadBgmMaxCount = 4;
	public List<string> LoadedBgm = new List<string>();

	public string NowSe;
	public float SeFadeIn, SeVolume = 1f;
	public bool IsSeMute;
	public int LoadSeMaxCount = 4;
	public List<string> LoadedSe = new List<string>();

	void Awake() {
		CheckInstance();
	}

	public void PlayBgm( string _name, float _fadeIn, float _volume ) {
		NowBgm = _name;
		BgmFadeIn = _fadeIn;
		if( _volume >= 0f ) {
			BgmVolume = _volume;
		}
	}
	public void StopBgm() {
		NowBgm = null;
	}
	public void FadeOutBgm( float _time, float _volume ) {
		BgmFadeOut = _time;
	}
	public void ChangeBgmVolume( float _volume ) {
		BgmVolume = _volume;
	}
	public void LoadBgm( string _name ) {
		Load( LoadedBgm, LoadBgmMaxCount, _name );
	}
	public void LoadBgm( string[] _names, bool _isClear ) {
		foreach( string name in _names ) {
			Load( LoadedBgm, LoadBgmMaxCount, name );
		}
	}
	public void DeleteBgm( int _index ) {
		Delete( LoadedBgm, _index );
	}
	public void ResetBgm() {
		LoadedBgm.Clear();
	}

	public void PlaySe( string _name, float _fadeIn ) {
		NowSe = _name;
		SeFadeIn = _fadeIn;
	}
	public void ChangeSeVolume( float _volume ) {
		SeVolume = _volume;
	}
	public void LoadSe( string _name ) {
		Load( LoadedSe, LoadSeMaxCount, _name );
	}
	public void LoadSe( string[] _names, bool _isClear ) {
		foreach( string name in _names ) {
			Load( LoadedSe, LoadSeMaxCount, name );
		}
	}
	public void DeleteSe( int _index ) {
		Delete( LoadedSe, _index );
	}
	public void ResetSe() {
		LoadedSe.Clear();
	}

	static void Load( List<string> _list, int _max, string _name ) {
		if( _list.Count < _max ) {
			_list.Add( _name );
		}
	}

	static void Delete( List<string> _list, int _index ) {
		if( _index >= 0 && _index < _list.Count ) {
			_list.RemoveAt( _index );
		}
	}
}
