using UnityEngine;
using UnityEngine.UI;
using static DefineModel;
using UnityEngine.SceneManagement;

/// <summary>
/// 地图上的关卡数字
/// </summary>
public class MapStageNum : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

}
