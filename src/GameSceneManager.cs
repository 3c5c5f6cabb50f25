/*
 * Holds the name of the scene to load next. It either loads that scene at once or first opens a
 * loading scene chosen by screen shape, whose manager then calls Load. It also groups objects by
 * the current scene name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneManager : MonoBehaviour {

	private string _scene;
	private Dictionary<string, List<UnityEngine.Object>> _prefabDic = new Dictionary<string, List<UnityEngine.Object>>();

	public static GameSceneManager Instance { get; private set; }

	void Start() {
		Instance = this;
	}

	public string Scene {
		get { return _scene; }
		private set { _scene = value; }
	}

	public void LoadScene( string scene, bool loading = false ) {
		_scene = scene;
		if( loading == false ) {
			UnityEngine.SceneManagement.SceneManager.LoadScene( scene );
		} else {
			// Example: a 1080 by 1920 screen gives 0.5625 and picks Loading2, while 1536 by 2048
			// gives 0.75 and picks Loading.
			float ratio = (float) Screen.height / (float) Screen.width;
			if( ratio < 0.6f ) {
				UnityEngine.SceneManagement.SceneManager.LoadScene( "Loading2" );
			} else {
				UnityEngine.SceneManagement.SceneManager.LoadScene( "Loading" );
			}

		}
	}

	public AsyncOperation Load() {
		AsyncOperation async = null;
		if( string.IsNullOrEmpty(_scene) == false ) {
			// Activation stays off until the caller sets allowSceneActivation; returns null when
			// no scene name is set.
			async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync( _scene, LoadSceneMode.Additive );
			async.allowSceneActivation = false;
		}

		return async;
	}
	
	public void AddPrefab( UnityEngine.Object obj ) {
		List<UnityEngine.Object> list = null;
		if(	_prefabDic.TryGetValue(_scene, out list ) == false ) {
			list = new List<UnityEngine.Object>();
			_prefabDic[_scene] = list;
		}

		list.Add( obj );
	}

	public List<UnityEngine.Object> PrefabList() {
		// Throws KeyNotFoundException unless AddPrefab has already run for the current scene name.
		return _prefabDic[_scene];
	}
}
