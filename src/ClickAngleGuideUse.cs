/*
 * Plays an automatic demonstration in which a pointer clicks a graph and then each named angle in
 * order, after which the graph is restored and the pointer is removed. Init resolves the angle
 * names and the graph, taken either by name or built from chosen points through
 * UsualPanelUse.CheckGraph, and keeps the graph hidden. SetToGraphPos shows the graph one frame
 * later and clicks it. From there each Move glides to an angle's marker and clicks it, and the
 * click callback starts the next Move or End. StopGuide cancels the chain and cleans up through
 * Stop without invoking the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

/// <summary>
/// 用于引导点击角的
/// </summary>
public class ClickAngleGuideUse : GuideUse
{
    /// <summary>
    /// 这个引导会按顺序的点击到每个角
    /// </summary>
    public string[] angles;
    /// <summary>
    /// 不同角要观察的位置
    /// </summary>
    public GameObject[] anglePos;
    /// <summary>
    /// 图bu
    /// </summary>
    public string graphName;
    /// <summary>
    /// 图要点击的点
    /// </summary>
    public string[] graphPoints;
    /// <summary>
    /// 显示点击箭头
    /// </summary>
    public bool showClickTip;

    //保存本身的图信息
    private GraphUse.GraphType gt;
    //要点击的角
    private List<GameObject> angleList = new List<GameObject>();

    /// <summary>
    /// Positions read from anglePos in Init. Entry i is the pointer target for angleList[i], so
    /// both arrays must be given in the same order.
    /// </summary>
    private List<Vector3> anglePosList = new List<Vector3>();

    public override void Guide(UnityEngine.Events.UnityAction call)
    {
        base.Guide(call);
        // Init runs synchronously before the coroutine so that Graph and the lists are ready when
        // it starts.
        Init();
        StartCoroutine(SetToGraphPos(call));
    }

    private void Init()
    {
        StageManager stageM = UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>();
        // The graph is found by exact name, first match, and its type is stored in gt for the
        // later restore.
        if (!string.IsNullOrEmpty(graphName))
        {
            foreach (GameObject go in stageM.Graphs)
            {
                if (go.name == graphName)
                {
                    //保存图信息
                    Graph = go;
                    gt = go.GetComponent<GraphUse>().MyType;
                    break;
                }
            }
        }
        // Given points are selected on the panel and CheckGraph returns the graph, which replaces
        // any graph found by name. The graph is set to level -1 with its mission limit off, and
        // ChooseGraph is cleared until SetToGraphPos selects it again.
        if (graphPoints.Length > 0)
        {
            foreach (string point in graphPoints)
            {
                GameObject po = stageM.GetPoint(point);
                UsualPanelUse.Instance.ChoosePoints.Add(po);
            }
            Graph = UsualPanelUse.Instance.CheckGraph();
            Graph.GetComponent<GraphUse>().GraphLevel = -1;
            Graph.GetComponent<GraphUse>().SetMissionLimit(false);
            gt = Graph.GetComponent<GraphUse>().MyType;
            UsualPanelUse.Instance.ChooseGraph = null;
        }
        // Kept at scale zero until the next end of frame, when SetToGraphPos makes it visible.
        Graph.transform.localScale = Vector3.zero;
        // An unmatched name is skipped and only the first match is added, so angleList may be
        // shorter than angles.
        foreach (string angle in angles)
        {
            foreach (GameObject angleA in stageM.Angles)
            {
                if (angleA.name == angle)
                {
                    angleList.Add(angleA);
                    break;
                }
            }
        }
        foreach (GameObject go in anglePos)
        {
            anglePosList.Add(go.transform.localPosition);
        }
    }

    IEnumerator SetToGraphPos(UnityEngine.Events.UnityAction call)
    {
        //等待排序完成
        yield return new WaitForEndOfFrame();
        // Re-selects the graph, makes it visible and passes TriggerMission on as its mission limit
        // before the pointer is placed on it.
        UsualPanelUse.Instance.ChooseGraph = Graph;
        Graph.GetComponent<GraphUse>().NoChoose();
        Graph.transform.localScale = Vector3.one;
        Graph.GetComponent<GraphUse>().SetMissionLimit(base.TriggerMission);
        transform.localPosition = Graph.transform.localPosition;
        transform.localScale = Vector3.one;
        // The graph click is the first step, and its callback begins the angle pass at index 0.
        StartCoroutine(ClickGameObject(Graph, Graph.transform.localPosition, call, () =>
        {
            //开始Move
            StartCoroutine(Move(0, call));
        }));
    }
    /// <summary>
    /// 指针移动到相应的东西上进行点击
    /// </summary>
    /// <param name="index">第几个角</param>
    /// <returns></returns>
    IEnumerator Move(int index, UnityEngine.Events.UnityAction call)
    {
        Vector3 pos = transform.localPosition;
        Vector3 pointPos = anglePosList[index];
        float speed = 1;
        float t = 0;
        // A linear glide of about one second at speed 1, since t advances by fixedDeltaTime on
        // each fixed update. For example, 0.02 s per step gives 50 steps.
        while (t < 1)
        {
            t += Time.fixedDeltaTime * speed;
            Vector3 position = Vector3.Lerp(pos, pointPos, t);
            transform.localPosition = position;
            yield return new WaitForFixedUpdate();
        }
        StartCoroutine(ClickGameObject(angleList[index], pointPos, call, () =>
        {
            // With 3 angles the pass clicks indices 0, 1 and 2, and the click at index 2 starts
            // End.
            if (index < angleList.Count - 1)
            {
                index++;
                StartCoroutine(Move(index, call));
            }
            else if (index == angleList.Count - 1)
            {
                StartCoroutine(End(call));
            }
        }));
    }

    /// <summary>
    /// 动作完全结束
    /// </summary>
    /// <returns></returns>
    IEnumerator End(UnityEngine.Events.UnityAction call)
    {
        GraphUse gu = Graph.GetComponent<GraphUse>();
        // Hides the pointer 0.5 s after the last click and notifies the caller 2 s later.
        yield return new WaitForSeconds(0.5f);
        gameObject.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(2f);
        call();
        // A graph taken by name has its saved type, icon and mission limit restored, while a graph
        // built from points is destroyed.
        if (graphPoints.Length == 0)
        {
            gu.MyType = gt;
            gu.GraphLevel = -1;
            gu.ChangeIcon(gt, false);
            gu.SetMissionLimit(true);
            yield return new WaitForEndOfFrame();
            gu.NoChoose();
        }
        else
        {
            gu.NoChoose();
            yield return new WaitForEndOfFrame();
            Destroy(Graph);
        }
        // The pointer object is destroyed in the same frame as the last graph step.
        Destroy(gameObject);
    }
    /// <summary>
    /// 停止引导
    /// </summary>
    public override void StopGuide()
    {
        base.StopGuide();
        // Stopping the coroutines ends the chain at its current step, so End is never reached and
        // the callback is not called.
        StopAllCoroutines();
        StartCoroutine(Stop());
    }
    IEnumerator Stop()
    {
        //等待其他引导。跳过当前步操作时的操作结束
        yield return new WaitForEndOfFrame();
        // Waits one frame first so that other guides finish their own skip handling, then hides
        // the pointer and restores or destroys the graph as End does.
        GraphUse gu = Graph.GetComponent<GraphUse>();
        gameObject.transform.localScale = Vector3.zero;
        //保证引导一定删除了，不影响本身的操作
        yield return new WaitForEndOfFrame();
        //判断是否必然图
        if (graphPoints.Length == 0)
        {
            gu.MyType = gt;
            gu.GraphLevel = -1;
            gu.ChangeIcon(gt, false);
            gu.SetMissionLimit(true);
            yield return new WaitForEndOfFrame();
            gu.NoChoose();
        }
        else
        {
            gu.NoChoose();
            yield return new WaitForEndOfFrame();
            Destroy(Graph);
        }
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }
    /// <summary>
    /// 移动和点击同时发生，点击结束回调
    /// </summary>
    /// <param name="clickPos"></param>
    /// <param name="clickEnd"></param>
    /// <returns></returns>
    IEnumerator ClickGameObject(GameObject go, Vector3 clickPos, UnityEngine.Events.UnityAction guideEnd, UnityEngine.Events.UnityAction clickEnd)
    {
        // Waits 0.5 s, shows the second child instead of the first during the click, clicks the
        // target through its GraphUse or AngleUse component, then swaps the children back after
        // 0.5 s.
        yield return new WaitForSeconds(0.5f);
        TipClick(clickPos);
        transform.GetChild(0).localScale = Vector3.zero;
        transform.GetChild(1).localScale = Vector3.one;
        GraphUse gu = go.GetComponent<GraphUse>();
        AngleUse au = go.GetComponent<AngleUse>();
        if (gu != null)
        {
            gu.ClickGraph(false);
        }
        if (au != null)
        {
            au.Click();
        }
        yield return new WaitForSeconds(0.5f);
        transform.GetChild(0).localScale = Vector3.one;
        transform.GetChild(1).localScale = Vector3.zero;
        // The next step starts only here, after the click animation has finished.
        clickEnd();
    }

    private void TipClick(Vector3 pos)
    {
        if (!showClickTip)
        {
            return;
        }
        // A text tip is spawned under MissionManager's parent, 150 units above the click point,
        // and removed after 1 s.
        GameObject tip = Instantiate(Resources.Load("Guide/guideClickTip"), MissionManager.Instance.transform.parent) as GameObject;
        tip.transform.localPosition = new Vector3(pos.x, pos.y + 150f, 0);
        tip.transform.localScale = Vector3.one;
        tip.GetComponent<Text>().fontSize = 100;
        tip.GetComponent<Text>().text = "按一下！";
        Destroy(tip, 1f);
    }
}
