/*
 * Plays an automatic demonstration in which a pointer clicks a graph, then each named line button
 * in order, then each named angle in order, and finally puts the graph back and removes itself.
 * Init turns the configured names into scene objects taken from the StageManager lists, or builds
 * a graph from chosen points, and hides the graph. SetToGraphPos then shows the graph and starts a
 * chain of coroutines. Each ClickGameObject or Move step starts the next one from its click
 * callback, so the steps run strictly one after another until End. End invokes the caller's
 * callback after a pause. StopGuide cancels the chain and runs the same graph cleanup in Stop,
 * without invoking the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

/// <summary>
/// 引导用的点击线和角
/// </summary>
public class ClickAngleEdgeGuideUse: GuideUse
{
    /// <summary>
    /// 这个引导会按顺序的点击到每个线，然后按顺序点击到每个角
    /// </summary>
    public string[] lines;
    /// <summary>
    /// Names are matched against stageM.Angles. The order of this array is the click order, and the
    /// array must line up with anglePos by index.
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
    //要点击的线
    private List<GameObject> lineList = new List<GameObject>();
    //要点击的角
    private List<GameObject> angleList = new List<GameObject>();

    /// <summary>
    /// Local positions copied from anglePos in Init. Move reads anglePosList[i] as the place the
    /// pointer travels to before clicking angleList[i].
    /// </summary>
    private List<Vector3> anglePosList = new List<Vector3>();

    /// <summary>
    /// Init must finish first because SetToGraphPos and every later step read Graph and the
    /// resolved lists.
    /// </summary>
    public override void Guide(UnityEngine.Events.UnityAction call)
    {
        base.Guide(call);
        Init();
        StartCoroutine(SetToGraphPos(call));
    }

    private void Init()
    {
        // The StageManager is taken from the parent of the UsualPanelUse singleton. It supplies
        // the graphs, line buttons, angles and points that the names are looked up in.
        StageManager stageM = UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>();
        // Only the first graph whose name equals graphName is used, and its current type is saved
        // in gt so that End or Stop can restore it.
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
        // When points are given, they are pushed into the panel's ChoosePoints and CheckGraph
        // returns the graph, which replaces any graph found by graphName. Its level is set to -1
        // and its mission limit is switched off. ChooseGraph is cleared here, and SetToGraphPos
        // selects the graph again later.
        if(graphPoints.Length > 0)
        {
            foreach(string point in graphPoints)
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
        // The graph stays invisible at scale zero until SetToGraphPos restores it at the end of
        // the frame.
        Graph.transform.localScale = Vector3.zero;
        // Each name adds at most one button, the first match, and a name with no match adds
        // nothing, so lineList can be shorter than lines.
        foreach(string line in lines)
        {
            foreach(GameObject lineB in stageM.LineButtons)
            {
                if(lineB.name == line)
                {
                    lineList.Add(lineB);
                    break;
                }
            }
        }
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
        // Only the local position of each marker is kept, read once here.
        foreach(GameObject go in anglePos)
        {
            anglePosList.Add(go.transform.localPosition);
        }
    }

    IEnumerator SetToGraphPos(UnityEngine.Events.UnityAction call)
    {
        //等待排序完成
        yield return new WaitForEndOfFrame();
        // Selects the graph, shows it, and applies this guide's TriggerMission setting as the
        // graph's mission limit. The pointer is then placed on the graph at full size.
        UsualPanelUse.Instance.ChooseGraph = Graph;
        Graph.GetComponent<GraphUse>().NoChoose();
        Graph.transform.localScale = Vector3.one;
        Graph.GetComponent<GraphUse>().SetMissionLimit(base.TriggerMission);
        transform.localPosition = Graph.transform.localPosition;
        transform.localScale = Vector3.one;
        // After the graph click, the chain starts with the line pass (clickType 0), or goes
        // straight to the angle pass (clickType 1) when lineList is empty.
        StartCoroutine(ClickGameObject(Graph, Graph.transform.localPosition, call, () =>
        {
            //开始Move
            StartCoroutine(Move(0, lineList.Count > 0 ? 0 : 1, call));
        }));
    }
    /// <summary>
    /// 指针移动到相应的东西上进行点击
    /// </summary>
    /// <param name="index">第几个对象，点击的类线还是角，线0角1</param>
    /// <returns></returns>
    IEnumerator Move(int index, int clickType, UnityEngine.Events.UnityAction call)
    {
        Vector3 pos = transform.localPosition;
        // A line is clicked at its button's own position, while an angle is clicked at its
        // separate marker position.
        Vector3 pointPos = clickType == 1 ? anglePosList[index] : lineList[index].transform.localPosition;
        float speed = 1;
        float t = 0;
        while(t < 1)
        {
            // The glide takes about 1/speed seconds, because t grows by fixedDeltaTime on each
            // fixed step. For example, with a 0.02 s step it takes 50 steps to reach t = 1.
            t += Time.fixedDeltaTime * speed;
            Vector3 position = Vector3.Lerp(pos, pointPos, t);
            transform.localPosition = position;
            yield return new WaitForFixedUpdate();
        }

        GameObject go = clickType == 1 ? angleList[index] : lineList[index];
        // The next step is started only after the click finishes. Every step runs in a new
        // coroutine, so StopAllCoroutines ends the whole chain at once.
        // The lines are counted in the line pass and the angles in the angle pass.
        int count = clickType == 1 ? angleList.Count : lineList.Count;
        StartCoroutine(ClickGameObject(go, pointPos, call,() => {
            // Trace with 2 lines and 3 angles: the calls run (0,0), (1,0), then the index resets
            // and the type moves on to (0,1), (1,1), (2,1), and the last click starts End.
            if (index < count - 1)
            {
                index++;
                StartCoroutine(Move(index, clickType, call));
            }
            else if(index == count - 1)
            {
                if (clickType < 1)
                {
                    index = 0;
                    clickType++;
                    StartCoroutine(Move(index, clickType, call));
                }
                else
                {
                    StartCoroutine(End(call));
                }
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
        // The pointer is hidden 0.5 s after the last click, and the caller is notified 2 s after
        // that.
        yield return new WaitForSeconds(0.5f);
        gameObject.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(2f);
        call();
        // A graph looked up by name gets its saved type, icon and mission limit back, while a
        // graph built from points is deselected and destroyed.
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
    /// 停止引导
    /// </summary>
    public override void StopGuide()
    {
        base.StopGuide();
        // StopAllCoroutines stops whichever chain step is running. No further step starts, so End
        // and its callback never run.
        StopAllCoroutines();
        StartCoroutine(Stop());
    }
    IEnumerator Stop()
    {
        //等待其他引导。跳过当前步操作时的操作结束
        yield return new WaitForEndOfFrame();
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
        // Waits 0.5 s, then swaps which of the pointer's first two children is visible for 0.5 s
        // around the simulated click. The click goes to whichever GraphUse, LineButtonUse or
        // AngleUse component the target has.
        yield return new WaitForSeconds(0.5f);
        TipClick(clickPos);
        transform.GetChild(0).localScale = Vector3.zero;
        transform.GetChild(1).localScale = Vector3.one;
        GraphUse gu = go.GetComponent<GraphUse>();
        LineButtonUse lu = go.GetComponent<LineButtonUse>();
        AngleUse au = go.GetComponent<AngleUse>();
        if (gu != null)
        {
            gu.ClickGraph(false);
        }
        if(lu != null)
        {
            lu.Click();
        }
        if(au != null)
        {
            au.Click();
        }
        yield return new WaitForSeconds(0.5f);
        transform.GetChild(0).localScale = Vector3.one;
        transform.GetChild(1).localScale = Vector3.zero;
        // clickEnd runs only after the click animation, which is what keeps the steps in order.
        clickEnd();
    }

    private void TipClick(Vector3 pos)
    {
        if (!showClickTip)
        {
            return;
        }
        // The tip text is created under MissionManager's parent, 150 units above the click point,
        // and it destroys itself after 1 s.
        GameObject tip = Instantiate(Resources.Load("Guide/guideClickTip"), MissionManager.Instance.transform.parent) as GameObject;
        tip.transform.localPosition = new Vector3(pos.x, pos.y + 150f, 0);
        tip.transform.localScale = Vector3.one;
        tip.GetComponent<Text>().fontSize = 100;
        tip.GetComponent<Text>().text = "按一下！";
        Destroy(tip, 1f);
    }
}
