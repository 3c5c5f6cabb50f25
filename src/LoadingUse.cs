/*
 * Slides the loading screen's child images from their scene positions to screen-relative targets,
 * in three staggered groups, and back again. LoadingMoveIn picks a layout from the active scene
 * name and fills the target and origin dictionaries and the group lists. It then starts one Move
 * coroutine per image, with the groups 0.2 s apart, and the caller's callback rides only on
 * group3's moves. LoadingMoveOut reads the origins recorded by LoadingMoveIn, so it must run after
 * it, and it sends every group home at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// 载入画面使用
/// </summary>
public class LoadingUse : MonoBehaviour
{
    private List<Vector3> _posList = new List<Vector3>();
    private List<Vector3> _originPosList = new List<Vector3>();
    /// <summary>
    /// Target local position for each child, filled by AddPos and used as the slide-in destination.
    /// </summary>
    private Dictionary<GameObject, Vector3> _posDic = new Dictionary<GameObject, Vector3>();
    /// <summary>
    /// Local position each child had when its layout was set up; LoadingMoveOut returns children
    /// here.
    /// </summary>
    private Dictionary<GameObject, Vector3> _originDic = new Dictionary<GameObject, Vector3>();

    private List<GameObject> group1 = new List<GameObject>();
    private List<GameObject> group2 = new List<GameObject>();
    /// <summary>
    /// Last group to move in; Move slows these objects near the end of their travel, and they alone
    /// carry the completion callback.
    /// </summary>
    private List<GameObject> group3 = new List<GameObject>();

    /// <summary>
    /// 初始化坐标
    /// </summary>
    private void InitPos()
    {
        AddPos(0, Vector3.zero);//组1
        AddPos(1, new Vector3(115, 316, 0));//组2
        AddPos(2, Vector3.zero);//组1
        AddPos(3, Vector3.zero);//组2
        AddPos(4, Vector3.zero);//组2
        AddPos(5, new Vector3(-85, 0, 0));//组3

        group1.Add(transform.GetChild(0).gameObject);
        group1.Add(transform.GetChild(2).gameObject);

        group2.Add(transform.GetChild(1).gameObject);
        group2.Add(transform.GetChild(3).gameObject);
        group2.Add(transform.GetChild(4).gameObject);

        group3.Add(transform.GetChild(5).gameObject);
    }
    /// <summary>
    /// 初始化坐标（第2场景场景）
    /// </summary>
    private void InitPos2()
    {
        AddPos(0, Vector3.zero);//组1
        AddPos(1, Vector3.zero);//组2
        AddPos(2, Vector3.zero);//组2
        AddPos(3, new Vector3(0, 25, 0));//组1
        AddPos(4, new Vector3(-117, 0, 0));//组3
        AddPos(5, Vector3.zero);//组2
        AddPos(6, Vector3.zero);//组2

        group1.Add(transform.GetChild(0).gameObject);
        group1.Add(transform.GetChild(3).gameObject);

        group2.Add(transform.GetChild(1).gameObject);
        group2.Add(transform.GetChild(2).gameObject);
        group2.Add(transform.GetChild(5).gameObject);
        group2.Add(transform.GetChild(6).gameObject);

        group3.Add(transform.GetChild(4).gameObject);

    }

    /// <summary>
    /// index must name an existing child whose transform is a RectTransform.
    /// </summary>
    private void AddPos(int index, Vector3 pos)
    {
        var image = transform.GetChild(index) as RectTransform;
        // Shifts pos by the pivot's offset from the screen centre. Example: on a 1920x1080 screen
        // with pivot (0,1) and pos (115,316), x = 115 + 0 - 960 = -845 and y = 316 + 1080 - 540 =
        // 856.
        Vector3 point = new Vector3(pos.x + Screen.width * image.pivot.x - Screen.width * 0.5f,
                                    pos.y + Screen.height * image.pivot.y - Screen.height * 0.5f, 0);
        _posDic[image.gameObject] = point;
        _originDic[image.gameObject] = image.transform.localPosition;
    }

    /// <summary>
    /// 进入时的动画
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadingMoveIn(UnityAction call)
    {
        // Scene "Loading2" uses the seven-child layout from InitPos2; any other scene uses
        // InitPos's six children.
        var sceneName=SceneManager.GetActiveScene().name;
        if (sceneName=="Loading2")
        {
            InitPos2();
        }
        else
        {
            InitPos();
        }
        yield return new WaitForSeconds(0.2f);
        //进入动作
        for (int i = 0; i < group1.Count; i++)
        {
            var image = group1[i];
            // Each image gets its own coroutine, so images in a group move at the same time.
            StartCoroutine(Move(image, 3, _posDic[image]));
        }
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < group2.Count; i++)
        {
            var image = group2[i];
            StartCoroutine(Move(image, 3, _posDic[image]));
        }
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < group3.Count; i++)
        {
            var image = group3[i];
            if (sceneName=="Loading2")
            {
                // Every group3 move carries call, so it runs once per group3 object; each layout
                // puts exactly one child in group3.
                StartCoroutine(Move(image, 1.5f, _posDic[image], call));
            }
            else
            {
                StartCoroutine(Move(image, 2, _posDic[image], call));
            }
        }
    }

    /// <summary>
    /// 退出时的动画
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadingMoveOut()
    {
        // Unlike the entry, there are no pauses between groups here; all three start together
        // after 0.2 s.
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < group1.Count; i++)
        {
            var image = group1[i];
            StartCoroutine(Move(image, 3, _originDic[image]));
        }
        for (int i = 0; i < group2.Count; i++)
        {
            var image = group2[i];
            StartCoroutine(Move(image, 3, _originDic[image]));
        }
        for (int i = 0; i < group3.Count; i++)
        {
            var image = group3[i];
            StartCoroutine(Move(image, 3, _originDic[image]));
        }
    }

    IEnumerator Move(GameObject obj, float speed, Vector3 pos, UnityAction call = null)
    {
        var target = obj.transform;
        // The start point is captured once, so the lerp runs between fixed ends.
        var origin = target.localPosition;
        var currentSpeed = speed;

        float t = 0;
        while (t < 1)
        {
            // Past 80% progress, group3 objects advance at three quarters speed, giving a slight
            // ease-out.
            if (group3.Contains(obj) && t > 0.8f)
            {
                currentSpeed = speed * 0.75f;
            }
            // Progress is counted per physics step: with a 0.02 s fixed step and speed 3, t gains
            // 0.06 per step and passes 1 after 17 steps (about 0.34 s).
            t += Time.fixedDeltaTime * currentSpeed;
            // Vector3.Lerp clamps t to [0,1], so overshooting on the last step still lands exactly
            // on pos.
            var position = Vector3.Lerp(origin, pos, t);
            target.localPosition = position;
            yield return new WaitForFixedUpdate();
        }

        //等待绘制结束
        yield return new WaitForEndOfFrame();

        // The callback waits until a frame has rendered with the final position.
        if (call != null)
        {
            call();
        }
    }
}
