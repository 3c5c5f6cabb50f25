/*
 * Animates one mission icon. From Start, an idle loop plays a random Animator state every 4 to 10
 * real-time seconds until isFinish is set. Play flashes the ElementBling material twice, and then
 * Stop sets the Gray material. A flash ends the idle loop for good, since BlingBling stops it and
 * nothing here restarts it. All waits use real time, so they keep running when Time.timeScale
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// 小任务的使用
/// </summary>
public class MissionElementUse : MonoBehaviour {



    public Material ElementBling;

    public Material Gray;

    private Coroutine bling;
    private Coroutine animation;

    public bool isFinish;

    /// <summary>
    /// Gate for the idle loop; the loop clears it after each wait, so the next cycle waits until
    /// other code sets it true again.
    /// </summary>
    public bool AnimationFinish = true;
    /// <summary>
    /// 图形类型
    /// </summary>
    /// <returns></returns>
    public GraphUse.GraphType myType
    {
        get;
        set;
    }

    // Use this for initialization
    void Start ()
    {
        animation = StartCoroutine(Animation());
    }

   
    IEnumerator BlingBling()
    {
        if (animation!=null)
        {
            StopCoroutine(animation);
            animation = null;
            GetComponent<Animator>().Play("Space");
        }
        GetComponent<Image>().material = ElementBling;
        yield return new WaitForSecondsRealtime(0.3f);
        GetComponent<Image>().material = null;
        yield return new WaitForSecondsRealtime(0.3f);
        GetComponent<Image>().material = ElementBling;
        yield return new WaitForSecondsRealtime(0.3f);
        GetComponent<Image>().material = null;
        yield return new WaitForSecondsRealtime(0.3f);
        // bling is still set here, so Stop applies Gray and clears the handle.
        Stop();
    }

    public void Play()
    {
        if (bling != null)
        {
            Stop();
        }
        bling = StartCoroutine(BlingBling());
    }

    public void Stop()
    {
        // Gray is applied only while a flash is tracked; calling Stop with none does nothing.
        if (bling!=null)
        {
            StopCoroutine(bling);
            bling = null;
            GetComponent<Image>().material = Gray;
        }
    }

    IEnumerator Animation()
    {
        GetComponent<Animator>().Play("MissionScale");
        while (!isFinish)
        {
            yield return new WaitForSecondsRealtime(Random.Range(4f, 10f));
            // A 0 to 2 range with a cutoff of 1 picks either animation about half the time.
            string animationName = Random.Range(0f, 2f) > 1f ? "MissionJump" : "MissionScale";
            GetComponent<Animator>().Play(animationName);
            // AnimationFinish starts true, so the first cycle passes this wait at once.
            yield return new WaitUntil(() =>
             {
                 return AnimationFinish;
             });
            AnimationFinish = false;
        }
    }


    /// <summary>
    /// 完成任务
    /// </summary>
    public void Finish()
    {
    }
}
