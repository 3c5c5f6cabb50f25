/*
 * Loads each named resource, registers it with the game scene manager, then waits one second
 * before invoking the callback. Subclasses fill prefabList in Init, which Load calls first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ScenePreloading : MonoBehaviour
{
    public List<string> prefabList = new List<string>();
    public virtual void Init()
    {

    }

    public virtual void Load(UnityAction call)
    {
        Init();
        StartCoroutine(Preload(call));
    }

    IEnumerator Preload(UnityAction call)
    {
        for (int i = 0; i < prefabList.Count; i++)
        {
            Object prefab = Resources.Load(prefabList[i]);
            GameSceneManager.Instance.AddPrefab(prefab);
        }
        // WaitForSeconds uses scaled time, so a time scale of zero holds the callback back.
        yield return new WaitForSeconds(1f);
        call();
    }
}
