/*
 * Decides which animated shape "skill" its sibling GraphUse can fire, and then plays it.
 * CheckGraphSkill clears three work groups and rebuilds them from the current board: the graph's
 * points and shape lines, and the edge buttons and angles already produced. EquilateralGroup
 * receives LineUse lines that still need an edge button, and EquiangularGroup and
 * EquiangularGroup2 receive three-point AngleModel entries; a match sets graph.GraphSkill and
 * spawns a "graphSkill" marker. PlaySkill reads graph.GraphSkill and starts MoveAngle,
 * MoveRightAngle or the LoopRotateLine/RotateLine chain on those groups, then resets it to 无.
 * RotateCircleRadius and the Show* methods add circle radius buttons and edgeGroupEffect visuals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static DefineModel;
using LitJson;

/// <summary>
/// 图形技能
/// </summary>
public class GraphSkillUse : MonoBehaviour
{
    //点列表
    List<GameObject> Points;
    //线列表
    List<GameObject> Lines;
    //已生成的边线
    List<GameObject> EventLines;
    //已生成的角
    List<GameObject> EventAngle;
    List<GameObject> EventParallelLines;
    /// <summary>
    /// Selected edge buttons. Awake replaces this initial list with the one GraphUse exposes.
    /// </summary>
    List<GameObject> ChooseLines=new List<GameObject>();
    List<GameObject> ChooseAngle = new List<GameObject>();
    List<GameObject> ChooseParallelLines = new List<GameObject>();
    List<GameObject> ChooseParallelFlags = new List<GameObject>();
    /// <summary>
    /// LineUse shape lines whose edge button is still to be produced, in the order LoopRotateLine
    /// consumes them. CheckGraphSkill fills it and PlaySkill starts the chain at index 0.
    /// </summary>
    List<GameObject> EquilateralGroup = new List<GameObject>();
    /// <summary>
    /// AngleModel entries to turn into new angles, mostly ordered as previous point, vertex, next
    /// point. MoveAngle or MoveRightAngle makes one clone per entry.
    /// </summary>
    List<AngleModel> EquiangularGroup = new List<AngleModel>();
    /// <summary>
    /// Filled only by the 等腰直角三角形 check. PlaySkill animates these entries out of an existing
    /// AngleType.Other angle.
    /// </summary>
    List<AngleModel> EquiangularGroup2 = new List<AngleModel>();
    /// <summary>
    /// Marker instance shown while a skill is armed. PlaySkill destroys it, and CheckGraphSkill
    /// creates a new one only when this compares equal to null, which Unity reports for destroyed
    /// objects.
    /// </summary>
    GameObject GraphSkillEffect;
    /// <summary>
    /// The GraphUse on the same object. It supplies the point, line, edge and angle lists, MyType
    /// (the shape) and GraphSkill (the armed skill).
    /// </summary>
    GraphUse graph;
    
    private void Awake()
    {
        // Both CheckGraphSkill and PlaySkill use graph and these lists, so Awake has to run before
        // either is called. The lists are read once here, so later adds such as EventLines.Add go
        // into the lists GraphUse returned at that moment.
        graph = transform.GetComponent<GraphUse>();
        Points = graph.Points;
        Lines = graph.Lines;
        EventLines = graph.EventLines;
        EventAngle = graph.EventAngle;
        ChooseLines = graph.ChooseLines;
        ChooseAngle = graph.ChooseAngle;
        ChooseParallelFlags = graph.ChooseParallelFlags;
    }
    // Use this for initialization
    void Start()
    {
    }
    //播放技能
    public void PlaySkill()
    {
        // The success sound plays on every call, even when the armed skill has no animation.
        AudioManager.Instance.Play(DefineModel.AudioType.成功后放电音效);
        if(GraphSkillEffect)
        {
            // Removes the armed marker before the animation starts.
            Destroy(GraphSkillEffect);
        }
        // Switches on the skill armed by CheckGraphSkill, not on the shape's MyType. Cases with
        // only a break do nothing apart from the sound and the reset below.
        switch (graph.GraphSkill)
        {
            case GraphUse.GraphType.三角形:
                break;
            case GraphUse.GraphType.等腰三角形:
                // The angle route is tried before the edge route. CheckGraphSkill adds to
                // EquiangularGroup here only after matching an existing angle, or, for 等边三角形, only
                // when EventAngle has 1 or 2 entries, so EventAngle[0] exists as the animation
                // source.
                if (EquiangularGroup.Count>0)
                {
                    StartCoroutine(MoveAngle(EquiangularGroup, EventAngle[0]));
                }
                else
                {
                    // Starts the rotation chain at the first queued line. Each finished rotation
                    // starts the next one.
                    LoopRotateLine(0);
                }
                
                break;
            case GraphUse.GraphType.等边三角形:
                    if (EquiangularGroup.Count>0)
                    {
                        StartCoroutine(MoveAngle(EquiangularGroup, EventAngle[0]));
                    }
                    else
                    {
                        LoopRotateLine(0);
                    }
                break;
            case GraphUse.GraphType.直角三角形:
                // Right triangle: the one right-angle model found at a vertex is animated out from
                // the graph centre.
                StartCoroutine(MoveRightAngle(EquiangularGroup));
                break;
            case GraphUse.GraphType.等腰直角三角形:
                
                // The three checks are independent, so an isosceles right triangle can run a line
                // rotation and two angle animations at once.
                if (EquilateralGroup.Count>0)
                {
                    LoopRotateLine(0);
                }
                if (EquiangularGroup.Count>0)
                {
                    StartCoroutine(MoveRightAngle(EquiangularGroup));
                }
                if (EquiangularGroup2.Count>0)
                {
                    // The source is the first AngleType.Other angle. EquiangularGroup2 is filled
                    // only when such an angle sits on an acute corner, so a match is found
                    // whenever this block runs.
                    GameObject angle = null;
                    foreach (GameObject item in EventAngle)
                    {
                        if(item.GetComponent<AngleUse>().MyType==AngleUse.AngleType.Other)
                        {
                            angle = item;
                            break;
                        }
                    }
                    StartCoroutine(MoveAngle(EquiangularGroup2, angle));
                }
                break;
            case GraphUse.GraphType.四边形:
                break;
            case GraphUse.GraphType.梯形:
                break;
            case GraphUse.GraphType.平行四边形:
                break;
            case GraphUse.GraphType.矩形:
                // Rectangle: one model for each vertex that has no angle yet, all moving out
                // together.
                StartCoroutine(MoveRightAngle(EquiangularGroup));
                break;
            case GraphUse.GraphType.菱形:
                // Rhombus: the queued sides are rotated in turn, adjacent sides first (see the 菱形
                // check).
                LoopRotateLine(0);
                break;
            case GraphUse.GraphType.正方形:
                break;
            default:
                break;
        }
        // Disarms the skill so it fires only once. CheckGraphSkill must run again to arm it.
        graph.GraphSkill = GraphUse.GraphType.无;
    }
    //检查技能发动条件
    public void CheckGraphSkill()
    {
        //开放半径
        if (StageDataManager.Instance.Age == 5)
        {
            // At stage Age 5 nothing is checked. The groups and GraphSkill keep whatever they held
            // before.
            return;
        }
        // The groups are rebuilt from the current board on every call. GraphSkill is not cleared
        // here, so a value left from an earlier check stays until PlaySkill runs.
        EquiangularGroup.Clear();
        EquiangularGroup2.Clear();
        EquilateralGroup.Clear();
        // Only one shape branch runs, chosen by MyType. Shapes without a branch get empty groups.
        if (graph.MyType==GraphUse.GraphType.等腰三角形)
        {
            IsoscelesTriangleSkill();
        }
        else if (graph.MyType == GraphUse.GraphType.等腰直角三角形)
        {
            // When a right angle already exists, no right-angle model is queued further down.
            bool isRightAngle = false;
            foreach (var item in EventAngle)
            {
                if(item.GetComponent<AngleUse>().MyType==AngleUse.AngleType.Right)
                {
                    isRightAngle = true;
                    break;
                }
            }
            GameObject originTarget = null;
            // Walks the polygon vertices with wrap-around neighbours. With 3 points, i=0 uses
            // prev=2 and next=1, and i=2 uses prev=1 and next=0.
            for (int i = 0; i < Points.Count; i++)
            {
                int prev = i - 1;
                int next = i + 1;
                if (i == 0)
                {
                    prev = Points.Count - 1;
                }
                if (i == Points.Count - 1)
                {
                    next = 0;
                }
                Vector2 dir1 = Points[prev].transform.localPosition - Points[i].transform.localPosition;
                Vector2 dir2 = Points[next].transform.localPosition - Points[i].transform.localPosition;
                // Vector2.Angle returns an unsigned 0 to 180 degree value. A vertex counts as
                // right when it is within 1 degree of 90: 89.4 passes, 88.9 does not.
                float angle = Vector2.Angle(dir1, dir2);
                if (Mathf.Abs(angle - 90) < 1)
                {
                    // These flags mark whether an existing Other angle has its vertex (Points[1])
                    // at prev or at next, the two corners beside the right angle.
                    bool isSame1 = false;
                    bool isSame2 = false;
                    foreach (var item in EventAngle)
                    {
                        AngleUse ang = item.GetComponent<AngleUse>();
                        if (ang.MyType==AngleUse.AngleType.Other)
                        {
                            
                            if (ang.Points[1] == Points[prev].transform)
                            {
                                isSame1 = true;
                            }
                            if (ang.Points[1] == Points[next].transform)
                            {
                                isSame2 = true;
                            }
                        }
                    }
                    // When exactly one of the two corners has an angle, a copy is queued for the
                    // other corner, and that corner is the middle entry of the model. When both or
                    // neither have one, nothing is queued here.
                    if (isSame1==false && isSame2)
                    {
                        AngleModel model1 = new AngleModel();
                        model1.points.Add(Points[next]);
                        model1.points.Add(Points[prev]);
                        model1.points.Add(Points[i]);
                        EquiangularGroup2.Add(model1);
                        graph.GraphSkill = GraphUse.GraphType.等腰直角三角形;
                    }
                    else if (isSame1 && isSame2==false)
                    {
                        AngleModel model1 = new AngleModel();
                        model1.points.Add(Points[prev]);
                        model1.points.Add(Points[next]);
                        model1.points.Add(Points[i]);
                        EquiangularGroup2.Add(model1);
                        graph.GraphSkill = GraphUse.GraphType.等腰直角三角形;
                    }
                    // The right angle itself at vertex i is queued only if none exists on the
                    // board.
                    if (isRightAngle==false)
                    {
                        
                        AngleModel model2 = new AngleModel();
                        model2.points.Add(Points[prev]);
                        model2.points.Add(Points[i]);
                        model2.points.Add(Points[next]);
                        EquiangularGroup.Add(model2);
                        graph.GraphSkill = GraphUse.GraphType.等腰直角三角形;
                    }

                    // Checks which of the two legs, prev to i and next to i, already has an edge
                    // button.
                    bool haveAngleLine1 = false;
                    bool haveAngleLine2 = false;
                    foreach (var item in EventLines)
                    {
                        LineButtonUse line = item.GetComponent<LineButtonUse>();
                        if(line.Points.Contains(Points[prev].transform) && line.Points.Contains(Points[i].transform))
                        {
                            haveAngleLine1 = true;
                        }
                        if (line.Points.Contains(Points[next].transform) && line.Points.Contains(Points[i].transform))
                        {
                            haveAngleLine2 = true;
                        }
                    }

                    //如果已经生成有效线段，则不生成重复线段
                    if ((haveAngleLine1 && haveAngleLine2) || (!haveAngleLine1 && !haveAngleLine2))
                    {
                        break;
                    }
                    //是否有原始目标线段
                    

                    foreach (var item in Lines)
                    {
                        LineUse line = item.GetComponent<LineUse>();
                        if (line.Points.Contains(Points[prev].transform) && line.Points.Contains(Points[i].transform))
                        {
                            if (haveAngleLine1==false)
                            {
                                EquilateralGroup.Add(item);
                                
                            }
                            else
                            {
                                originTarget = item;
                            }
                            continue;
                        }
                        if (line.Points.Contains(Points[next].transform) && line.Points.Contains(Points[i].transform))
                        {
                            if (haveAngleLine2 == false)
                            {
                                EquilateralGroup.Add(item);
                            }
                            else
                            {
                                originTarget = item;
                            }
                            continue;
                        }
                    }
                    // Arms the skill and stops after the first right-angle vertex.
                    graph.GraphSkill = GraphUse.GraphType.等腰直角三角形;
                    break;
                }
            }
        }
        else if (graph.MyType == GraphUse.GraphType.等边三角形)
        {
            // Angle route, used with 1 or 2 angles: every vertex without an angle gets a model.
            // For example, an angle at vertex 0 alone queues vertices 1 and 2. With 0 or 3 or more
            // angles, the edge route below is tried instead.
            if (EventAngle.Count>0 && EventAngle.Count < 3)
            {
                List<GameObject> pointList = new List<GameObject>();
                foreach (var item in EventAngle)
                {
                    // An angle's vertex is its Points[1]. This collects the vertices that are
                    // already covered.
                    pointList.Add((item.GetComponent<AngleUse>().Points[1] as RectTransform).gameObject);
                }
                for (int i = 0; i < Points.Count; i++)
                {
                    if(pointList.Contains(Points[i])==false)
                    {
                        int prev = i - 1;
                        int next = i + 1;
                        if (i == 0)
                        {
                            prev = Points.Count - 1;
                        }
                        if (i == Points.Count - 1)
                        {
                            next = 0;
                        }
                        AngleModel model = new AngleModel();
                        model.points.Add(Points[prev]);
                        model.points.Add(Points[i]);
                        model.points.Add(Points[next]);
                        EquiangularGroup.Add(model);
                    }                    
                }
                graph.GraphSkill = GraphUse.GraphType.等边三角形;
            }
            else if (EventLines.Count > 0 && EventLines.Count < 3)
            {
                
                graph.GraphSkill = GraphUse.GraphType.等边三角形;
                GameObject originTarget = null;
                foreach (var item in Lines)
                {
                    LineUse line = item.GetComponent<LineUse>();
                    // A shape line counts as covered when an edge button runs parallel to it, at
                    // under 1 degree or within 1 degree of 180, because button points may be
                    // stored in either order. In a triangle no two sides are parallel, so
                    // direction alone picks out the side.
                    Vector2 lineDir = line.Points[0].localPosition - line.Points[1].localPosition;
                    bool repeat = false;
                    foreach (var item1 in EventLines)
                    {
                        LineButtonUse line1 = item1.GetComponent<LineButtonUse>();
                        Vector2 buttonDir = line1.Points[0].localPosition - line1.Points[1].localPosition;
                        float angle = Vector2.Angle(lineDir, buttonDir);
                        if(Mathf.Abs(180-angle)<1 || angle<1)
                        {
                            repeat = true;
                            break;
                        }
                    }
                    if (repeat==false)
                    {
                        EquilateralGroup.Add(item);
                    }
                    else
                    {
                        originTarget = item;
                    }
                }
            }
        }
        else if (graph.MyType == GraphUse.GraphType.直角三角形)
        {
            // If a right angle already exists, the method returns here, so no skill is armed and
            // no marker is spawned.
            foreach (var item in EventAngle)
            {
                if(item.GetComponent<AngleUse>().MyType==AngleUse.AngleType.Right)
                {
                    return;
                }
            }
            // Queues the first vertex that is within 1 degree of 90 and stops.
            for (int i = 0; i < Points.Count; i++)
            {
                int prev = i - 1;
                int next = i + 1;
                if (i == 0)
                {
                    prev = Points.Count - 1;
                }
                if (i == Points.Count - 1)
                {
                    next = 0;
                }
                Vector2 dir1 = Points[prev].transform.localPosition-Points[i].transform.localPosition;
                Vector2 dir2 = Points[next].transform.localPosition - Points[i].transform.localPosition;
                float angle = Vector2.Angle(dir1, dir2);
                if (Mathf.Abs(angle - 90) < 1)
                {
                    AngleModel model = new AngleModel();
                    model.points.Add(Points[prev]);
                    model.points.Add(Points[i]);
                    model.points.Add(Points[next]);
                    EquiangularGroup.Add(model);
                    graph.GraphSkill = GraphUse.GraphType.直角三角形;
                    break;
                }
            }
        }
        else if (graph.MyType == GraphUse.GraphType.菱形)
        {
            // Rhombus with 1 to 3 edge buttons: the uncovered sides are queued for rotation.
            if (EventLines.Count > 0 && EventLines.Count < 4)
            {
                
                graph.GraphSkill = GraphUse.GraphType.菱形;
                GameObject originTarget = null;
                foreach (var item in Lines)
                {
                    LineUse line = item.GetComponent<LineUse>();
                    Vector2 lineDir = line.Points[0].localPosition - line.Points[1].localPosition;
                    // Every branch of the inner loop breaks, so each side is compared with
                    // EventLines[0] only. The result is 1 for the same side (skipped), 2 for the
                    // opposite side with no shared point (appended), and 3 for an adjacent side
                    // (inserted at the front).
                    int repeat = 0;
                    foreach (var item1 in EventLines)
                    {
                        LineButtonUse line1 = item1.GetComponent<LineButtonUse>();
                        if (line1.Points.Contains(line.Points[0]) && line1.Points.Contains(line.Points[1]))
                        {
                            repeat = 1;
                            break;
                        }
                        else if( !line1.Points.Contains(line.Points[0]) && !line1.Points.Contains(line.Points[1]))
                        {
                            repeat = 2;
                            break;
                        }
                        else
                        {
                            repeat = 3;
                            break;
                        }
                    }
                    if (repeat==2)
                    {
                        EquilateralGroup.Add(item);
                    }
                    else if(repeat==3)
                    {
                        // Adjacent sides go to the front so the chain begins next to the existing
                        // button. With a button on AB, BC and DA both go to the front, the later
                        // one first, and CD goes last.
                        EquilateralGroup.Insert(0, item);
                    }
                }
            }
        }
        else if (graph.MyType == GraphUse.GraphType.矩形)
        {
            // Rectangle with fewer than 4 angles, including none: each vertex without an angle
            // gets a model.
            if (EventAngle.Count < 4)
            {
                List<GameObject> pointList = new List<GameObject>();
                foreach (var item in EventAngle)
                {
                    pointList.Add((item.GetComponent<AngleUse>().Points[1] as RectTransform).gameObject);
                }
                for (int i = 0; i < Points.Count; i++)
                {
                    if (pointList.Contains(Points[i]) == false)
                    {
                        int prev = i - 1;
                        int next = i + 1;
                        if (i == 0)
                        {
                            prev = Points.Count - 1;
                        }
                        if (i == Points.Count - 1)
                        {
                            next = 0;
                        }
                        AngleModel model = new AngleModel();
                        model.points.Add(Points[prev]);
                        model.points.Add(Points[i]);
                        model.points.Add(Points[next]);
                        EquiangularGroup.Add(model);
                    }
                }
                graph.GraphSkill = GraphUse.GraphType.矩形;
            }
        }

        //生成技能特效
        if (graph.GraphSkill != GraphUse.GraphType.无 && GraphSkillEffect==null)
        {
            GraphSkillEffect = Instantiate(Resources.Load("graphSkill"), transform.GetChild(0)) as GameObject;
            GraphSkillEffect.transform.localPosition = Vector3.zero;
            GraphSkillEffect.transform.localScale = Vector3.one;
        }
    }
    //等腰三角形
    void IsoscelesTriangleSkill()
    {
        // A constant flag that gates the Debug.Log traces below.
        bool debugLog = false;
        // By default the check uses the produced edges and angles.
        List<GameObject> edges = EventLines;
        List<GameObject> angles = EventAngle;
        //复制品使用可选择结果
        if ((graph.transform as RectTransform).gameObject == UsualPanelUse.Instance.ChooseGraph)
        {
            if (ChooseLines.Count > 0)
            {
                edges = ChooseLines;
            }
            if (ChooseAngle.Count > 0)
            {
                angles = ChooseAngle;
            }
        }
        // First phase, pairs of equal edges. It runs only while edges exist and ChooseAngle is
        // empty.
        if (edges.Count > 0 && ChooseAngle.Count==0)
        {
            // Each edge is paired with the next one, wrapping around. With a single edge the pair
            // is the same object and is skipped.
            for (int i = 0; i < edges.Count; i++)
            {
                GameObject obj = edges[i];
                GameObject obj1 = null;
                if (i + 1 == edges.Count)
                {
                    obj1 = edges[0];
                }
                else
                {
                    obj1 = edges[i + 1];
                }
                if (obj != obj1)
                {
                    RectTransform rt = (RectTransform)obj.transform;
                    RectTransform rt1 = (RectTransform)obj1.transform;
                    // sizeDelta.y holds a button's length. Two lengths within 1 unit count as
                    // equal sides.
                    if (Mathf.Abs(rt.sizeDelta.y - rt1.sizeDelta.y) < 1)
                    {
                        LineButtonUse line1 = obj.GetComponent<LineButtonUse>();
                        LineButtonUse line2 = obj1.GetComponent<LineButtonUse>();
                        AngleModel model1 = new AngleModel();
                        AngleModel model2 = new AngleModel();
                        // For edges AB and BC, model2 is the angle at A and model1 is the angle at
                        // C, each framed by the other edge's two endpoints. These are the two
                        // angles that face the equal sides.
                        foreach (var item in line1.Points)
                        {
                            if (line2.Points.Contains(item) == false)
                            {
                                model2.points.Add(line2.Points[0].gameObject);
                                model2.points.Add(item.gameObject);
                                model2.points.Add(line2.Points[1].gameObject);
                            }
                        }
                        foreach (var item in line2.Points)
                        {
                            if (line1.Points.Contains(item) == false)
                            {
                                model1.points.Add(line1.Points[0].gameObject);
                                model1.points.Add(item.gameObject);
                                model1.points.Add(line1.Points[1].gameObject);
                            }
                        }
                        //确认是哪个是已有角，是的话删除另一个边缘的图形
                        //是否已经生成整条边线
                        bool solveEdge = false;
                        bool solveEdge2 = false;
                        // Each produced angle is compared with both candidate angles through
                        // ParallelAttribute.IsSameAngle.
                        foreach (var item in EventAngle)
                        {
                            if(UsualPanelUse.Instance.ParallelAttribute.IsSameAngle(item, model1.points[0], model1.points[1], model1.points[2]))
                            {
                                solveEdge = true;
                            }
                            if (UsualPanelUse.Instance.ParallelAttribute.IsSameAngle(item, model2.points[0], model2.points[1], model2.points[2]))
                            {
                                solveEdge2 = true;
                            }
                        }
                        // When exactly one of the two angles exists, the other is queued and the
                        // skill is armed.
                        if (solveEdge && !solveEdge2)
                        {
                            if(debugLog)Debug.Log("=====add angle====1===="+name);
                            EquiangularGroup.Add(model2);
                            
                            graph.GraphSkill = GraphUse.GraphType.等腰三角形;
                            return;
                        }
                        if (!solveEdge && solveEdge2)
                        {
                            if (debugLog) Debug.Log("=====add angle====2====" + name);
                            EquiangularGroup.Add(model1);
                            
                            graph.GraphSkill = GraphUse.GraphType.等腰三角形;
                            return;
                        }
                        // The first equal pair ends the whole method, even when nothing was
                        // queued, so later pairs and phases are not tried.
                        return;
                    }
                }
            }
            //不是相等角，则考虑等边三角形
            if (EquiangularGroup.Count == 0)
            {
                // These flags are declared outside the loop, so once a flag is set for one pair it
                // stays set for later pairs.
                bool solveLine = false;
                bool solveLine2 = false;
                // Second phase: the shape lines are paired cyclically, like the edges above.
                for (int i = 0; i < Lines.Count; i++)
                {
                    GameObject originObj = Lines[i];
                    GameObject originObj2 = null;
                    if (i + 1 == Lines.Count)
                    {
                        originObj2 = Lines[0];
                    }
                    else
                    {
                        originObj2 = Lines[i + 1];
                    }
                    LineUse line1 = originObj.GetComponent<LineUse>();
                    LineUse line2 = originObj2.GetComponent<LineUse>();

                    //剔除与随机夹角的比较
                    bool IsAngleOrther = false;
                    // With two or more angles, a pair qualifies when each line is a side of a
                    // different one of the first two angles, in either order.
                    if (angles.Count > 1)
                    {
                        AngleUse angle1 = angles[0].GetComponent<AngleUse>();
                        AngleUse angle2 = angles[1].GetComponent<AngleUse>();
                        if (
                            (angle1.IsAngleEdge(line1.Points[0].gameObject, line1.Points[1].gameObject) && angle2.IsAngleEdge(line2.Points[0].gameObject, line2.Points[1].gameObject)) 
                            || (angle2.IsAngleEdge(line1.Points[0].gameObject, line1.Points[1].gameObject) && angle1.IsAngleEdge(line2.Points[0].gameObject, line2.Points[1].gameObject))
                            )
                        {
                            IsAngleOrther = true;
                        }
                    }
                    // Checks whether any angle in use is of type Other.
                    bool containPoint = false;
                    foreach (var item in angles)
                    {
                        if (item.GetComponent<AngleUse>().MyType == AngleUse.AngleType.Other)
                        {
                            containPoint = true;
                            break;
                        }
                    }
                    // With no such angle, the pair qualifies when the shape lines have equal
                    // length, within 1 unit.
                    if (IsAngleOrther == false && containPoint==false)
                    {
                        RectTransform rt = (RectTransform)originObj.transform;
                        RectTransform rt1 = (RectTransform)originObj2.transform;
                        if (Mathf.Abs(rt.sizeDelta.y - rt1.sizeDelta.y) < 1)
                        {
                            IsAngleOrther = true;
                        }
                    }
                    if (IsAngleOrther)
                    {
                        foreach (var item in edges)
                        {
                            LineButtonUse line3 = item.GetComponent<LineButtonUse>();
                            if (line3.Points.Contains(line1.Points[0]) && line3.Points.Contains(line1.Points[1]))
                            {
                                solveLine = true;
                            }
                            if (line3.Points.Contains(line2.Points[0]) && line3.Points.Contains(line2.Points[1]))
                            {
                                solveLine2 = true;
                            }
                        }
                        // When exactly one line of a qualifying pair has an edge button, the other
                        // line is queued for rotation.
                        if (!solveLine && solveLine2)
                        {
                            if (debugLog) Debug.Log("=========17===========" + name);
                            EquilateralGroup.Add(originObj);
                            
                            graph.GraphSkill = GraphUse.GraphType.等腰三角形;
                            return;
                        }
                        if (solveLine && !solveLine2)
                        {
                            if (debugLog) Debug.Log("==========18==========" + name);
                            EquilateralGroup.Add(originObj2);
                            
                            graph.GraphSkill = GraphUse.GraphType.等腰三角形;
                            return;
                        }
                    }

                }
            }
        }
        // Third phase, pairs of equal angles. It runs only when no line has been queued yet.
        int angleCount = angles.Count;
        if (angleCount > 0 && EquilateralGroup.Count==0)
        {
            for (int i = 0; i < angleCount; i++)
            {
                GameObject originAngle = angles[i];
                var originAngle1 = originAngle.GetComponent<AngleUse>();
                // Right angles are skipped on both sides of the pair.
                if (originAngle1.MyType==AngleUse.AngleType.Right)
                {
                    continue;
                }
                GameObject targetAngle = null;
                if (i + 1 == angleCount)
                {
                    targetAngle = angles[0];
                }
                else
                {
                    targetAngle = angles[i + 1];
                }
                var targetAngle1 = targetAngle.GetComponent<AngleUse>();
                if (targetAngle1.MyType == AngleUse.AngleType.Right)
                {
                    continue;
                }
                if (originAngle != targetAngle)
                {
                    // The angle size is fillAmount times 360, so a fillAmount of 0.125 gives 45
                    // degrees. Sizes within 1 degree count as equal.
                    float angle1 = (originAngle.GetComponent<Image>().fillAmount) * 360;
                    float angle2 = (targetAngle.GetComponent<Image>().fillAmount) * 360;
                    //已有图形角度
                    if (Mathf.Abs(angle1 - angle2) < 1)
                    {
                        //是否已经生成整条边线
                        bool solveEdge = false;
                        bool solveEdge2 = false;
                        // These flags record whether any edge lies along a side of each angle.
                        foreach (var item in edges)
                        {
                            LineButtonUse line1 = item.GetComponent<LineButtonUse>();
                            if(originAngle1.IsAngleEdge(line1.Points[0].gameObject, line1.Points[1].gameObject))
                            {
                                solveEdge = true;
                            }
                            if (targetAngle1.IsAngleEdge(line1.Points[0].gameObject, line1.Points[1].gameObject))
                            {
                                solveEdge2 = true;
                            }
                        }
                        // When only the target angle has an edge, every shape line along a side of
                        // the origin angle is queued, which can be up to two lines. The else
                        // branch does the reverse.
                        if(!solveEdge && solveEdge2)
                        {
                            foreach (var item in Lines)
                            {
                                LineUse line1 = item.GetComponent<LineUse>();
                                if(originAngle1.IsAngleEdge(line1.Points[0].gameObject, line1.Points[1].gameObject))
                                {
                                    EquilateralGroup.Add(item);
                                }
                            }
                            graph.GraphSkill = GraphUse.GraphType.等腰三角形;
                            return;
                        }
                        else if (solveEdge && !solveEdge2)
                        {
                            foreach (var item in Lines)
                            {
                                LineUse line1 = item.GetComponent<LineUse>();
                                if (targetAngle1.IsAngleEdge(line1.Points[0].gameObject, line1.Points[1].gameObject))
                                {
                                    if (debugLog) Debug.Log("=========20===========" + name);
                                    EquilateralGroup.Add(item);
                                }
                            }
                            if (debugLog) Debug.Log("=========220===========" + name);
                            graph.GraphSkill = GraphUse.GraphType.等腰三角形;
                            return;
                        }
                        
                    }
                }
            }
            if(EquilateralGroup.Count == 0)
            {
                // Fallback, used when no angle pair queued a line: it repeats the equal-edge
                // pairing from the first phase. This is the only place that pairing runs when
                // ChooseAngle is non-empty.
                for (int i = 0; i < edges.Count; i++)
                {
                    GameObject obj = edges[i];
                    GameObject obj1 = null;
                    if (i + 1 == edges.Count)
                    {
                        obj1 = edges[0];
                    }
                    else
                    {
                        obj1 = edges[i + 1];
                    }
                    if (obj != obj1)
                    {
                        RectTransform rt = (RectTransform)obj.transform;
                        RectTransform rt1 = (RectTransform)obj1.transform;
                        if (Mathf.Abs(rt.sizeDelta.y - rt1.sizeDelta.y) < 1)
                        {
                            LineButtonUse line1 = obj.GetComponent<LineButtonUse>();
                            LineButtonUse line2 = obj1.GetComponent<LineButtonUse>();
                            AngleModel model1 = new AngleModel();
                            AngleModel model2 = new AngleModel();
                            foreach (var item in line1.Points)
                            {
                                if (line2.Points.Contains(item) == false)
                                {
                                    model2.points.Add(line2.Points[0].gameObject);
                                    model2.points.Add(item.gameObject);
                                    model2.points.Add(line2.Points[1].gameObject);
                                }
                            }
                            foreach (var item in line2.Points)
                            {
                                if (line1.Points.Contains(item) == false)
                                {
                                    model1.points.Add(line1.Points[0].gameObject);
                                    model1.points.Add(item.gameObject);
                                    model1.points.Add(line1.Points[1].gameObject);
                                }
                            }
                            //确认是哪个是已有角，是的话删除另一个边缘的图形
                            //是否已经生成整条边线
                            bool solveEdge = false;
                            bool solveEdge2 = false;
                            foreach (var item in EventAngle)
                            {
                                if (UsualPanelUse.Instance.ParallelAttribute.IsSameAngle(item, model1.points[0], model1.points[1], model1.points[2]))
                                {
                                    solveEdge = true;
                                }
                                if (UsualPanelUse.Instance.ParallelAttribute.IsSameAngle(item, model2.points[0], model2.points[1], model2.points[2]))
                                {
                                    solveEdge2 = true;
                                }
                            }
                            if (solveEdge && !solveEdge2)
                            {
                                if (debugLog) Debug.Log("=====add angle====1=1===" + name);
                                EquiangularGroup.Add(model2);

                                graph.GraphSkill = GraphUse.GraphType.等腰三角形;
                                return;
                            }
                            if (!solveEdge && solveEdge2)
                            {
                                if (debugLog) Debug.Log("=====add angle====2==1==" + name);
                                EquiangularGroup.Add(model1);
                                graph.GraphSkill = GraphUse.GraphType.等腰三角形;
                                return;
                            }
                            // As in the first phase, the first equal pair ends the method.
                            return;
                        }
                    }
                }
            }
            
        }
    }
    //设置圆心半径图形
    public void RotateCircleRadius(GameObject radius,GameObject origin)
    {
        // Lines[0] is treated as the circle, and CenterPoint from its CircleUse is the centre. An
        // active point qualifies only when some LineUse under UsualPanelUse joins it to the
        // centre.
        foreach (var item in Points)
        {
            // The direction is measured from the circle object's local position, not from the
            // centre point.
            Vector3 dir = item.transform.localPosition - Lines[0].transform.localPosition;
            GameObject center = Lines[0].GetComponent<CircleUse>().CenterPoint;
            bool seekLine = false;
            if (item.activeSelf)
            {
                foreach (var item1 in UsualPanelUse.Instance.gameObject.GetComponentsInChildren<LineUse>())
                {
                    if (item1.Points.Contains(item.transform) && item1.Points.Contains(center.transform))
                    {
                        seekLine = true;
                        break;
                    }
                }
            }
            else
            {
                continue;
            }
            if(seekLine==false)
            {
                continue;
            }
            // Atan2 gives -180 to 180 degrees. Subtracting 90 lines the direction up with a button
            // whose length runs along local y, and negative results wrap into 0 to 360. For
            // example, dir (1,0) gives -90, which becomes 270, and dir (0,1) gives 0.
            float radian = Mathf.Atan2(dir.y, dir.x);
            //计算出来的旋转角度 转换成度
            float angle = radian * Mathf.Rad2Deg;
            // 转换后的90度偏移
            angle = angle - 90;

            if (angle < 0)
            {
                angle += 360;
            }
            // The radius matches when it is within 4 degrees of the radius object's rotation.
            if (Mathf.Abs(Quaternion.Angle(Quaternion.AngleAxis(angle, Vector3.forward), radius.transform.rotation)) < 4)
            {
                bool haveRadiusEdge = false;
                // If an edge button already lies on this radius, it is only moved into origin's
                // group.
                foreach (var item1 in EventLines)
                {
                    LineButtonUse line1 = item1.GetComponent<LineButtonUse>();
                    if (line1.Points.Contains(item.transform) && line1.Points.Contains(center.transform))
                    {
                        //设置组别
                        line1.IsSameGroup(origin);
                        haveRadiusEdge = true;
                        break;
                    }
                }
                if (haveRadiusEdge == false)
                {
                    //实例区间边线
                    GameObject clone = Instantiate(Resources.Load<GameObject>("LineButton"), UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>().LineButton);
                    // The number is only a label: Random.Range with int arguments returns 0 to
                    // 9999.
                    clone.name = "lineButton" + UnityEngine.Random.Range(0, 10000);
                    clone.transform.localPosition = new Vector3((item.transform.localPosition.x + (center.transform as RectTransform).localPosition.x) * 0.5f, (item.transform.localPosition.y + (center.transform as RectTransform).localPosition.y) * 0.5f, 0);
                    RectTransform rt = clone.transform as RectTransform;
                    rt.localEulerAngles = new Vector3(0, 0, angle);
                    Vector2 size = rt.sizeDelta;
                    size.x = 60f;
                    size.y = Vector2.Distance(item.transform.localPosition, (center.transform as RectTransform).localPosition) - 40;
                    rt.sizeDelta = size;
                    LineButtonUse line = clone.GetComponent<LineButtonUse>();
                    line.Points.Add(item.transform);
                    line.Points.Add(center.transform);
                    if (line.EdgeGroup.Count == 0)
                    {
                        // A button with no group gets a default group name built from its two
                        // point names before joining origin's group.
                        line.EdgeGroup.Add("groupEdge" + line.Points[0].name + line.Points[1].name);
                    }
                    line.IsSameGroup(origin);
                    line.ShowHandle();
                    EventLines.Add(clone);
                    // Every GraphUse under the panel is told about the new button so each can
                    // update its own edge state.
                    foreach (var item1 in UsualPanelUse.Instance.transform.GetComponentsInChildren<GraphUse>())
                    {
                        item1.CheckGraphLineButton(line, gameObject);
                    }
                    AudioManager.Instance.Play(DefineModel.AudioType.圆半径激活);
                }
            }            
        }
    }
    // 垂直等旋转 多个角一起动
    IEnumerator MoveRightAngle(List<AngleModel> modelList)
    {
        // Each model becomes an angle through ParallelAttribute.ThreePointAngle. Where it first
        // appears is kept as its target, then the clone is moved to the graph centre to fly out
        // from there.
        List<Vector2> targetPosList = new List<Vector2>();
        List<GameObject> angleList = new List<GameObject>();
        for (int i = 0; i < modelList.Count; i++)
        {
            var item = modelList[i];
            GameObject clone = UsualPanelUse.Instance.ParallelAttribute.ThreePointAngle(item.points[0], item.points[1], item.points[2]);
            Vector2 targetPos = clone.transform.localPosition;
            AngleUse angleClone = clone.GetComponent<AngleUse>();
			angleClone.SaveOriginDir ();
            clone.transform.localPosition = transform.localPosition;
            targetPosList.Add(targetPos);
            angleList.Add(clone);
            ShowGroupAngleEffect(targetPos, transform.localPosition);
        }
        float speed = 4;
        float t = 0;
        float scale = 1;
        Vector2 originPos = transform.localPosition;
        while (t < 1)
        {
            // The step uses fixedDeltaTime with WaitForFixedUpdate, so the move takes a fixed
            // number of physics steps. At speed 4 and a 0.02 s step that is 13 steps.
            t += Time.fixedDeltaTime * speed;
            for (int i = 0; i < angleList.Count; i++)
            {
                var targetPos = targetPosList[i];
                var clone = angleList[i];
                AngleUse angleClone = clone.GetComponent<AngleUse>();
				
				// Moves from the graph centre to the target. Scale is 1.2·t, capped at 1, so it
				// reaches full size at about t=0.83; at t=0.5 it is 0.6.
				Vector2 pos = Vector2.Lerp (originPos, targetPos, t);
				clone.transform.localPosition = pos;
                scale = t * 1.2f;
                if(scale>1)
                {
                    scale = 1;
                }
                clone.transform.localScale = new Vector3(scale, scale, 1);
            }
            yield return new WaitForFixedUpdate();
        }
        // t can pass 1 on the last step, but Vector2.Lerp clamps t, so the clones end exactly on
        // their targets. The scale is then snapped to 1.
        foreach (var item in angleList)
        {
            item.transform.localScale = Vector3.one;
        }
    }
    //依次生成等边三角形
    void LoopRotateLine(int index,GameObject origin=null)
    {
        // Works on one queued line at a time. index must be inside EquilateralGroup.
        GameObject target = EquilateralGroup[index];
        LineUse targetLine = target.GetComponent<LineUse>();
		// With no origin, the pivot source is found by taking edge buttons that touch either end
		// of the target and then the shape line each one lies on. The last match wins.
		if (origin == null) {
			foreach (var item in EventLines) {
				LineButtonUse line = item.GetComponent<LineButtonUse> ();
				if (line.Points.Contains (targetLine.Points [0]) || line.Points.Contains (targetLine.Points [1])) {
					foreach (var item1 in Lines) {
						LineUse line1 = item1.GetComponent<LineUse> ();
						if (line1.Points.Contains (line.Points [0]) && line1.Points.Contains (line.Points [1])) {
							origin = item1;
						}
					}
				}
			}
		}
		else 
		{
			//确认origin是否有效，无效则更正to最后一条与target有相同点的图形
			LineUse originLine = origin.GetComponent<LineUse> ();
			// A passed origin, the previous target, is kept only if it shares an endpoint with
			// this target. Otherwise the same search runs.
			if (!originLine.Points.Contains (targetLine.Points [0]) && !originLine.Points.Contains (targetLine.Points [1])) {
				foreach (var item in EventLines) {
					LineButtonUse line = item.GetComponent<LineButtonUse> ();
					if (line.Points.Contains (targetLine.Points [0]) || line.Points.Contains (targetLine.Points [1])) {
						foreach (var item1 in Lines) {
							LineUse line1 = item1.GetComponent<LineUse> ();
							if (line1.Points.Contains (line.Points [0]) && line1.Points.Contains (line.Points [1])) {
								origin = item1;
							}
						}
					}
				}
			}
		}
        if (index == 0)
        {
            // The outline effect for the whole group is shown only at the start of the chain.
            ShowRotateLineEffect(origin);
        }
        AudioManager.Instance.Play(DefineModel.AudioType.双击可激活图形);
        //转动线段
        StartCoroutine(RotateLine(origin, target, delegate
        {
            index++;
            if (EquilateralGroup.Count > index)
            {
                LoopRotateLine(index,target);
            }
        }));
    }
    //角移动
    IEnumerator MoveAngle(List<AngleModel> modelList, GameObject originAngle, UnityEngine.Events.UnityAction call = null)
    {
        // Each model is built by the source angle's own ThreePointAngle. Each clone starts at the
        // source's position and rotation, then travels to the spot where it was created.
        AngleUse oau = originAngle.GetComponent<AngleUse>();
        List<Vector2> targetPosList = new List<Vector2>();
        List<GameObject> angleList = new List<GameObject>();
        for (int i = 0; i < modelList.Count; i++)
        {
            var item = modelList[i];
            GameObject clone = oau.ThreePointAngle(item);
            Vector2 targetPos = clone.transform.localPosition;
            AngleUse angleClone = clone.GetComponent<AngleUse>();
			angleClone.SaveOriginDir ();
            clone.transform.localPosition = originAngle.transform.localPosition;
            clone.transform.localEulerAngles = originAngle.transform.localEulerAngles;
            targetPosList.Add(targetPos);
            angleList.Add(clone);
            ShowMoveAngleEffect(originAngle.transform.localPosition, targetPos, transform.localPosition);
        }
        // Half the speed of MoveRightAngle. With a 0.02 s fixed step this is 25 steps.
        float speed = 2;
        float t = 0;
        float scale = 1;
        bool resume = false;
        Vector2 originPos = originAngle.transform.localPosition;
        while (t < 1)
        {
            t += Time.fixedDeltaTime * speed;
            for (int i = 0; i < angleList.Count; i++)
            {
                var targetPos = targetPosList[i];
                var clone = angleList[i];
                AngleUse angleClone = clone.GetComponent<AngleUse>();
                
                Vector2 pos = Vector2.Lerp(originPos, targetPos, t);
                clone.transform.localPosition = pos;
                // Scale shrinks from 1 to 0.1 at t=0.5 (1 − 0.5·1.8), then grows by 2.1·t − 1:
                // 0.05 just past the middle and 1.1 at t=1. The final loop snaps it to 1.
                if (t < 0.5f)
                {
                    scale = 1 - t * 1.8f;
                }
                else
                {
                    // resume is never set in this method, so SetOriginDir is called on every step
                    // of the second half.
                    if (resume == false)
                    {
                        angleClone.SetOriginDir();
                    }
                    scale = 1.05f * t * 2 - 1;
                }
                clone.transform.localScale = new Vector3(scale, scale, 1);
            }
            yield return new WaitForFixedUpdate();
        }
        foreach (var item in angleList)
        {
            item.transform.localScale = Vector3.one;
        }
        // PlaySkill passes no callback, so this runs only for other callers.
        if (call != null)
        {
            call();
        }
    }
    
    //线段旋转
    IEnumerator RotateLine(GameObject origin, GameObject target0, UnityEngine.Events.UnityAction call)
    {
        // The edge button lying on the origin line supplies the group and colour for the new
        // button.
        LineButtonUse parallelLine = null;
        GameObject commonPoint = null;
        LineUse originLine = origin.GetComponent<LineUse>();
        LineUse target0Line = target0.GetComponent<LineUse>();
        foreach (var item in EventLines)
        {
            LineButtonUse line = item.GetComponent<LineButtonUse>();
            if (line.Points.Contains(originLine.Points[0]) && line.Points.Contains(originLine.Points[1]))
            {
                parallelLine = line;
                break;
            }
        }
        //共同点
        foreach (var item in originLine.Points)
        {
            if (target0Line.Points.Contains(item))
            {
                commonPoint = item.gameObject;
                break;
            }
        }
        //原始边线起算点
        GameObject originPoint1 = originLine.Points[0].gameObject;
        GameObject originPoint2 = originLine.Points[1].gameObject;
        if (commonPoint == originLine.Points[0].gameObject)
        {
            originPoint1 = originLine.Points[1].gameObject;
            originPoint2 = originLine.Points[0].gameObject;
        }
        //旋转目标边线起算点
        GameObject targetPoint1 = target0.GetComponent<LineUse>().Points[0].gameObject;
        GameObject targetPoint2 = target0.GetComponent<LineUse>().Points[1].gameObject;
        if (commonPoint == target0.GetComponent<LineUse>().Points[0].gameObject)
        {
            targetPoint1 = target0.GetComponent<LineUse>().Points[1].gameObject;
            targetPoint2 = target0.GetComponent<LineUse>().Points[0].gameObject;
        }
        float angle1 = GetTwoPointAngle(originPoint1, originPoint2);
        float angle2 = GetTwoPointAngle(targetPoint1, targetPoint2);
        // Both shape line objects are rotated to match those directions.
        origin.transform.rotation = Quaternion.AngleAxis(angle1, Vector3.forward);
        target0.transform.rotation = Quaternion.AngleAxis(angle2, Vector3.forward);
        GameObject point1 = target0.GetComponent<LineUse>().Points[0].gameObject;
        GameObject point2 = target0.GetComponent<LineUse>().Points[1].gameObject;
        //回传目标边线
        GameObject target = Instantiate(Resources.Load<GameObject>("LineButton"), UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>().LineButton);
        target.name = "lineButton" + UnityEngine.Random.Range(0, 10000);
        target.transform.localPosition = origin.transform.localPosition;
        target.transform.rotation = Quaternion.AngleAxis(angle1, Vector3.forward);
        RectTransform rt = target.transform as RectTransform;
        Vector2 size = rt.sizeDelta;
        size.x = 60;
        size.y = (origin.transform as RectTransform).sizeDelta.y - 40;
        rt.sizeDelta = size;
        LineButtonUse lineUse = target.GetComponent<LineButtonUse>();
        lineUse.Points.Add(point1.transform);
        lineUse.Points.Add(point2.transform);
        EventLines.Add(target);
        //设置组
        if (parallelLine.EdgeGroup.Count == 0)
        {
            parallelLine.EdgeGroup.Add("groupEdge" + point1.name + point2.name);
        }
        
        lineUse.EdgeGroup = parallelLine.EdgeGroup;
        target.GetComponent<Image>().color = parallelLine.transform.GetComponent<Image>().color;
        //同步所有图形线
        GraphUse []gus = UsualPanelUse.Instance.transform.GetComponentsInChildren<GraphUse>();
        LineButtonUse [] lbs = new LineButtonUse[1];
        lbs[0] = lineUse;
        // Every other GraphUse on the panel is told about the new button. This graph is skipped.
        foreach (var item in gus)
        {
            if(item.gameObject!=gameObject)
            item.CheckGraphLineButton(lbs);
        }
        Vector3 targetPos = target0.transform.localPosition;
        Quaternion targetQuaternion = target0.transform.rotation;
        target.transform.position = origin.transform.position;
        target.transform.rotation = origin.transform.rotation;
        target.GetComponent<Image>().raycastTarget = true;
        float t = 0;
        // Each frame t grows by deltaTime. The lerped position is pushed onto a circle of half the
        // origin length around the pivot, so the button swings about the pivot. Quaternion.Lerp
        // clamps t, so by about one second the rotation reaches the target and the 0.1 degree test
        // ends the loop.
        while (Mathf.Abs(Quaternion.Angle(target.transform.rotation, targetQuaternion)) > 0.1f)
        {
            Vector3 originPos = target.transform.localPosition;
            t += Time.deltaTime * 1;
            Vector2 pos = Vector3.Lerp(originPos, targetPos,  t);
            Vector2 dir = pos - (commonPoint.transform as RectTransform).anchoredPosition;
            dir.Normalize();
            Vector3 pos2 = (commonPoint.transform as RectTransform).anchoredPosition + dir * ((origin.transform as RectTransform).sizeDelta.y*0.5f);
            target.transform.localPosition = pos2;
            target.transform.rotation = Quaternion.Lerp(target.transform.rotation, targetQuaternion, t);
            yield return new WaitForEndOfFrame();
        }
        if (call != null)
        {
            call();
        }
    }
    //计算两点差旋转角度
    float GetTwoPointAngle(GameObject p1, GameObject p2)
    {
        // Gives the rotation that points a button's local up axis from p2 to p1. p1 directly above
        // p2 gives 0, and directly below gives 180 (−180 wrapped by +360).
        Vector3 dir = p1.transform.localPosition - p2.transform.localPosition;
        float radian = Mathf.Atan2(dir.y, dir.x);
        float angle = radian * Mathf.Rad2Deg;
        angle = angle - 90;
        if (angle < 0)
        {
            angle += 360;
        }
        return angle;
    }
    /// <summary>
    /// 生成特效
    /// </summary>
    List<GameObject> effectList=new List<GameObject>();
    /// <summary>
    /// Draws links between selected edges that follow one another around the shape. Earlier effects
    /// in effectList are destroyed first; the Show* methods that clear effectList all share it.
    /// </summary>
    public void ShowGroupLineEffect()
    {
        foreach (var item in effectList)
        {
            Destroy(item);
        }
        effectList.Clear();
        int lineCount = ChooseLines.Count;
        int pointCount = Points.Count;
        for (int i = 0; i < lineCount; i++)
        {
            // When the selection is not a full loop, the last selected edge has no successor, so
            // it is skipped. With 3 of 4 edges selected, only i=0 and i=1 draw links.
            if(i==lineCount-1 && lineCount!=pointCount)
            {
                break;
            }
            GameObject origin = ChooseLines[i];
            LineButtonUse originL = origin.GetComponent<LineButtonUse>();
            GameObject target=null;
            int index = 0;
            // Finds the shape line under the selected button and starts from the line after it,
            // wrapping around. The last match wins.
            for (int j = 0; j < Lines.Count; j++)
            {
                LineUse targetL = Lines[j].GetComponent<LineUse>();
                if(targetL.Points.Contains(originL.Points[0]) && targetL.Points.Contains(originL.Points[1]))
                {
                    index = j + 1;
                    index %= Lines.Count;
                    target = Lines[index];
                }
            }
            if(target)
            {
                bool canFind = false;
                // Walks forward around Lines until a line carries a selected button. It ends at
                // the latest when it wraps back to the origin's own line.
                while (canFind==false)
                {
                    LineUse targetL1 = target.GetComponent<LineUse>();
                    foreach (var item in ChooseLines)
                    {
                        LineButtonUse targetL = item.GetComponent<LineButtonUse>();
                        if (targetL.Points.Contains(targetL1.Points[0]) && targetL.Points.Contains(targetL1.Points[1]))
                        {
                            canFind = true;
                            target = item;
                            break;
                        }
                    }
                    if (canFind)
                    {
                        break;
                    }
                    else
                    {
                        index += 1;
                        index %= Lines.Count;
                        target = Lines[index];
                    }
                }
                if (target == null)
                {
                    break;
                }
                // One effect is drawn from the origin button to the next selected button, placed
                // relative to the graph position.
                GameObject effect = Instantiate(Resources.Load("Effect/edgeGroupEffect"), transform.parent) as GameObject;
                effect.transform.localScale = Vector3.one;
                effect.GetComponent<EdgeGroupEffectUse>().ShowEffect(origin, target, transform.localPosition);
                effectList.Add(effect);
            }
            else
            {
                // The loop stops if a selected button lies on no shape line.
                break;
            }
        }
    }
    //显示边线旋转特效
    public void ShowRotateLineEffect(GameObject origin)
    {
        // Draws one outline for each line waiting to be rotated, plus one for the pivot source
        // line.
        foreach (var item in effectList)
        {
            Destroy(item);
        }
        effectList.Clear();
        foreach (var item in EquilateralGroup)
        {
            LineUse l = item.GetComponent<LineUse>();
            GameObject effect = Instantiate(Resources.Load("Effect/edgeGroupEffect"), transform.parent) as GameObject;
            effect.transform.localScale = Vector3.one;
            effect.GetComponent<EdgeGroupEffectUse>().ShowLineEffect(l.Points[0], l.Points[1], transform.localPosition);
            effectList.Add(effect);
        }
        LineUse originLine = origin.GetComponent<LineUse>();
        GameObject effect1 = Instantiate(Resources.Load("Effect/edgeGroupEffect"), transform.parent) as GameObject;
        effect1.transform.localScale = Vector3.one;
        effect1.GetComponent<EdgeGroupEffectUse>().ShowLineEffect(originLine.Points[0], originLine.Points[1], transform.localPosition);
        effectList.Add(effect1);
    }
    //显示角移动特效
    public void ShowMoveAngleEffect(Vector2 originPos, Vector2 targetPos,Vector2 centerPos)
    {
        // Draws the path of one angle from origin to target. It is not tracked in effectList, so
        // the clear steps do not remove it.
        GameObject effect = Instantiate(Resources.Load("Effect/edgeGroupEffect"), transform.parent) as GameObject;
        effect.transform.localScale = Vector3.one;
        effect.GetComponent<EdgeGroupEffectUse>().ShowAngleEffect(originPos, targetPos, transform.localPosition);
    }
    //显示垂直解特效
    public void ShowGroupAngleEffect(Vector2 originPos,Vector2 centerPos)
    {
        // Draws one pulse from a point toward the graph position. It is untracked, like the angle
        // path above.
        GameObject effect = Instantiate(Resources.Load("Effect/edgeGroupEffect"), transform.parent) as GameObject;
        effect.transform.localScale = Vector3.one;
        effect.GetComponent<EdgeGroupEffectUse>().ShowCenterEffect(originPos, transform.localPosition);
    }
    //显示组内特效
    public void ShowChooseAngleEffect()
    {
        
        // Draws one pulse for each selected angle, replacing any previously tracked effects.
        foreach (var item in effectList)
        {
            Destroy(item);
        }
        effectList.Clear();
        foreach (var item in ChooseAngle)
        {
            GameObject effect = Instantiate(Resources.Load("Effect/edgeGroupEffect"), transform.parent) as GameObject;
            effect.transform.localScale = Vector3.one;
            effect.GetComponent<EdgeGroupEffectUse>().ShowCenterEffect(item.transform.localPosition, transform.localPosition);
            effectList.Add(effect);
        }
    }
    //显示组内特效
    public void ShowParallelFlagEffect()
    {
        
        foreach (var item in effectList)
        {
            Destroy(item);
        }
        effectList.Clear();
        foreach (var item in ChooseParallelFlags)
        {
            // These effects are parented to the panel. The flag's first child position is
            // converted from world space into panel space with worldToLocalMatrix.MultiplyPoint.
            GameObject effect = Instantiate(Resources.Load("Effect/edgeGroupEffect"), UsualPanelUse.Instance.transform) as GameObject;
            effect.transform.localScale = Vector3.one;
            Vector2 pos = UsualPanelUse.Instance.transform.worldToLocalMatrix.MultiplyPoint(item.transform.GetChild(0).position);
            effect.GetComponent<EdgeGroupEffectUse>().ShowCenterEffect(pos, transform.localPosition);
            effectList.Add(effect);
        }
    }
}
