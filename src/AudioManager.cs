/*
 * Plays sound effects from one persistent object that pools AudioSource components on itself.
 * Awake registers Resources paths keyed by enum name. Play(AudioType) turns a key into a clip,
 * loading and caching it on first use, and starts it on an idle or newly added source. An optional
 * callback is stored per source, and Update calls it once that source stops. The ChangeStage clip
 * plays after every scene load, additive loads included.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class AudioManager : MonoBehaviour {

	public AudioClip ChangeStage;
	public AudioClip MissionClear;
	public AudioClip UIClick;
	public AudioClip[] PointClick;
	public AudioClip LineClick;
	public AudioClip GraphClick;
	public AudioClip GraphUpdate;

	public static AudioManager Instance;
	/// <summary>
	/// Key is the enum name, plus a 1-based suffix for multi-file entries; value is a Resources
	/// path.
	/// </summary>
	private Dictionary<string, string> _audioPathDic = new Dictionary<string, string>();
	/// <summary>
	/// Caches loaded clips by the same key, including null when a path loads nothing.
	/// </summary>
	private Dictionary<string, AudioClip> _clipStoreDic = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Holds at most one pending callback per source; a later Play with a callback on the same
	/// source replaces it.
	/// </summary>
	private Dictionary<AudioSource, UnityAction> _audioCallDic = new Dictionary<AudioSource, UnityAction>();

	void Awake() {
		// Counts the active objects tagged Instance. Destroy only takes effect at the end of the
		// frame, so the return is what stops a duplicate from registering itself and the scene
		// hook.
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Instance");
		if( objs.Length > 1 ) { // 防止切换场景时创建新的AudioManager
			Destroy( gameObject );
			return; 
		}

		InitAudioPath();

		Instance = this;
		DontDestroyOnLoad( gameObject );
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	// 静态音效
	private void InitAudioPath() {
		// 关卡
		AddAudioPath( DefineModel.AudioType.关卡结算音效, "Audio/Win_scale" );
		AddAudioPath( DefineModel.AudioType.关卡结算音效最后一关, "Audio/Win_scale_echo" );

		// 图形
		AddAudioPath( DefineModel.AudioType.半径绕圆旋转, "Audio/OnKeeperSpreadingCloud" );
		AddAudioPath( DefineModel.AudioType.双击可激活图形, "Audio/ShapePower" );

		AddAudioPath( DefineModel.AudioType.图形进行进化音效, "Audio/win-win-double-short-chimes" );
		AddAudioPath( DefineModel.AudioType.图形选择进化条件音效, "Audio/a", 4 );
		AddAudioPath( DefineModel.AudioType.圆半径激活, "Audio/Tack" );
		AddAudioPath( DefineModel.AudioType.对角激活, "Audio/Swish" );

		AddAudioPath( DefineModel.AudioType.帮助页内部标签切换, "Audio/brrrlll" );
		AddAudioPath( DefineModel.AudioType.帮助页切换, "Audio/retourCarte" );

		AddAudioPath( DefineModel.AudioType.平行激活, "Audio/Swish" );

		AddAudioPath( DefineModel.AudioType.成功后放电音效, "Audio/Zap" );
		AddAudioPath( DefineModel.AudioType.成功音效, "Audio/shapeSuccess" );
		AddAudioPath( DefineModel.AudioType.所有放电音效, "Audio/Zap" );
		AddAudioPath( DefineModel.AudioType.描绘几何点音效, "Audio/b", 5 );
		AddAudioPath( DefineModel.AudioType.提示初始可激活图形, "Audio/shapeSuccess" );
		AddAudioPath( DefineModel.AudioType.激活等边等角, "Audio/Zap" );
		AddAudioPath( DefineModel.AudioType.确定, "Audio/Click" );
		AddAudioPath( DefineModel.AudioType.返回, "Audio/Click_BACK" );
		AddAudioPath( DefineModel.AudioType.选择一个图形, "Audio/SelectContext" );
		AddAudioPath( DefineModel.AudioType.重置开始关卡, "Audio/Restart" );
		AddAudioPath( DefineModel.AudioType.错误, "Audio/Click_LENGTH" );
	}

	/// <summary>
	/// Example: ("Audio/a", 4) stores the keys name1 to name4, mapped to Audio/a1 to Audio/a4, and
	/// no bare name key, so Play must then be called with index 1 to 4.
	/// </summary>
	private void AddAudioPath( DefineModel.AudioType audio, string path, int length = 1 ) {
		string key = audio.ToString();

		if( length > 1 ) { // audio文件数量
			for( int i = 0 ; i < length; ++i ) {
				string ikey = key + (i + 1);
				string ipath = path + (i + 1);
			
				_audioPathDic[ikey] = ipath;
			}
		} else {
			_audioPathDic[key] = path;
		}
	}

	void SceneManager_sceneLoaded (Scene arg0, LoadSceneMode arg1) {
		PlayBackgroundAudio();
	}

	public void PlayBackgroundAudio() {
		Play( ChangeStage );
	}

	public void Play( DefineModel.AudioType audio, int index = 0, UnityAction cb = null ) {
		AudioClip clip = null;
		// Index 0 means the bare enum name; any other index appends its digits, matching
		// AddAudioPath's numbering.
		string key = audio.ToString() + (index == 0 ? string.Empty : index.ToString() );

		if( !_clipStoreDic.TryGetValue(key, out clip) ) {

			string path = string.Empty;
			if( !_audioPathDic.TryGetValue(key, out path) ) {
				Debug.Log("no have audio: " + key);
				return;
			}
			
			// The result is cached even when it is null, so a missing asset is not loaded again
			// and the check below reports it on every call.
			clip = Resources.Load<AudioClip>( _audioPathDic[key] );
			_clipStoreDic[key] = clip;
		}

		if( clip == null ) {
			Debug.Log("no have audio: " + key);
			return;
		}

		AudioSource tmpAS = GetAudioSource();
		tmpAS.clip = clip;

		tmpAS.Play();

		if( cb != null ) {
			_audioCallDic[tmpAS] = cb;
		}
	}

	public void Play( AudioClip clip ) {
		// The clip must not be null, since its name is read first; this overload neither caches
		// nor takes a callback.
		Debug.Log( clip.name );
		AudioSource tmpAS = GetAudioSource();
		tmpAS.clip = clip;
		tmpAS.Play();
	}

	/// <summary>
	/// Reuses the first idle source on this object, or else adds one, so the pool grows to the
	/// largest number of sounds playing at once and never shrinks.
	/// </summary>
	private AudioSource GetAudioSource() {
		AudioSource tmpAS = null;
		AudioSource[] ass = GetComponents<AudioSource>();
		for( int i = 0, il = ass.Length; i < il; ++i ) {
			if( !ass[i].isPlaying ) {
				tmpAS = ass[i];
				break;
			}
		}
		
		if( tmpAS == null ) {
			tmpAS = this.gameObject.AddComponent<AudioSource>();
		}
	
		return tmpAS;
	}

	/// <summary>
	/// Stopped sources read as idle, so on the next Update any pending callbacks on them fire.
	/// </summary>
	public void StopAllAudio() {
		AudioSource[] ass = GetComponents<AudioSource>();
		for( int i = 0, il = ass.Length; i < il; ++i ) {
			ass[i].Stop();
		}
	}

	void Update() {
		AudioSource[] ass = GetComponents<AudioSource>();
		for( int i = 0, il = ass.Length; i < il; ++i ) {
			if( !ass[i].isPlaying ) {
				
				UnityAction cb = null;
				// Removing before invoking lets a callback that plays a new sound, even on this
				// same idle source, register its own callback without it being erased.
				if( _audioCallDic.TryGetValue(ass[i], out cb) ) {
					_audioCallDic.Remove( ass[i] );
					cb();	
				}
			}
		}
	}

}
