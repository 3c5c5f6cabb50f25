/*
 * Drives one shape on the puzzle panel. It draws the shape's edges, tracks which edges, angles and
 * parallel-side flags the player picks while the shape is chosen, and promotes the shape to a more
 * specific type when the picks show a property, such as two matching sides turning a triangle into
 * an isosceles one. CheckLines, CheckAngle and CheckParallelLines each take one clicked element
 * and only accept it if it is in the matching Event list. A rejected click calls NoChoose, which
 * resets the selection and deselects the shape. Each promotion runs IconUpgrade, which after a
 * short wait calls ChangeIcon to swap the sprite, refresh the skill and check the mission list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraphUse : MonoBehaviour
{
    /// <summary>
    /// Set true by SetActive when the edges are shown, and false by Clear.
    /// </summary>
    public bool isActive;
    /// <summary>
    /// Read only by CheckParallelLines: when every candidate parallel side is chosen and this is
    /// true, the click ends in NoChoose instead of a type change.
    /// </summary>
    public bool isFinish;
    /// <summary>
    /// Kept in order around the shape: edge i runs from Points[i] to Points[i+1], and the last
    /// point wraps to Points[0]. MinCenterToEdge, AddPoint, GetGraphAllParallelLines and
    /// CheckGraphAngle all rely on this order.
    /// </summary>
    public List<GameObject> Points;
    /// <summary>
    /// Edge objects made by PaintLine. For a circle shape, Lines[0] carries the CircleUse whose
    /// CenterPoint the radius checks read.
    /// </summary>
    public List<GameObject> Lines;
    /// <summary>
    /// Edges picked in the current selection. The first entry is the reference whose EdgeGroup
    /// every later pick must share.
    /// </summary>
    public List<GameObject> ChooseLines = new List<GameObject>();
    /// <summary>
    /// Edge buttons that belong to this shape, filled by CheckGraphLineButton. Only these can be
    /// picked, and BeChoose and NoChoose switch their clicking on and off.
    /// </summary>
    public List<GameObject> EventLines;
    /// <summary>
    /// Angles picked in the current selection; the first entry is the one later picks are compared
    /// against.
    /// </summary>
    public List<GameObject> ChooseAngle = new List<GameObject>();
    /// <summary>
    /// Angles of this shape, filled by CheckGraphAngle; a click on any other angle deselects the
    /// shape.
    /// </summary>
    public List<GameObject> EventAngle;
    /// <summary>
    /// Sides carrying a parallel flag that lie on an edge of this shape, filled by
    /// GetGraphAllParallelLines.
    /// </summary>
    public List<GameObject> EventParallelLines;
    /// <summary>
    /// Sides picked through their parallel flags. Unlike the other choose lists, NoChoose keeps a
    /// finished pair here, so the count grows by pairs across selections.
    /// </summary>
    public List<GameObject> ChooseParallelLines = new List<GameObject>();
    /// <summary>
    /// Flags clicked in the current selection; NoChoose always empties it.
    /// </summary>
    public List<GameObject> ChooseParallelFlags = new List<GameObject>();
    /// <summary>
    /// Incremented at the end of every ChangeIcon. A value of -1 makes that one call skip the tip
    /// text and the mission check.
    /// </summary>
    public int GraphLevel { get; set; }
    private GraphSkillUse graphSkill;
    /// <summary>
    /// Current type. Each promotion rewrites it, and ChangeIcon reads it when passed 无.
    /// </summary>
    public GraphType MyType;
    /// <summary>
    /// Only compared with 圆: it decides whether Clear resets a circle and whether BeChoose shows
    /// radius handles.
    /// </summary>
    public GraphType FinishType;
    /// <summary>
    /// Type handed to ChangeIcon by CreateIcon for the first icon, and copied into MyType by Start
    /// when MyType is 无.
    /// </summary>
    public GraphType GraphSkill;
    /// <summary>
    /// The running icon scale animation, held so the next IconUpgrade can stop it.
    /// </summary>
    Coroutine upgradeCoroutine;
    /// <summary>
    /// Set by SetMissionLimit. When false, ChangeIcon hides the icon block and does not mark or
    /// animate a found mission.
    /// </summary>
    bool canCheckMission = true;

    void Start()
    {
        // AddGrapSkill may already have attached the component. Without this guard a second
        // GraphSkillUse would be added. It comes first, as CreateIcon's ChangeIcon uses it.
        if (graphSkill == null) graphSkill = gameObject.AddComponent<GraphSkillUse>();
        // A shape gets an icon when it has a type other than 无 or 圆, or when GraphSkill names one.
        // So a plain circle with GraphSkill 无 gets no icon, and the steps that need an icon are
        // skipped for it.
        if ((MyType != GraphType.无 && MyType != GraphType.圆) || GraphSkill != GraphType.无)
        {
            if (MyType == GraphType.无) MyType = GraphSkill;
            // Must run before MinCenterToEdge, which reads the GraphIcon child that CreateIcon
            // instantiates. Its ChangeIcon call also raises GraphLevel.
            CreateIcon();
            MinCenterToEdge();
            // ChangeIcon has already raised GraphLevel once here. A shape that starts at 0 is
            // therefore at 1 and keeps its current sprite. A shape set to -1 skips the mission
            // check, reaches 0, and switches to the _01 sprite variant.
            if (GraphLevel == 0) ChangeActiveIcon(1);
        }
        // GetGraphAllParallelLines also returns by itself for shapes with fewer than four points.
        if (MyType != GraphType.圆) GetGraphAllParallelLines();
    }

    public void AddGrapSkill()
    {
        graphSkill = gameObject.AddComponent<GraphSkillUse>();
    }

    /// <summary>
    /// 求图形内部点到边的最近距离
    /// </summary>
    void MinCenterToEdge()
    {
        // With an empty Points list the loop never runs and 10000 reaches SetMinDistance
        // unchanged.
        float min = 10000;
        for (int i = 0; i < Points.Count; i++)
        {
            GameObject point0 = Points[i];
            GameObject point1 = null;
            if (i == Points.Count - 1) point1 = Points[0];
            else point1 = Points[i + 1];
            // Measures from the shape's own local position to each edge, using the same point
            // pairs and wrap-around as the edges themselves.
            float distance = UsualPanelUse.Instance.geometryAlgorithm.pointToLine(
                point0.transform.localPosition, point1.transform.localPosition,
                transform.localPosition);
            if (distance < min) min = distance;
        }
        // The int overload of Random.Range excludes its upper bound, so each channel is 0..254
        // divided by 255. Only the tint varies between shapes; the alpha is fixed.
        Color meshColor = new Color(UnityEngine.Random.Range(0, 255) / 255.0f, UnityEngine.Random.Range(0, 255) / 255.0f,
            UnityEngine.Random.Range(0, 255) / 255.0f, 0.1764706f);
        GetComponentInChildren<GraphIcon>().SetMinDistance(min, Points, meshColor);
    }

    /// <summary>
    /// 检查是否 输入和选中的点是相同的
    /// </summary>
    /// <param name="choose"></param>
    /// <returns></returns>
    public bool CheckPoints(List<GameObject> choose)
    {
        //选中的点数量等于自己拥有的点
        if (choose.Count != Points.Count)
        {
            return false;
        }
        foreach (GameObject col in choose)
        {
            if (!Points.Contains(col))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 给图形添加点
    /// </summary>
    public void AddPoint(List<GameObject> points)
    {
        // Appends to Points and Lines and keeps what is already there. Line names restart at
        // _line0 on every call.
        int count = points.Count;
        for (int i = 0; i < count; i++)
        {
            GameObject point0 = points[i];
            GameObject point1 = null;
            // Closes the loop. For 3 points this draws 0→1, 1→2 and 2→0, so Lines[k] always starts
            // at the k-th added point.
            if (i == count - 1) point1 = points[0];
            else point1 = points[i + 1];
            GameObject lineObj = PaintLine(point0, point1);
            lineObj.name = gameObject.name + "_line" + i;
            Lines.Add(lineObj);
            Points.Add(points[i]);
        }
    }

    /// <summary>
    /// 根据两点连成线
    /// </summary>
    /// <param name="point1"></param>
    /// <param name="point2"></param>
    GameObject PaintLine(GameObject point1, GameObject point2)
    {
        Vector2 v1 = point1.transform.localPosition;
        Vector2 v2 = point2.transform.localPosition;
        float distance = Vector2.Distance(v1, v2);//两点的距离
        // The sprite's length runs along local y, which is why 90 degrees is taken off the
        // direction angle below.
        Vector2 dir = v1 - v2;
        Vector2 mid = new Vector2((v1.x + v2.x) * 0.5f, (v1.y + v2.y) * 0.5f);//两点中点
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;//反正切角度
        angle -= 90;
        // Example: v1=(0,100), v2=(0,0) gives dir (0,100), atan2 90°, angle 0, so the line stands
        // upright with height 100 at (0,50). Swapping the points gives atan2 -90°, then -180,
        // which becomes 180.
        if (angle < 0) angle += 360;
        // The line is parented to the StageManager's Line container beside the panel, not under
        // this shape.
        GameObject g = Instantiate(Resources.Load<GameObject>("Line"), UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>().Line);
        RectTransform rect = g.transform as RectTransform;
        // Width 20, and the height spans the full distance between the two points.
        rect.sizeDelta = new Vector2(20, distance);
        rect.localEulerAngles = new Vector3(0, 0, angle);
        rect.anchoredPosition = mid;
        // The two transforms stored here are what CheckGraphLineButton and PointInLine later read
        // as Points[0] and Points[1].
        g.GetComponent<LineUse>().Points.Clear();
        g.GetComponent<LineUse>().Points.Add(point1.transform);
        g.GetComponent<LineUse>().Points.Add(point2.transform);
        g.GetComponent<Image>().color = ColorModel.LINE_ACTIVE;
        return g;
    }

    /// <summary>
    /// 激活线
    /// </summary>
    public void SetActive()
    {
        isActive = true;
        foreach (GameObject line in Lines)
        {
            line.SetActive(true);
        }
    }

    /// <summary>
    /// 清空
    /// </summary>
    public void Clear()
    {
        isActive = false;
        foreach (GameObject line in Lines)
        {
            // Chosen by FinishType rather than MyType. Circle edges stay visible and are reset
            // through CircleUse; every other edge is hidden.
            if (FinishType == GraphType.圆)
            {
                line.GetComponent<CircleUse>().Clear();
            }
            else
            {
                line.SetActive(false);
            }
        }
    }

    public void CheckLines(GameObject line)
    {
        // An edge that is not this shape's falls through to NoChoose at the end, deselecting the
        // shape.
        if (EventLines.Contains(line))
        {
            // Clicking an edge that is already picked cancels the whole selection, not just that
            // edge.
            if (ChooseLines.Contains(line))
            {
                NoChoose();
                return;
            }
            LineButtonUse buttonUse = line.GetComponent<LineButtonUse>();
            buttonUse.OpenClickLineImg();
            if (ChooseLines.Count == 0) {
                ChooseLines.Add(line);
                // Picks 1–4 play clips 1–4. The fifth gives 0, which is bumped to 1, and the sixth
                // gives 1 again.
                var clipIndex = ChooseLines.Count % 5;
                if (clipIndex == 0)
                    clipIndex = 1;
                AudioManager.Instance.Play(DefineModel.AudioType.图形选择进化条件音效, clipIndex);
            }
            else
            {
                // Every later edge is compared with the first pick only, not with the most recent
                // one.
                LineButtonUse linebutton = ChooseLines[0].GetComponent<LineButtonUse>();
                bool haveSame = false;
                foreach (string group in buttonUse.EdgeGroup)
                {
                    // Blank group names are skipped, so two edges that share only a blank entry do
                    // not count as matching.
                    if (string.IsNullOrEmpty(group)) continue;
                    if (linebutton.EdgeGroup.Contains(group))
                    {
                        haveSame = true;
                        break;
                    }
                }
                if (haveSame)
                {
                    ChooseLines.Add(line);
                    var clipIndex = ChooseLines.Count % 5;
                    if (clipIndex == 0)
                        clipIndex = 1;
                    AudioManager.Instance.Play(DefineModel.AudioType.图形选择进化条件音效, clipIndex);
                }
                else
                {
                    NoChoose();
                    return;
                }
            }
            // ChooseLines is not cleared after a promotion, so counting carries on. A triangle
            // with two matching picks becomes 等腰三角形, and a third matching pick then meets the
            // 等腰三角形 case with a count of 3 and becomes 等边三角形.
            switch (MyType)
            {
                case GraphType.三角形:
                    if (ChooseLines.Count == 2)
                    {
                        ShowGroupLineEffect();
                        MyType = GraphType.等腰三角形;
                        StartCoroutine(IconUpgrade());
                    }
                    else if (ChooseLines.Count == 3)
                    {
                        ShowGroupLineEffect();
                        MyType = GraphType.等边三角形;
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.等腰三角形:
                    if (ChooseLines.Count == 3)
                    {
                        ShowGroupLineEffect();
                        MyType = GraphType.等边三角形;
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.等边三角形:
                    break;
                case GraphType.直角三角形:
                    if (ChooseLines.Count == 2)
                    {
                        ShowGroupLineEffect();
                        MyType = GraphType.等腰直角三角形;
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.等腰直角三角形:
                    break;
                case GraphType.四边形:
                    // Four sides in one group on a general quadrilateral means all sides match, so
                    // it jumps straight to 菱形.
                    if (ChooseLines.Count == 4)
                    {
                        ShowGroupLineEffect();
                        MyType = GraphType.菱形;
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.梯形:
                    break;
                case GraphType.平行四边形:
                    if (ChooseLines.Count == 4)
                    {
                        ShowGroupLineEffect();
                        MyType = GraphType.菱形;
                        StartCoroutine(IconUpgrade());
                    }
                    else
                    {
                    }
                    break;
                case GraphType.矩形:
                    if (ChooseLines.Count == 4)
                    {
                        ShowGroupLineEffect();
                        MyType = GraphType.正方形;
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.菱形:
                    break;
                case GraphType.正方形:
                    break;
                default:
                    break;
            }
            return;
        }
        NoChoose();
    }

    void ShowGroupLineEffect()
    {
        graphSkill.ShowGroupLineEffect();
    }

    public void CheckAngle(GameObject angle)
    {
        // Angles of other shapes fall through to NoChoose at the end.
        if (EventAngle.Contains(angle))
        {
            if (ChooseAngle.Contains(angle))
            {
                NoChoose();
                return;
            }
            if (ChooseAngle.Count == 0)
            {
                ChooseAngle.Add(angle);
                var clipIndex = ChooseAngle.Count % 5;
                if (clipIndex == 0)
                    clipIndex = 1;
                AudioManager.Instance.Play(DefineModel.AudioType.图形选择进化条件音效, clipIndex);
            }
            else if (ChooseAngle.Count > 0)
            {
                AngleUse angleUse = angle.GetComponent<AngleUse>();
                AngleUse chooseAngleUse = ChooseAngle[0].GetComponent<AngleUse>();
                //等腰三角形 可以 有两个其他的角
                if (ChooseAngle.Count == 2 && angleUse.MyType == AngleUse.AngleType.Right)
                {
                    ChooseAngle.Add(angle);
                    var clipIndex = ChooseAngle.Count % 5;
                    if (clipIndex == 0)
                        clipIndex = 1;
                    AudioManager.Instance.Play(DefineModel.AudioType.图形选择进化条件音效, clipIndex);
                }
                else if (angleUse.MyType == chooseAngleUse.MyType)
                {
                    // Right angles match each other without any group check, so any set of
                    // them can be chosen together.
                    if (angleUse.MyType == AngleUse.AngleType.Right)
                    {
                        ChooseAngle.Add(angle);
                        var clipIndex = ChooseAngle.Count % 5;
                        if (clipIndex == 0)
                            clipIndex = 1;
                        AudioManager.Instance.Play(DefineModel.AudioType.图形选择进化条件音效, clipIndex);
                        //所有无角度都可以选择在一起 为了直角三角形进化
                    }
                    else
                    {
                        // Non-right angles of the same type must also share a non-blank AngleGroup
                        // with the first pick.
                        bool haveSame = false;
                        foreach (string group in angleUse.AngleGroup)
                        {
                            if (string.IsNullOrEmpty(group)) continue;
                            if (chooseAngleUse.AngleGroup.Contains(group))
                            {
                                haveSame = true;
                                break;
                            }
                        }
                        if (haveSame)
                        {
                            ChooseAngle.Add(angle);
                            var clipIndex = ChooseAngle.Count % 5;
                            if (clipIndex == 0)
                                clipIndex = 1;
                            AudioManager.Instance.Play(DefineModel.AudioType.图形选择进化条件音效, clipIndex);
                        }
                        else
                        {
                            NoChoose();
                            return;
                        }
                    }
                }
                else
                {
                    NoChoose();
                    return;
                }
            }
            // Example: on a triangle, two same-group angles give a count of 2 and 等腰三角形. Picking a
            // right angle then hits the exception above, making the count 3 with ChooseAngle[2]
            // right, so the shape becomes 等腰直角三角形.
            switch (MyType)
            {
                case GraphType.三角形:
                    if (ChooseAngle.Count == 2)
                    {
                        graphSkill.ShowChooseAngleEffect();
                        MyType = GraphType.等腰三角形;
                        StartCoroutine(IconUpgrade());
                    }
                    else if (ChooseAngle.Count == 1 && angle.GetComponent<AngleUse>().MyType == AngleUse.AngleType.Right)
                    {
                        graphSkill.ShowChooseAngleEffect();
                        MyType = GraphType.直角三角形;
                        ChooseAngle.Clear();
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.等腰三角形:
                    // A count of 1 here means the shape became isosceles some other way, such as
                    // through CheckLines, and the first angle picked is right.
                    if (ChooseAngle.Count == 1)
                    {
                        //判断angle是否是无角度 用于等腰直角三角形的进化
                        if (angle.GetComponent<AngleUse>().MyType == AngleUse.AngleType.Right)
                        {
                            graphSkill.ShowChooseAngleEffect();
                            MyType = GraphType.等腰直角三角形;
                            ChooseAngle.Clear();
                            StartCoroutine(IconUpgrade());
                        }
                    }
                    else if (ChooseAngle.Count == 3)
                    {
                        //判断ChooseAngle[2]是不是无角度
                        if (ChooseAngle[2].GetComponent<AngleUse>().MyType == AngleUse.AngleType.Right)
                        {
                            //等腰直角三角形
                            graphSkill.ShowChooseAngleEffect();
                            MyType = GraphType.等腰直角三角形;
                            StartCoroutine(IconUpgrade());
                        }
                        else
                        {
                            //等边三角形
                            graphSkill.ShowChooseAngleEffect();
                            MyType = GraphType.等边三角形;
                            StartCoroutine(IconUpgrade());
                        }
                    }
                    break;
                case GraphType.等边三角形:
                    break;
                case GraphType.直角三角形:
                    if (ChooseAngle.Count == 2)
                    {
                        graphSkill.ShowChooseAngleEffect();
                        MyType = GraphType.等腰直角三角形;
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.等腰直角三角形:
                    break;
                case GraphType.四边形:
                    // Four angles of one type on a quadrilateral, with a shared group unless they
                    // are right angles, promote it to 矩形.
                    if (ChooseAngle.Count == 4)
                    {
                        graphSkill.ShowChooseAngleEffect();
                        MyType = GraphType.矩形;
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.梯形:
                    break;
                case GraphType.平行四边形:
                    if (ChooseAngle.Count == 4)
                    {
                        graphSkill.ShowChooseAngleEffect();
                        MyType = GraphType.矩形;
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.矩形:
                    break;
                case GraphType.菱形:
                    // Equal sides plus four matching angles make a square.
                    if (ChooseAngle.Count == 4)
                    {
                        graphSkill.ShowChooseAngleEffect();
                        MyType = GraphType.正方形;
                        StartCoroutine(IconUpgrade());
                    }
                    break;
                case GraphType.正方形:
                    break;
                default:
                    break;
            }
            return;
        }
        NoChoose();
    }

    /// <summary>
    /// 获得这个图形上所有的平行边符号，不限制是否是它的边
    /// </summary>
    public void GetGraphAllParallelLines()
    {
        // Triangles and shapes with fewer points get no parallel-side candidates.
        if (Points.Count < 4) return;
        ParallelFlagSlider[] allFlag = UsualPanelUse.Instance.transform.GetComponentsInChildren<ParallelFlagSlider>();
        GameObject oldLine = null;
        foreach (ParallelFlagSlider pf in allFlag)
        {
            // This skips a flag only when its line equals the line of the flag just before it.
            // Repeats further apart are caught by the Contains check below.
            if (oldLine == pf.Line) continue;//线一样的跳过
            oldLine = pf.Line;
            if (!EventParallelLines.Contains(oldLine))
            {
                LineUse lu = oldLine.GetComponent<LineUse>();
                // A flagged side qualifies when its LineUse holds both endpoints of some edge of
                // this shape, found by the same wrap-around walk as the edges.
                for (int i = 0; i < Points.Count; i++)
                {
                    GameObject g1 = Points[i];
                    GameObject g2 = null;
                    if (i == Points.Count - 1) g2 = Points[0];
                    else g2 = Points[i + 1];
                    if (lu.Points.Contains(g1.transform) && lu.Points.Contains(g2.transform))
                    {
                        EventParallelLines.Add(oldLine);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 检测是否点中平行符号面板上的平行边符号
    /// </summary>
    /// <param name="flag"></param>
    public void CheckParallelLines(GameObject flag)
    {
        GameObject line = flag.GetComponent<ParallelFlagSlider>().Line;
        string parallelGroup=flag.GetComponent<ParallelFlagSlider>().ParallelGroup;
        //如果点中了一个边符号
        if (EventParallelLines.Contains(line))
        {
            // Clicking an already chosen side cancels the current selection.
            if(ChooseParallelLines.Contains(line))
            {
                NoChoose();
                return;
            }
            ///存在这样一种情况，两个边被选中，是四边形中的两个对边，但是没有平行
            ///因为两个对边都没有平行，所以在没有限制是否相同平行符号的情况下，就选中成功了
            bool accepted = true;//默认选择成功
            // With zero or two sides already chosen, accepted stays true and any side in
            // EventParallelLines is accepted. The group check only runs at counts 1 and 3.
            if (ChooseParallelLines.Count > 0)
            {
                // Collects every flag on the panel attached to the first chosen side, and accepts
                // when any of them shares the clicked flag's group. If that side has no flags, the
                // loop never runs and the pick stays accepted.
                if (ChooseParallelLines.Count == 1)
                {
                    ParallelFlagSlider[] flags = Array.FindAll(UsualPanelUse.Instance.GetComponentsInChildren<ParallelFlagSlider>(), f => f.Line == ChooseParallelLines[0]);
                    foreach (ParallelFlagSlider pfs in flags)
                    {
                        if (pfs.ParallelGroup == parallelGroup)
                        {
                            accepted = true;
                            break;
                        }
                        else accepted = false;
                    }
                }
                else if (ChooseParallelLines.Count ==3)
                {
                    //如果选择的线都在2个以上，那就一定至少有2对平行线，那么新选择的线一定会和最后选择的产生联系
                    ParallelFlagSlider[] flags = Array.FindAll(UsualPanelUse.Instance.GetComponentsInChildren<ParallelFlagSlider>(), f => f.Line == ChooseParallelLines[2]);
                    foreach (ParallelFlagSlider pfs in flags)
                    {
                        if (pfs.ParallelGroup == parallelGroup)
                        {
                            accepted = true;
                            break;
                        }
                        else accepted = false;
                    }
                }
            }
            if (!accepted)
            {
                NoChoose();
                return;
            }
            ChooseParallelLines.Add(line);
            ChooseParallelFlags.Add(flag);
            int chooseCount = ChooseParallelLines.Count;
            // Example: a quadrilateral whose sides are all candidates. Picking two sides from one
            // group gives a count of 2 and 梯形. A third pick is then free, and a fourth from the
            // third's group gives 4 and 平行四边形. If the fourth is refused, NoChoose drops only the
            // third.
            if (EventParallelLines.Count == chooseCount)
            {
                //如果图形没有完成，就可以复位图形激活符号
                if (isFinish == false)
                {
                    switch (MyType)
                    {
                        case GraphType.四边形:
                            if (chooseCount == 2)
                            {
                                AudioManager.Instance.Play(DefineModel.AudioType.平行激活);

                                graphSkill.ShowParallelFlagEffect();
                                MyType = GraphType.梯形;
                                StartCoroutine(IconUpgrade());
                            }
                            else if (chooseCount == 4)
                            {
                                AudioManager.Instance.Play(DefineModel.AudioType.平行激活);
                                
                                graphSkill.ShowParallelFlagEffect();
                                MyType = GraphType.平行四边形;
                                StartCoroutine(IconUpgrade());
                            }
                            break;
                        case GraphType.梯形:
                            if (chooseCount == 4)
                            {
                                AudioManager.Instance.Play(DefineModel.AudioType.平行激活);
                                
                                graphSkill.ShowParallelFlagEffect();
                                MyType = GraphType.平行四边形;
                                StartCoroutine(IconUpgrade());
                            }
                            break;
                        case GraphType.平行四边形:
                            break;
                        case GraphType.矩形:
                            break;
                        case GraphType.菱形:
                            break;
                        case GraphType.正方形:
                            break;
                        default:
                            break;
                    }
                    return;
                }
            }
            else
            {
                // The same promotions apply while candidate sides remain unpicked; the isFinish
                // check only matters once all of them are chosen.
                switch (MyType)
                {
                    case GraphType.四边形:
                        if (chooseCount == 2)
                        {
                            AudioManager.Instance.Play(DefineModel.AudioType.平行激活);
                            
                            graphSkill.ShowParallelFlagEffect();
                            MyType = GraphType.梯形;
                            StartCoroutine(IconUpgrade());
                        }
                        else if (chooseCount == 4)
                        {
                            AudioManager.Instance.Play(DefineModel.AudioType.平行激活);
                            
                            graphSkill.ShowParallelFlagEffect();
                            MyType = GraphType.平行四边形;
                            StartCoroutine(IconUpgrade());
                        }
                        break;
                    case GraphType.梯形:
                        if (chooseCount == 4)
                        {
                            AudioManager.Instance.Play(DefineModel.AudioType.平行激活);
                            
                            graphSkill.ShowParallelFlagEffect();
                            MyType = GraphType.平行四边形;
                            StartCoroutine(IconUpgrade());
                        }
                        break;
                    case GraphType.平行四边形:
                        break;
                    case GraphType.矩形:
                        break;
                    case GraphType.菱形:
                        break;
                    case GraphType.正方形:
                        break;
                    default:
                        break;
                }
                return;
            }
        }
        // Also reached when every candidate is chosen on a finished shape.
        NoChoose();
    }

    void ChangeActiveIcon(int activeType)
    {
        // Example: a sprite named SJX_01 is cut to SJX. An activeType of 0 loads
        // Sprite/GraphIcon/SJX, and 1 loads Sprite/GraphIcon/SJX_01.
        string spritePath = "Sprite/GraphIcon/";
        GraphIcon icon = GetComponentInChildren<GraphIcon>();
        // A shape without an icon, such as a plain circle, is left untouched.
        if (icon == null) return;
        Image iconImg = icon.gameObject.GetComponent<Image>();
        string fileName = iconImg.sprite.name;
        if (fileName.IndexOf("_") > -1) fileName = fileName.Substring(0, fileName.IndexOf("_"));
        spritePath += fileName;
        if (activeType > 0)
        {
            spritePath += "_0" + activeType;
        }
        iconImg.sprite = Resources.Load<Sprite>(spritePath);
    }

    //单独拿出来写，方便进化的时候执行前等0.1秒
    IEnumerator IconUpgrade()
    {
        // Only one scale animation runs per shape; a newer upgrade stops the older one before
        // starting its own.
        if (upgradeCoroutine != null)
        {
            StopCoroutine(upgradeCoroutine);
        }
        // The wait comes before the sound and the scale so that promotion effects shown by the
        // caller play first.
        yield return new WaitForSeconds(0.1f);
        GraphIcon icon = GetComponentInChildren<GraphIcon>();
        AudioManager.Instance.Play(DefineModel.AudioType.图形进行进化音效);
        // Passing 无 makes ChangeIcon read MyType when the animation ends, so the icon shows the
        // type current at that moment. upgrade=false whitens the icon and runs the mission check.
        upgradeCoroutine = StartCoroutine(icon.UpgradeScale(() => { ChangeIcon(GraphType.无, false); }));
    }

    public string IconSpritePath(GraphType mt)
    {
        string spritePath = "Sprite/GraphIcon/";
        // Types without a case, such as 无, 等腰梯形 and 圆, return the bare folder path.
        switch (mt)
        {
            case GraphType.三角形:
                spritePath += "SJX";
                break;
            case GraphType.等腰三角形:
                spritePath += "DYSJX";
                break;
            case GraphType.等边三角形:
                spritePath += "DBSJX";
                break;
            case GraphType.直角三角形:
                spritePath += "ZJSJX";
                break;
            case GraphType.等腰直角三角形:
                spritePath += "DYZJSJX";
                break;
            case GraphType.四边形:
                spritePath += "SBX";
                break;
            case GraphType.梯形:
                spritePath += "TX";
                break;
            case GraphType.平行四边形:
                spritePath += "PXSBX";
                break;
            case GraphType.矩形:
                spritePath += "JX";
                break;
            case GraphType.菱形:
                spritePath += "LX";
                break;
            case GraphType.正方形:
                spritePath += "ZFX";
                break;
            default:
                break;
        }
        return spritePath;
    }

    public void ChangeIcon(GraphType mt = GraphType.无, bool upgrade = false)
    {
        // 无 means the current MyType, which is what IconUpgrade's callback relies on.
        if (mt == GraphType.无) mt = MyType;
        string spritePath = IconSpritePath(mt);
        GraphIcon myIcon = GetComponentInChildren<GraphIcon>();
        Image iconImg = myIcon.gameObject.GetComponent<Image>();
        //如果不是正在进化，那么就等全部完成之后再激活方块的提交
        if (!upgrade)
        {
            iconImg.color = Color.white;
        }
        iconImg.sprite = Resources.Load<Sprite>(spritePath);
        if (!canCheckMission)
        {
            myIcon.HideBlock = true;
        }

        //生成技能特效
        graphSkill.CheckGraphSkill();

        //cycletext的图形，也是要检查自己的任务的
        if (GraphLevel > -1 && !upgrade)
        {
            TipGraphText(mt);
            // A null result means no mission matched, and nothing further is shown.
            Transform compTransform = MissionManager.Instance.CheckMission(this);
            //如果找到的任务是空的(或者这是一个cycletext)，那么也不显示特效
            if (compTransform != null && canCheckMission)
            {
                //把compTransform标记为完成任务的图形上的任务
                compTransform.GetComponent<MissionElementUse>().isFinish = true;
                // Both ends are mapped into the panel parent's local space, so the lightning's
                // start and end share one coordinate space.
                Vector3 wp = UsualPanelUse.Instance.transform.parent.worldToLocalMatrix.MultiplyPoint(transform.position);
                Vector3 mp = UsualPanelUse.Instance.transform.parent.worldToLocalMatrix.MultiplyPoint(compTransform.position);
                ChainLightning.Instance.StartMove(wp, mp, () =>
                {
                    MissionManager.Instance.MissionFinishPlay(compTransform);
                });
            }
        }

        // Counts every icon change. For example, Start's first call takes a shape from 0 to 1, or
        // from -1 to 0.
        GraphLevel++;
    }

    void TipGraphText(GraphType mt)
    {
        Transform parent = UsualPanelUse.Instance.LevelTip.transform.parent;
        // The tip appears over the shape, mapped into the tip's parent space with z flattened so
        // it sits in the UI plane.
        Vector3 mp = parent.worldToLocalMatrix.MultiplyPoint(transform.position);
        mp.z = 0;
        GameObject g = Instantiate(Resources.Load("GraphTextTip"), parent) as GameObject;
        g.transform.localPosition = mp;
        // The tip text is the type's enum name itself.
        g.GetComponent<GraphTextTip>().SetGraphTextTip(mt.ToString());
    }

    /// <summary>
    /// 图形被点击的方法
    /// </summary>
    /// <param name="isDoubleClick"></param>
    public void ClickGraph(bool isDoubleClick = false)
    {
        //如果是双击图形
        if (isDoubleClick)
        {
            ///在大年代的时候，双击图形没有反应
            if (StageDataManager.Instance.Age == 5) return;
            //直接发动技能
            graphSkill.PlaySkill();
        }
        else
        {
            AudioManager.Instance.Play(DefineModel.AudioType.选择一个图形);
            //执行正常的点击图形方法
            UsualPanelUse.Instance.ActiveGraph(this.gameObject);
        }
    }

    /// <summary>
    /// 转动圆的半径
    /// </summary>
    public void RotateCircleRadius(GameObject radius, GameObject origin)
    {
        graphSkill.RotateCircleRadius(radius, origin);
    }

    /// <summary>
    /// 生成图形上的icon
    /// </summary>
    void CreateIcon()
    {
        // The icon becomes this shape's first child at its center. NoChoose later reads
        // GetChild(0) as the GraphIcon.
        GameObject icon = Instantiate(Resources.Load<GameObject>("Icon"), transform);
        icon.transform.localPosition = Vector3.zero;
        // The sprite must be loaded before sizing, because the size below is taken from it.
        ChangeIcon(GraphSkill);
        Image iconImg = icon.GetComponent<Image>();
        icon.GetComponent<RectTransform>().sizeDelta = iconImg.sprite.rect.size;
    }

    /// <summary>
    /// 设置产生的角线是否可以点击
    /// </summary>
    /// <param name="lineActive"></param>
    void SetParallelAngleLinesActive(bool lineActive)
    {
        // Affects every ParallelAngleLinesUse on the panel, not only this shape's.
        ParallelAngleLinesUse[] lines = UsualPanelUse.Instance.GetComponentsInChildren<ParallelAngleLinesUse>();
        foreach (ParallelAngleLinesUse line in lines)
        {
            line.gameObject.GetComponent<Image>().raycastTarget = lineActive;
        }
    }

    /// <summary>
    /// 检查lines中的线是否是该图形激活的线
    /// </summary>
    /// <param name="lines"></param>
    public void CheckGraphLineButton(LineButtonUse[] lines)
    {
        foreach (LineButtonUse lu in lines)
        {
            if (MyType == GraphType.圆)
            {
                // A circle's edge buttons are its radii. A button counts when it joins the
                // circle's center to one of the circle's points, in either order.
                GameObject center = Lines[0].GetComponent<CircleUse>().CenterPoint;
                foreach (GameObject p in Points)
                {
                    //圆的半径 需要进行点的特殊处理
                    //这个点要和圆的原点一致  以为编辑端配置时必须给圆描点 所以圆包含边至少有2个。 下标0 0
                    if (center == lu.Points[0].gameObject && p == lu.Points[1].gameObject)
                    {
                        EventLines.Add(lu.gameObject);
                    }
                    if (center == lu.Points[1].gameObject && p == lu.Points[0].gameObject)
                    {
                        EventLines.Add(lu.gameObject);
                    }
                }
            }
            else
            {
                // Any button joining two of this shape's points qualifies, so a diagonal counts as
                // well as a side.
                if (Points.Contains(lu.Points[0].gameObject) && Points.Contains(lu.Points[1].gameObject))
                {
                    EventLines.Add(lu.gameObject);

                    // The skill is refreshed after each matching edge is added.
                    graphSkill.CheckGraphSkill();
                }
            }
        }
    }

    /// <summary>
    /// 检查单个线按钮是否在这个图形中
    /// </summary>
    /// <param name="line"></param>
    /// <param name="graph"></param>
    public void CheckGraphLineButton(LineButtonUse line, GameObject graph)
    {
        // Buttons belonging to the given shape itself are skipped. Unlike the array overload, this
        // one does not refresh the skill.
        if (gameObject != graph)
        {
            if (MyType == GraphType.圆)
            {
                GameObject center = Lines[0].GetComponent<CircleUse>().CenterPoint;
                foreach (GameObject p in Points)
                {
                    //圆的半径 需要进行点的特殊处理
                    //这个点要和圆的原点一致  以为编辑端配置时必须给圆描点 所以圆包含边至少有2个。 下标0 0
                    if (center == line.Points[0].gameObject && p == line.Points[1].gameObject)
                    {
                        EventLines.Add(line.gameObject);
                    }
                    if (center == line.Points[1].gameObject && p == line.Points[0].gameObject)
                    {
                        EventLines.Add(line.gameObject);
                    }
                }
            }
            else
            {
                if (Points.Contains(line.Points[0].gameObject) &&
                    Points.Contains(line.Points[1].gameObject))
                {
                    EventLines.Add(line.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// 检查angles中的角是否是该图形的角
    /// </summary>
    /// <param name="angles"></param>
    public void CheckGraphAngle(AngleUse[] angles)
    {
        List<AngleAttribute> allGraphAngle = new List<AngleAttribute>();
        for (int i = 0; i < Points.Count; i++)
        {
            AngleAttribute angle = new AngleAttribute();
            GameObject p0 = null;
            GameObject p1 = Points[i];
            GameObject p2 = null;
            // Each entry is a vertex with its two neighbours. For 4 points the triples are
            // (3,0,1), (0,1,2), (1,2,3) and (0,3,2). A list of one point would read Points[1], so
            // at least two are needed.
            if (i == 0)
            {
                p0 = Points[Points.Count - 1];
                p2 = Points[i + 1];
            }
            else if (i == Points.Count - 1)
            {
                p0 = Points[0];
                p2 = Points[i - 1];
            }
            else
            {
                p0 = Points[i - 1];
                p2 = Points[i + 1];
            }
            angle.InitPoint(p0, p1, p2);
            allGraphAngle.Add(angle);
        }
        foreach (AngleUse au in angles)
        {
            // Angles already listed are skipped, and the inner loop stops at the first vertex that
            // matches.
            if (!EventAngle.Contains(au.gameObject))
            {
                //如果EventAngle已经不包含它了
                foreach (AngleAttribute ag in allGraphAngle)
                {
                    if (ag.IsSameAngle(au.Points[0].gameObject, au.Points[1].gameObject, au.Points[2].gameObject))
                    {
                        EventAngle.Add(au.gameObject);
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 查询该点是否有在这个图形的边的上面
    /// 图形中有选中的点始终是激活的
    /// </summary>
    /// <returns></returns>
    bool PointInLine(Transform point)
    {
        // Returns true at the first edge the point lies on, within the tolerances passed to
        // PointInLine, and false when Lines is empty.
        bool isIn = false;
        foreach (GameObject l in Lines)
        {
            LineUse lu = l.GetComponent<LineUse>();
            isIn = UsualPanelUse.Instance.geometryAlgorithm.PointInLine(point.transform.localPosition,
                lu.Points[0].localPosition, lu.Points[1].localPosition, 10, 1f);
            if (isIn) return true;
        }
        return false;
    }

    /// <summary>
    /// 当图形被点击之后，它的为Icon为激活状态，然后需要其他未激活的线出现
    /// </summary>
    public void BeChoose()
    {
        //激活出现所有
        foreach (GameObject g in EventLines)
        {
            // Enables clicking on every edge button of this shape while it is chosen; NoChoose
            // disables them again.
            g.GetComponent<LineButtonUse>().CanClick(true);
            //如果这是一个圆的半径，就显示一个把手
            if (FinishType == GraphType.圆 && StageDataManager.Instance.Age == 12)
            {
                g.GetComponent<LineButtonUse>().Active();
                g.GetComponent<LineButtonUse>().ShowHandle();
                g.GetComponent<Image>().raycastTarget = true;
            }
        }
        SetActive();
        // Angle lines stay unclickable while a shape is chosen and are restored by NoChoose.
        SetParallelAngleLinesActive(false);
        // Shows the base sprite, without the _01 suffix, while the shape is chosen.
        ChangeActiveIcon(0);
    }

    /// <summary>
    /// 当图形未被选中时，关闭未激活的线
    /// </summary>
    public void NoChoose()
    {
        //关闭所有不属于他的图形
        Clear();
        // Edge and angle picks are always emptied, so any refused click starts those selections
        // over.
        ChooseLines.Clear();
        ChooseAngle.Clear();
        foreach (GameObject g in EventLines)
        {
            g.GetComponent<LineButtonUse>().CanClick(false);
            g.GetComponent<Image>().raycastTarget = false;
            g.GetComponent<LineButtonUse>().Clear();
        }
        foreach (GameObject g in EventAngle)
        {
            g.GetComponent<AngleUse>().Clear();
        }
        //因为需要保留有平行线中第一条没有错误
        //在复原平行符合的时候
        if (ChooseParallelLines.Count == 1)
        {
            ChooseParallelLines.Clear();
        }
        else if (ChooseParallelLines.Count == 3)
        {
            ChooseParallelLines.RemoveAt(2);
        }
        ChooseParallelFlags.Clear();
        // Restores the _01 sprite variant used while the shape is not chosen.
        ChangeActiveIcon(1);
        // The panel then has no chosen shape.
        UsualPanelUse.Instance.ChooseGraph = null;
        SetParallelAngleLinesActive(true);
        // A plain circle has no children and is skipped; an icon shape resets its GraphIcon here.
        if(transform.childCount>0)
        { 
            ///同时复原图形的多比例值
            ///判断图形是否有子类,如果是圆，是没有子类的
            ///这里不用复原圆的半径，因为这个检查每次只影响当前选择的图形。
            transform.GetChild(0).GetComponent<GraphIcon>().Clear();
        }
    }

    public void SetMissionLimit(bool b)
    {
        // Read by ChangeIcon on its next call only; it does not undo a mission already marked.
        canCheckMission = b;
    }

    /// <summary>
    /// 无 acts as "none": Start uses it to detect an unset MyType or GraphSkill, and ChangeIcon
    /// treats it as "use MyType".
    /// </summary>
    public enum GraphType
    {
        无,
        三角形, 等腰三角形, 等边三角形, 直角三角形, 等腰直角三角形,
        四边形, 梯形, 等腰梯形, 平行四边形, 矩形, 菱形, 正方形,
        圆
    }
}
