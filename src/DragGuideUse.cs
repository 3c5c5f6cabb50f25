/*
 * Demonstrates a leftward drag. The pointer presses, then the pointer and the UsualPanelUse panel
 * slide left together by MoveDistance over about a second. After that the panel snaps back to
 * where it started, the caller is notified and the pointer is destroyed. StopGuide cancels this
 * and returns the panel to its start without notifying the caller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 拖动的引导
/// </summary>
public class DragGuideUse: GuideUse
{
    /// <summary>
    /// 移动的距离
    /// </summary>
    public float MoveDistance;

    /// <summary>
    /// The panel's position when the guide starts. Move and Stop both return the panel here.
    /// </summary>
    private Vector3 originPos;

    public override void Guide(UnityEngine.Events.UnityAction call)
    {
        base.Guide(call);
        transform.localScale = Vector3.one;
        originPos = UsualPanelUse.Instance.transform.localPosition;
        StartCoroutine(PointDown(call));
    }
    // 指针按下
    private IEnumerator PointDown(UnityEngine.Events.UnityAction call)
    {
        yield return new WaitForSeconds(0.5f);
        transform.GetChild(0).localScale = Vector3.zero;
        transform.GetChild(1).localScale = Vector3.one;
        yield return new WaitForSeconds(0.5f);
        // Move starts 0.5 s after the press is shown.
        StartCoroutine(Move(call));
    }

    /// <summary>
    /// move控制
    /// </summary>
    /// <returns></returns>
    private IEnumerator Move(UnityEngine.Events.UnityAction call)
    {
        Vector3 pos = transform.localPosition;
        Vector3 targetPos = new Vector3(pos.x - MoveDistance, pos.y, 0);
        // The pointer and the panel each move from their own start by the same distance. For
        // example, with a panel start x of 0 and MoveDistance 300, the panel goes to x = -300, and
        // z is set to 0 for both.
        Vector3 movePos = new Vector3(originPos.x - MoveDistance, originPos.y, 0);
        float speed = 1;
        float t = 0;
        while (t < 1)
        {
            t += Time.fixedDeltaTime * speed;
            Vector3 position = Vector3.Lerp(pos, targetPos, t);
            transform.localPosition = position;
            Vector3 panelPos = Vector3.Lerp(originPos, movePos, t);
            UsualPanelUse.Instance.transform.localPosition = panelPos;
            yield return new WaitForFixedUpdate();
        }
        transform.GetChild(0).localScale = Vector3.one;
        transform.GetChild(1).localScale = Vector3.zero;
        yield return new WaitForSeconds(0.5f);
        // The panel is put back before the callback, so the demonstrated drag leaves no lasting
        // offset.
        UsualPanelUse.Instance.transform.localPosition = originPos;
        transform.localScale = Vector3.zero;
        //已经完成，向系统传递结束通知
        call();
        yield return new WaitForSeconds(0.2f);
        Destroy(gameObject);
    }
    /// <summary>
    /// 停止引导
    /// </summary>
    public override void StopGuide()
    {
        base.StopGuide();
        StopAllCoroutines();
        StartCoroutine(Stop());
    }
    IEnumerator Stop()
    {
        //等待其他引导。跳过当前步操作时的操作结束
        yield return new WaitForEndOfFrame();
        // Restores the panel in case the drag was interrupted while the panel was partly moved.
        UsualPanelUse.Instance.transform.localPosition = originPos;
        gameObject.transform.localScale = Vector3.zero;
        //保证引导一定删除了，不影响本身的操作
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }

    public override void GuideEnd()
    {
        base.GuideEnd();
    }
}
