/*
 * Runs inside the loading scene. It starts the held-back additive load of the target scene and
 * plays the panel's move-in, with extra preloading for Menu. Then it allows activation, plays the
 * move-out and unloads the loading scene two seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour {

	private LoadingUse _loading;
	private AsyncOperation _sceneLoad;
	private Scene _loadingScene;

	void Start() {
		_loadingScene = SceneManager.GetActiveScene();
		_sceneLoad = GameSceneManager.Instance.Load();
		_loading = transform.GetChild( 0 ).GetComponent<LoadingUse>();
		StartCoroutine( _loading.LoadingMoveIn( Preload ) ); 
	}

	private void Preload() {
		switch( GameSceneManager.Instance.Scene ) {
			case "Menu":
				gameObject.AddComponent<MenuPreloading>().Load( End ); 
				break;
			default:
				End();
				break;
		}
	}

	private void End() {
		_sceneLoad.allowSceneActivation = true;
		StartCoroutine( _loading.LoadingMoveOut() );
		StartCoroutine( RemoveLoading() );
	}

	private IEnumerator RemoveLoading() {
		yield return new WaitForSeconds( 2f );
		SceneManager.UnloadSceneAsync( _loadingScene );
	}

}
