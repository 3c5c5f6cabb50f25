/*
 * Shows a finger guide that walks through named stage points and closes them into a shape. Guide
 * runs the base step, then Init looks up each name and puts the finger on the first point. It
 * swaps the sprite after 0.5 seconds and checks that point after another 0.5. MoveToPoint then
 * moves to each later point and back to the first, checking each on arrival and dropping a
 * numbered tip midway. The return leg takes the graph from CheckGraph, sets its mission limit,
 * deselects and destroys it, calls back and removes the finger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MoveGuideUse : GuideUse
{
    public string[] Point = null;
    Dictionary<string, GameObject> pointDic = new Dictionary<string, GameObject>();

    private void Init(UnityAction call)
    {
        StageManager stageManager = UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>();
        // Point must hold at least one name, or the loop or Point[0] throws. A repeated name keeps
        // one entry, so pointDic.Count can be below Point.Length.
        foreach (string point in Point)
        {
            pointDic[point] = stageManager.GetPoint(point);
        }
        transform.localPosition = pointDic[Point[0]].transform.localPosition;
        transform.localScale = Vector3.one;
        StartCoroutine(ChangeFinger(call));
    }

    IEnumerator ChangeFinger(UnityAction call)
    {
        yield return new WaitForSeconds(0.5f);
        Sprite finger = Resources.Load<Sprite>("guideSprite/finger_02");
        GetComponent<Image>().sprite = finger;
        yield return new WaitForSeconds(0.5f);
        UsualPanelUse.Instance.CheckPoint(pointDic[Point[0]]);
        StartCoroutine(MoveToPoint(1, call));
    }

    IEnumerator MoveToPoint(int index, UnityAction call)
    {
        Vector3 pos = transform.localPosition;
        Vector3 pointPos = pointDic[Point[index]].transform.localPosition;
        Vector3 tipNumPos = new Vector3((pos.x + pointPos.x) * 0.5f, (pos.y + pointPos.y) * 0.5f, 0);
        TipNum(tipNumPos, index);
        float speed = 1;
        float t = 0;
        while (t < 1)
        {
            // Each leg takes about one second of fixed steps, and Lerp clamps t, so the last step
            // lands on the point.
            t += Time.fixedDeltaTime * speed;
            Vector3 position = Vector3.Lerp(pos, pointPos, t);
            transform.localPosition = position;
            yield return new WaitForFixedUpdate();
        }
        UsualPanelUse.Instance.CheckPoint(pointDic[Point[index]]);
        // Legs chain through new coroutines, running 1, 2, and so on up to the last index, then 0.
        // The index > 0 test ends the walk after the leg back, so points A, B, C give A→B, B→C,
        // C→A.
        if (index < Point.Length - 1 && index > 0)
        {
            index++;
            StartCoroutine(MoveToPoint(index, call));
        }
        else if (index == Point.Length - 1)
            StartCoroutine(MoveToPoint(0, call));
        else if (index == 0)
        {
            Graph = UsualPanelUse.Instance.CheckGraph();
            Graph.GetComponent<GraphUse>().SetMissionLimit(TriggerMission);
            yield return new WaitForSeconds(1f);

            Graph.GetComponent<GraphUse>().NoChoose();
            yield return new WaitForSeconds(0.1f);
            Destroy(Graph);
            call();
            Destroy(gameObject, 0.1f);
        }
    }

    public override void Guide(UnityAction call)
    {
        base.Guide(call);
        Init(call);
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
        // A graph exists only if the walk closed before the stop; otherwise the points checked so
        // far are cleared.
        if (Graph)
        {
            Graph.GetComponent<GraphUse>().NoChoose();
            yield return new WaitForEndOfFrame();
            Destroy(Graph);
        }
        else
        {
            foreach(GameObject chooseP in UsualPanelUse.Instance.ChoosePoints)
            {
                chooseP.GetComponent<PointUse>().Clear();
            }
        }
        gameObject.transform.localScale = Vector3.zero;
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }

    void TipNum(Vector3 pos, int num)
    {
        // The leg back to the first point is numbered with the count of distinct points, so three
        // points give tips 1, 2 and 3.
        if (num == 0)
            num = pointDic.Count;
        GameObject obj = Instantiate(Resources.Load("Guide/GuideMoveNumTip"), MissionManager.Instance.transform.parent) as GameObject;
        obj.GetComponent<GuideMoveNumTip>().SetTipNum(pos, num);
        obj.transform.localScale = Vector3.zero;
    }

    public override void GuideEnd()
    {
        base.GuideEnd();
    }
}
