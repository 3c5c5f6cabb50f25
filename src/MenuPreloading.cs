/*
 * Extends the base preloader by appending one entry to its resource list before loading.
 */
using UnityEngine;

public class MenuPreloading : ScenePreloading
{
    public override void Init()
    {
        base.Init();
        prefabList.Add("");
    }
}
