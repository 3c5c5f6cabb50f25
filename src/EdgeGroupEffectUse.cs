using System.Collections;
using UnityEngine;

/// <summary>
/// 图形技能特效（Effect/edgeGroupEffect）。实例化在图所在的父节点下，所有坐标都是该节点下的局部坐标。
/// 每个 ShowEffect 让特效自己移动一段，然后删除自己。GraphSkillUse 切换特效时会提前删除
/// effectList 里的特效，所以移动过程中要检查自己是否已被删除。
/// </summary>
public class EdgeGroupEffectUse : MonoBehaviour
{
    //移动时长（秒）
    private float moveTime = 0.5f;

    /// <summary>
    /// 边组特效：从一条边移动到下一条边（center 不使用）
    /// </summary>
    public void ShowEffect(GameObject origin, GameObject target, Vector3 center)
    {
        Play(origin.transform.localPosition, target.transform.localPosition);
    }

    /// <summary>
    /// 边线旋转特效：沿边线从 p0 移动到 p1（center 不使用）
    /// </summary>
    public void ShowLineEffect(Transform p0, Transform p1, Vector3 center)
    {
        Play(p0.localPosition, p1.localPosition);
    }

    /// <summary>
    /// 角移动特效：从原角位置移动到目标位置（center 不使用）
    /// </summary>
    public void ShowAngleEffect(Vector2 originPos, Vector2 targetPos, Vector3 center)
    {
        Play(originPos, targetPos);
    }

    /// <summary>
    /// 组内特效：从 pos 移动到图的中心
    /// </summary>
    public void ShowCenterEffect(Vector2 pos, Vector3 center)
    {
        Play(pos, center);
    }

    private void Play(Vector3 startPos, Vector3 endPos)
    {
        // 只在 UI 平面内移动
        startPos.z = 0;
        endPos.z = 0;
        transform.localPosition = startPos;
        StartCoroutine(Move(startPos, endPos));
    }

    IEnumerator Move(Vector3 startPos, Vector3 endPos)
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.fixedDeltaTime / moveTime;
            transform.localPosition = Vector3.Lerp(startPos, endPos, t);
            yield return new WaitForFixedUpdate();
            //已被 GraphSkillUse 删除
            if (this == null)
                yield break;
        }
        Destroy(gameObject);
    }
}
