/*
 * Plays an automatic demonstration in which a pointer clicks a graph and then each named line
 * button in order, after which the graph is put back and the pointer destroys itself. Init finds
 * the graph, either by name or by selecting the given points and calling UsualPanelUse.CheckGraph,
 * and resolves the line names to line buttons while the graph is kept hidden. SetToGraphPos shows
 * and selects the graph, then clicks it. Each click's callback starts the next Move, and after the
 * last line it starts End, which notifies the caller. StopGuide cancels the chain and performs the
 * same cleanup in Stop without calling the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 点击线
/// </summary>
public class ClickEdgeGuideUse : GuideUse
{
    /// <summary>
    /// 这个引导会按顺序的点击到每个线
    /// </summary>
    public string[] lines;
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
    //要点击的线
    private List<GameObject> lineList = new List<GameObject>();

    public override void Guide(UnityEngine.Events.UnityAction call)
    {
        base.Guide(call);
        // Init has to complete first because SetToGraphPos immediately uses Graph and lineList.
        Init();
        StartCoroutine(SetToGraphPos(call));
    }

    private void Init()
    {
        // The scene's StageManager is read from the parent of the UsualPanelUse singleton.
        StageManager stageM = UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>();
        // The first graph with a matching name is used, and its type is saved in gt so that it can
        // be restored afterwards.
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
        // With points given, CheckGraph returns the graph for the selected points, and that graph
        // replaces any graph found by name. It gets level -1 and no mission limit for now, and
        // ChooseGraph is cleared.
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
        // Invisible until SetToGraphPos scales it back up.
        Graph.transform.localScale = Vector3.zero;
        // Only the first button with each name is added, and names with no match add nothing.
        foreach (string line in lines)
        {
            foreach (GameObject lineB in stageM.LineButtons)
            {
                if (lineB.name == line)
                {
                    lineList.Add(lineB);
                    break;
                }
            }
        }
    }

    IEnumerator SetToGraphPos(UnityEngine.Events.UnityAction call)
    {
        //等待排序完成
        yield return new WaitForEndOfFrame();
        // Selects and shows the graph again after the frame in which Init ran.
        UsualPanelUse.Instance.ChooseGraph = Graph;
        Graph.GetComponent<GraphUse>().NoChoose();
        Graph.transform.localScale = Vector3.one;
        // The graph is visible for one more frame before the mission limit is applied and its
        // position is copied to the pointer.
        yield return new WaitForEndOfFrame();
        Graph.GetComponent<GraphUse>().SetMissionLimit(base.TriggerMission);
        transform.localPosition = Graph.transform.localPosition;
        transform.localScale = Vector3.one;
        // The pointer's first click is on the graph itself, and its callback starts the line pass
        // at index 0.
        StartCoroutine(ClickGameObject(Graph, Graph.transform.localPosition, call, () =>
        {
            //开始Move
            StartCoroutine(Move(0, call));
        }));
    }
    /// <summary>
    /// 指针移动到相应的东西上进行点击
    /// </summary>
    /// <param name="index">第几条线</param>
    /// <returns></returns>
    IEnumerator Move(int index, UnityEngine.Events.UnityAction call)
    {
        Vector3 pos = transform.localPosition;
        // Each line is clicked at its button's own local position.
        Vector3 pointPos = lineList[index].transform.localPosition;
        float speed = 1;
        float t = 0;
        // About one second per glide at speed 1, because t gains fixedDeltaTime on each fixed
        // step. For example, a 0.02 s step gives 50 iterations.
        while (t < 1)
        {
            t += Time.fixedDeltaTime * speed;
            Vector3 position = Vector3.Lerp(pos, pointPos, t);
            transform.localPosition = position;
            yield return new WaitForFixedUpdate();
        }
        StartCoroutine(ClickGameObject(lineList[index], pointPos, call, () =>
        {
            // With 3 lines the pass goes through indices 0, 1 and 2, and the click at index 2
            // starts End.
            if (index < lineList.Count - 1)
            {
                index++;
                StartCoroutine(Move(index, call));
            }
            else if (index == lineList.Count - 1)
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
        // The pointer is hidden 0.5 s after the last click, and the callback follows 2 s later.
        yield return new WaitForSeconds(0.5f);
        gameObject.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(2f);
        call();
        // A graph found by name gets its type, icon and mission limit back, while a graph built
        // from points is deselected and destroyed.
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
        Destroy(gameObject);
    }
    /// <summary>
    /// 停止引导
    /// </summary>
    public override void StopGuide()
    {
        base.StopGuide();
        // Ends every running step of the chain, so End and its callback never run.
        StopAllCoroutines();
        StartCoroutine(Stop());
    }
    IEnumerator Stop()
    {
        //等待其他引导。跳过当前步操作时的操作结束
        yield return new WaitForEndOfFrame();
        // After a one-frame wait for other guides, this hides the pointer and restores or destroys
        // the graph just as End does.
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
        // After 0.5 s the pointer's second child is shown in place of the first while the target's
        // GraphUse or LineButtonUse is clicked, and the children are swapped back 0.5 s later.
        yield return new WaitForSeconds(0.5f);
        TipClick(clickPos);
        transform.GetChild(0).localScale = Vector3.zero;
        transform.GetChild(1).localScale = Vector3.one;
        GraphUse gu = go.GetComponent<GraphUse>();
        LineButtonUse lu = go.GetComponent<LineButtonUse>();
        if (gu != null)
        {
            gu.ClickGraph(false);
        }
        if (lu != null)
        {
            lu.Click();
        }
        yield return new WaitForSeconds(0.5f);
        transform.GetChild(0).localScale = Vector3.one;
        transform.GetChild(1).localScale = Vector3.zero;
        // The following step starts only once this click has fully played out.
        clickEnd();
    }

    private void TipClick(Vector3 pos)
    {
        if (!showClickTip)
        {
            return;
        }
        // A text tip appears 150 units above the click point under MissionManager's parent and is
        // removed after 1 s.
        GameObject tip = Instantiate(Resources.Load("Guide/guideClickTip"), MissionManager.Instance.transform.parent) as GameObject;
        tip.transform.localPosition = new Vector3(pos.x, pos.y + 150f, 0);
        tip.transform.localScale = Vector3.one;
        tip.GetComponent<UnityEngine.UI.Text>().fontSize = 100;
        tip.GetComponent<UnityEngine.UI.Text>().text = "按一下！";
        Destroy(tip, 1f);
    }
}
