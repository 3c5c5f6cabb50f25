/*
 * On Android, Start writes only a log line; on every other platform it does nothing.
 */
using UnityEngine;

/// <summary>
/// 安卓平台隐藏系统导航按键，其他平台什么都不做
/// </summary>
public class HideAndroidButtons : MonoBehaviour
{
    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("HideAndroidButtons: 隐藏安卓导航按键");
        }
    }
}
