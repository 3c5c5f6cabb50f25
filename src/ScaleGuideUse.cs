/*
 * Shows a zoom guide. Child 0 shows for 0.5 seconds, then child 1 while the panel scales from its
 * saved scale to that scale plus scale. The pose and scale are then restored, the callback runs
 * and the guide is destroyed. StopGuide cancels the coroutines and restores the scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ScaleGuideUse : GuideUse
{
    public float scale = 0.0f;
    Vector3 originScale;
    public override void Guide(UnityAction call)
    {
        base.Guide(call);
        transform.localScale = Vector3.one;
        // The panel's scale is saved here so both the normal finish and Stop, even one before the
        // zoom begins, can restore it.
        originScale = UsualPanelUse.Instance.transform.localScale;
        StartCoroutine(PointDown(call));
    }

    IEnumerator PointDown(UnityAction call)
    {
        transform.GetChild(0).localScale = Vector3.one;
        transform.GetChild(1).localScale = Vector3.zero;
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(Move(call));
    }

    IEnumerator Move(UnityAction call)
    {
        transform.GetChild(0).localScale = Vector3.zero;
        transform.GetChild(1).localScale = Vector3.one;
        // The target's z is set to 0, so a saved (1,1,1) with scale 0.5 gives (1.5,1.5,0).
        Vector3 targetScale = new Vector3(originScale.x + scale, originScale.y + scale, 0);
        float speed = 5;
        float t = 0;
        while (t < 1)
        {
            // Speed 5 makes the zoom last about 0.2 seconds of fixed steps, and Lerp clamps t at
            // 1.
            t += Time.fixedDeltaTime * speed;
            Vector3 s = Vector3.Lerp(originScale, targetScale, t);
            UsualPanelUse.Instance.transform.localScale = s;
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(0.5f);
        transform.GetChild(0).localScale = Vector3.one;
        transform.GetChild(1).localScale = Vector3.zero;
        UsualPanelUse.Instance.transform.localScale = originScale;
        yield return new WaitForSeconds(0.5f);
        transform.localScale = Vector3.zero;
        // The guide is hidden before the callback runs and is destroyed 0.2 seconds later.
        call();
        yield return new WaitForSeconds(0.2f);
        Destroy(gameObject);
    }

    public override void StopGuide()
    {
        base.StopGuide();
        StopAllCoroutines();
        StartCoroutine(Stop());
    }

    IEnumerator Stop()
    {
        yield return new WaitForEndOfFrame();
        // Restores the scale saved when the guide began.
        UsualPanelUse.Instance.transform.localScale = originScale;
        gameObject.transform.localScale = Vector3.zero;
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }
}
