/*
 * Handles pointer input on a geometry panel. Taps select an angle, line, circle or line button,
 * and a tap on empty space clears the selection. Two-finger drags pan or zoom the panel.
 * One-finger drags trace a path through points, and each vertex is checked against the stage's
 * lines as it is added. OnDragStart resets the trail and ChoosePoints, OnDrag feeds points to
 * CheckPoint, and OnDragEnd calls CheckGraph, which may build a triangle or quadrilateral graph
 * and then clears all trace state. InitGame must fill AllPoint before tracing can find any point,
 * and while guide is set every input handler returns at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UsualPanelUse : MonoBehaviour
{
    public GameObject TrailLine;
    public GameObject ChooseGraph;
    public GameObject ParallelAngleLines;
    /// <summary>
    /// Set when a traced point breaks the path rules; while true, OnDrag stops tracing and
    /// CheckGraph builds nothing. CheckGraph resets it.
    /// </summary>
    private bool hasWrong = false;
    /// <summary>
    /// Set when the path returns to its first point after 3 or 4 vertices, which stops further
    /// tracing until CheckGraph resets it.
    /// </summary>
    private bool _dragEnd = false;
    /// <summary>
    /// Passed by ref to PlayGuide in InitGame; while true, OnClick and all drag handlers return
    /// immediately, until GuideEnd clears it.
    /// </summary>
    private bool guide = false;
    private int ChoosePointTemp = 0;
    /// <summary>
    /// Filled by InitGame with every PointUse child, inactive ones included; OnDrag scans it for
    /// points within 100 units of the pointer.
    /// </summary>
    public List<GameObject> AllPoint = new List<GameObject>();
    /// <summary>
    /// Ordered vertices of the path being traced; index 0 is the start point, and 3 entries give a
    /// triangle and 4 a quadrilateral.
    /// </summary>
    public List<GameObject> ChoosePoints = new List<GameObject>();
    public List<GameObject> ChooseAngle = new List<GameObject>();
    private List<GraphUse> Result = new List<GraphUse>();
    /// <summary>
    /// Assigned in Awake.
    /// </summary>
    public static UsualPanelUse Instance { get; set; }
    public GeometryAlgorithm geometryAlgorithm;

    /// <summary>
    /// Added as a component in Awake; click and drag handlers hand positions to it before tracing
    /// points.
    /// </summary>
    public ParallelAttributeUse ParallelAttribute { get; set; }

    /// <summary>
    /// StartTime is recorded in Awake only if empty, FirstTime on the first PointerDown.
    /// </summary>
    public string StartTime { get; set; }
    public string FirstTime { get; set; }
    public string FinishTime { get; set; }
    public Text LevelTip;

    private GameObject parallelLineFlag;

    private Vector2 beginTouchPosition;
    private Vector3 panelScale;
    /// <summary>
    /// The 50000 sentinel on x means no direction point is recorded yet for curActivePoint.
    /// </summary>
    private Vector2 directionPoint = Vector2.one * 50000;
    /// <summary>
    /// Finger spacing from the previous two-touch frame, used to tell a pan frame from a zoom
    /// frame.
    /// </summary>
    private float pointDistance;
    /// <summary>
    /// Finger spacing when a two-touch drag began; 0 means the drag did not start with two touches,
    /// so OnDrag will not pan or zoom.
    /// </summary>
    private float beginTouchDistance;
    private float minScale = 0.5f;
    private float maxScale = 3;
    /// <summary>
    /// Radius around curActivePoint within which the turn test keeps running; moving beyond it
    /// drops the candidate.
    /// </summary>
    private float activePointDistance = 150f;
    /// <summary>
    /// While true, OnClick and the drag handlers return early, apart from updating isDragOperation.
    /// </summary>
    private bool editorMove = false;
    /// <summary>
    /// Armed when a direction point is recorded; a detected turn commits curActivePoint once and
    /// disarms it.
    /// </summary>
    private bool cnaJudge = false;
    public GameObject SelectParallelLineFlag
    {
        get
        {
            return parallelLineFlag;
        }
        set
        {
            parallelLineFlag = value;
        }
    }

    private bool _isDragOperation;
    /// <summary>
    /// A point the drag has passed near after the first vertex; it becomes a vertex only if the
    /// path turns near it.
    /// </summary>
    private GameObject curActivePoint;
    /// <summary>
    /// True from OnDragStart to OnDragEnd, so OnClick ignores the click that ends a drag.
    /// </summary>
    private bool isDragOperation
    {
        get
        {
            return _isDragOperation;
        }
        set
        {
            _isDragOperation = value;
        }
    }
    /// <summary>
    /// Awake sets the singleton, creates the geometry helper and attaches ParallelAttributeUse, so
    /// these exist before any input arrives.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        geometryAlgorithm = new GeometryAlgorithm();
        ParallelAttribute = this.gameObject.AddComponent<ParallelAttributeUse>();
        if (string.IsNullOrEmpty(StartTime))
        {
            StartTime = NetWorkControl.Instance.GetCurTime();
        }
    }

    void Start()
    {
      
    }

    /// <summary>
    /// AllPoint is not cleared here, so each call appends every point again; PlayGuide may set
    /// guide through the ref.
    /// </summary>
    public void InitGame()
    {
        foreach (var item in GetComponentsInChildren<PointUse>(true))
        {
            AllPoint.Add(item.gameObject);
        }
        GuideManager.Instance.PlayGuide(ref guide);
    }


    private bool ClickLine(Vector2 pos)
    {
        // Lines are only hit-tested when no graph is selected.
        if (ChooseGraph == null)
        {
            foreach (var item in GetComponentsInChildren<LineUse>())
            {
                if (item.ClickInLine(pos))
                {
                    AudioManager.Instance.Play(DefineModel.AudioType.选择一个图形);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Tests every graph whose FinishType is 圆, inactive ones included, through the CircleUse on
    /// its first line.
    /// </summary>
    private bool ClickCircle(Vector2 pos)
    {
        bool b = false;
        foreach (var item in GetComponentsInChildren<GraphUse>(true))
        {
            if (item.FinishType == GraphUse.GraphType.圆)
            {
                if (item.Lines[0].GetComponent<CircleUse>().ClickCircle(pos))
                {
                    AudioManager.Instance.Play(DefineModel.AudioType.选择一个图形);
                    b = true;
                    // Nulling ChooseGraph first makes ActiveGraph take its plain selection branch
                    // and call BeChoose, even if this circle was already selected, and the
                    // previous graph gets no NoChoose call.
                    ChooseGraph = null;
                    ActiveGraph(item.gameObject);
                    break;
                }
            }
        }
        return b;
    }

    /// <summary>
    /// Stops at the first button, inactive ones included, whose ClickInLine reports a hit.
    /// </summary>
    private bool ClickLineButton(Vector2 pos)
    {
        bool b = false;
        foreach (var item in GetComponentsInChildren<LineButtonUse>(true))
        {
            if (item.ClickInLine(pos))
            {
                b = true;
                break;
            }
        }
        return b;
    }

    /// <summary>
    /// Only active angles are tested; the first hit receives Click.
    /// </summary>
    private bool ClickAngle(Vector2 pos)
    {
        bool b = false;
        foreach (var item in GetComponentsInChildren<AngleUse>())
        {
            if (item.CheckPointInAngle(pos))
            {
                item.Click();                
                b = true;
                break;
            }
        }
        return b;
    }

    public void PointerDown()
    {
        // Only the first press is recorded; later presses leave FirstTime unchanged.
        if (string.IsNullOrEmpty(FirstTime))
        {
            FirstTime = NetWorkControl.Instance.GetCurTime();
        }
    }

    /// <summary>
    /// Hit tests run in priority order: angle, then line, then circle, then line button, and the
    /// first hit ends the click.
    /// </summary>
    public void OnClick()
    {
        if (guide)
            return;
        var touchCount = Input.touchCount;
        // Multi-touch, editor movement and the click that ends a drag are ignored.
        if (touchCount > 1 || editorMove || isDragOperation)
        {
            return;
        }
        Vector2 pos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.mousePosition, transform.parent.GetComponent<Canvas>().worldCamera, out pos))
        {
            if (ClickAngle(pos))
            {
                ParallelAttribute.Clear();
                return;
            }
            // A line hit returns before ParallelAttribute.Clear, so parallel state survives it,
            // while an angle hit clears it.
            if (ClickLine(pos))
            {
                ClearAngle();
                return;
            }
            ParallelAttribute.Clear();
            if (ClickCircle(pos))
            {
                ClearAngle();
                return;
            }
            if (ClickLineButton(pos))
            {
                return;
            }           
        }

        // Reached when the pointer is outside the panel rect or nothing was hit. A single chosen
        // angle in its diagonal state keeps the whole selection.
        if (ChooseAngle.Count == 1 )
        {
            if (ChooseAngle[0].GetComponent<AngleUse>().IsInDiagonalAngle())
            {
                return;
            }           
        }
        ClearAngle();

        foreach (var item in GetComponentsInChildren<ParallelAngleLinesUse>())
        {
            item.Clear();
        }

        if (ChooseGraph)
        {
            ChooseGraph.GetComponent<GraphUse>().NoChoose();
        }
    }

    /// <summary>
    /// Each chosen angle resets its own visuals before the list is emptied.
    /// </summary>
    public void ClearAngle()
    {
        foreach (var item in ChooseAngle)
        {
            item.GetComponent<AngleUse>().Clear();
        }
        ChooseAngle.Clear();
    }

    public void OnDragStart()
    {
        if (guide)
            return;
        // Set before the editorMove check, so taps stay blocked for the whole drag even in editor
        // movement.
        isDragOperation = true;
        if (editorMove)
            return;
        // Reset so a drag that starts with one touch never pinches.
        beginTouchDistance = 0;
        if (Input.touchCount == 2)
        {
            beginTouchDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            pointDistance = beginTouchDistance;
            panelScale = transform.localScale;
            // In the two-touch case beginTouchPosition holds screen coordinates; in the one-touch
            // case below it holds panel-local coordinates.
            beginTouchPosition = Input.GetTouch(0).position;
            return;
        }
        Vector2 pos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.mousePosition, transform.parent.GetComponent<Canvas>().worldCamera, out pos))
        {
            bool b = false;
            foreach (var item in GetComponentsInChildren<AngleUse>())
            {
                if (item.CheckPointInAngle(pos))
                {
                    // Parallel state is kept only when the drag starts on an angle that
                    // ParallelAttribute accepts as a cross angle.
                    if (ParallelAttribute.ClickInCrossAngle(item.gameObject))
                    {
                        b = true;
                        break;
                    }
                }
            }
            if (!b)
            {
                ParallelAttribute.Clear();
            }
            beginTouchPosition = pos;
        }
        // Starting a trace wipes the previous trail and any leftover vertices.
        TrailLine.GetComponent<TrailRenderer>().Clear();
        ChoosePoints.Clear();
        foreach (var item in GetComponentsInChildren<GraphUse>(true))
        {
            Result.Add(item);
        }
    }

    public void OnDrag()
    {
        if (guide)
            return;
        if (editorMove)
            return;
        if (Input.touchCount == 2 && beginTouchDistance > 0)
        {
            var dis = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            // Finger 0's movement since the last pan frame, in screen pixels.
            var befor = Input.GetTouch(0).position - beginTouchPosition;
            var scale = 1f;
            scale = dis / beginTouchDistance;
            var touchDis = Mathf.Abs(dis - pointDistance);
            pointDistance = dis;
            // If the finger spacing changed by less than 10 px since the last frame, the gesture
            // is a pan; otherwise it is a zoom.
            if (touchDis < 10)
            {
                Vector3 pos = transform.localPosition;
                pos.x += befor.x;
                pos.y += befor.y;
                // The pan clamps the panel position to ±1080 on x and ±768 on y.
                if (pos.x < -1080f)
                {
                    pos.x = -1080f;
                }
                if (pos.x > 1080f)
                {
                    pos.x = 1080f;
                }
                if (pos.y < -768f)
                {
                    pos.y = -768f;
                }
                if (pos.y > 768f)
                {
                    pos.y = 768f;
                }
                pos.z = 0;
                transform.localPosition = pos;
                beginTouchPosition = Input.GetTouch(0).position;
            }
            else
            {
                // Zoom is relative to the scale at drag start: fingers 200 px apart at start and
                // 400 px now give 2x, and 700 px gives 3.5, clamped to maxScale 3.
                Vector3 s = panelScale * scale;
                if (s.x > maxScale)
                {
                    s = new Vector3(maxScale, maxScale, 1);
                }
                else if (s.x < minScale)
                {
                    s = new Vector3(minScale, minScale, 1);
                }
                s.z = 1;
                transform.localScale = s;
            }
            
            return;
        }
        // Once the path is wrong or closed, movement neither draws the trail nor picks points.
        if (hasWrong || _dragEnd)
            return;
        // The trail follows the pointer through the camera named "Usual Camera"; local z is then
        // forced to 0 to keep it on the panel plane.
        TrailLine.transform.position = GameObject.Find("Usual Camera").GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        TrailLine.transform.localPosition = new Vector3(TrailLine.transform.localPosition.x, TrailLine.transform.localPosition.y, 0);
        Vector2 pos2;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.mousePosition, transform.parent.GetComponent<Canvas>().worldCamera, out pos2))
        {
            // When ParallelAttribute consumes the position, no points are traced this frame.
            if (ParallelAttribute.DragPos(pos2))
            {
                return;
            }           
            TrailLine.GetComponent<TrailRenderer>().time = 3;
            // With ParallelAngleLines set, the whole drag goes to it instead of tracing.
            if (ParallelAngleLines)
            {
                ParallelAngleLines.GetComponent<ParallelAngleLinesUse>().Drag(pos2);
                return;
            }

            // The loop returns on its first pass, so only the first chosen angle gets the position
            // and tracing is skipped.
            foreach (var item in ChooseAngle)
            {
                item.GetComponent<AngleUse>().CheckInDiagonalAngle(pos2);
                return;
            }

            // This turn test uses the candidate from earlier frames, before the scan below can
            // replace it.
            if (curActivePoint)
            {
                var dif1 = Vector2.Distance(pos2, beginTouchPosition);
                // The first position more than 20 units from where the candidate was reached
                // becomes the direction point.
                if (directionPoint.x == 50000 && dif1 > 20)
                {
                    directionPoint = pos2;
                    cnaJudge = true;
                }
                var dif2 = Vector2.Distance(pos2, curActivePoint.transform.localPosition);
                if (dif2 < activePointDistance)
                {
                    var dif3 = Vector2.Distance(directionPoint, pos2);
                    Vector2 v1 = pos2 - directionPoint;
                    Vector2 v2 = directionPoint - beginTouchPosition;
                    var a = Vector2.Angle(v1, v2);
                    // Example: reached at (0,0), direction point (25,0), pointer now (25,40):
                    // v1=(0,40) and v2=(25,0) give 90°, more than 10°, and the pointer is 40 units
                    // from the direction point, more than 30, so the point is committed.
                    // Continuing straight to (60,0) gives 0°, so passing through a point along a
                    // line does not add it.
                    if (cnaJudge && a > 10 && dif3 > 30)
                    {
                        cnaJudge = false;
                        CheckPoint(curActivePoint);
                    }
                }
                else
                {
                    cnaJudge = false;
                    curActivePoint = null;
                } 
            }

            // Any point within 100 units: with no vertices yet it becomes the start vertex
            // directly; after that, an active point becomes the turn candidate, and the turn test
            // is reset when the candidate changes.
            foreach (var item in AllPoint)
            {
                if (Vector2.Distance(item.transform.localPosition, pos2) < 100)
                {
                    if (ChoosePoints.Count == 0)
                    {
                        CheckPoint(item);
                    }
                    else
                    {
                        if (!item.activeSelf)
                        {
                            continue;
                        }
                        if (curActivePoint != item)
                        {
                            curActivePoint = item;
                            beginTouchPosition = pos2;
                            directionPoint = Vector2.one * 50000;
                        }
                    }
                }
            }                
        }
    }

    /// <summary>
    /// 根据滑动时的点产生效果点
    /// </summary>
    /// <param name="pos">相对于父物体的位置，父物体是panel</param>
    private void TipPoint(Vector2 pos,Transform tf)
    {               
        // Resources.Load is untyped here, so the clone is cast to GameObject.
        GameObject point = Instantiate(Resources.Load("Point"), tf) as GameObject;
        point.transform.localPosition = new Vector3(pos.x, pos.y, 0);
    }

    /// <summary>
    /// Applies the path rules for one point. Each rule break plays sound 5 and sets hasWrong, which
    /// freezes tracing until CheckGraph.
    /// </summary>
    public void CheckPoint(GameObject point)
    {
        if (!point.activeSelf)
        {
            return;
        }
        int index = ChoosePoints.IndexOf(point);
        // A point already on the path, other than the start point, is ignored without error.
        if (index > 0)
        {
            return;
        }
        // Returning to the start point with 1 or 2 vertices does nothing.
        if (index == 0)
        {
            //开始绘制的点
            if (ChoosePoints.Count == 3 || ChoosePoints.Count == 4)
            {
                _dragEnd = true;
                // Passing point twice reduces InSameLine to a test that the last vertex and the
                // start point share a stage line, which closes the shape.
                bool b = InSameLine(ChoosePoints[ChoosePoints.Count - 1], point, point);
                if (b)
                {
                    AudioManager.Instance.Play(DefineModel.AudioType.描绘几何点音效, 1);
                }
                else
                {
                    AudioManager.Instance.Play(DefineModel.AudioType.描绘几何点音效, 5);
                    hasWrong = true;
                    return;
                }
            }
        }
        //没有重复的点
        else if (index == -1)
        {
            //同一条线的判断           
            if (ChoosePoints.Count > 0)
            {
                StageManager stage = transform.parent.GetComponent<StageManager>();
                bool judge = false;
                foreach (var item in stage.Lines)
                {
                    LineUse line = item.GetComponent<LineUse>();
                    if (line.Points.Contains(point.transform) && line.Points.Contains(ChoosePoints[ChoosePoints.Count-1].transform))
                    {
                        judge = true;
                        break;
                    }
                }
                if (!judge)
                {
                    hasWrong = true;
                    AudioManager.Instance.Play(DefineModel.AudioType.描绘几何点音效, 5);
                    return;
                }
            }

            if (ChoosePoints.Count == 2)
            {
                // If the new point lies on the same line as the first two, it replaces the second
                // vertex to lengthen that edge; for A, B, C along one line, [A,B] becomes [A,C].
                if (InSameLine(ChoosePoints[0], ChoosePoints[1], point))
                {
                    ChoosePoints[1].GetComponent<PointUse>().Clear();
                    ChoosePoints[1] = point;
                }
                else
                {
                    ChoosePoints.Add(point);
                }
                point.GetComponent<PointUse>().Active();
            }
            else if (ChoosePoints.Count == 3)
            {
                // With 3 vertices, firstSame means the new point shares a line with the start
                // point and so can be a fourth corner.
                bool firstSame = InSameLine(ChoosePoints[0], point, point);
                bool secL = InSameLine(ChoosePoints[0], ChoosePoints[1], point);
                bool thirdSame = InSameLine(ChoosePoints[0], ChoosePoints[2], point);
                bool fourthSame = InSameLine(ChoosePoints[1], ChoosePoints[2], point);

                var haveCrossLine = HaveCrossLine(ChoosePoints[2], point, ChoosePoints[0]);
                // The point is appended if it touches the start point's line without lying on
                // either existing edge, or if HaveCrossLine finds a line from the ray third→new
                // back to the start.
                if ((!secL && !thirdSame && !fourthSame && firstSame) || haveCrossLine)
                {
                    ChoosePoints.Add(point);
                    point.GetComponent<PointUse>().Active();
                }
                else if (secL)
                {
                    ChoosePoints[1].GetComponent<PointUse>().Clear();
                    ChoosePoints[1] = point;
                    point.GetComponent<PointUse>().Active();
                }
                else if (fourthSame)
                {
                    ChoosePoints[2].GetComponent<PointUse>().Clear();
                    ChoosePoints[2] = point;
                    point.GetComponent<PointUse>().Active();
                }
                else if (!firstSame && !haveCrossLine)
                {
                    AudioManager.Instance.Play(DefineModel.AudioType.描绘几何点音效, 5);
                    hasWrong = true;
                    return;
                }
            }
            else if (ChoosePoints.Count < 2)
            {
                ChoosePoints.Add(point);
                point.GetComponent<PointUse>().Active();
            }
            else
            {
                // With 4 vertices, no point is appended. A point extending the last edge replaces
                // the fourth vertex, and a point on the line through the start and fourth vertices
                // is accepted without change.
                bool firstSame = InSameLine(ChoosePoints[0], ChoosePoints[ChoosePoints.Count - 1], point);
                bool third = InSameLine(ChoosePoints[3], ChoosePoints[2], point);
                if (third)
                {
                    ChoosePoints[3].GetComponent<PointUse>().Clear();
                    ChoosePoints[3] = point;
                    point.GetComponent<PointUse>().Active();
                }
                else if (!firstSame)
                {
                    hasWrong = true;
                    AudioManager.Instance.Play(DefineModel.AudioType.描绘几何点音效, 5);
                    return;
                }
            }
            // Sound variant 1 to 4 follows the vertex count, and it also plays after a
            // replacement.
            if (ChoosePoints.Count < 5)
            {
                AudioManager.Instance.Play(DefineModel.AudioType.描绘几何点音效, ChoosePoints.Count);
            }
            else if (ChoosePoints.Count > 4)
            {
                AudioManager.Instance.Play(DefineModel.AudioType.描绘几何点音效, 5);
                hasWrong = true;
                return;
            }
        }
    }

    /// <summary>
    /// Finds a stage line through p1 and p2, and on it any other point p within 0.5° of the
    /// direction p1→p2, whether between them or beyond p2. Returns true if p shares a stage line
    /// with p3.
    /// </summary>
    private bool HaveCrossLine(GameObject p1, GameObject p2, GameObject p3)
    {        
        var stage = transform.parent.GetComponent<StageManager>();
        foreach (var item0 in stage.Lines)
        {
            LineUse line3 = item0.GetComponent<LineUse>();
            if (line3.Points.Contains(p1.transform) && line3.Points.Contains(p2.transform))
            {
                Vector2 v0 = p2.transform.localPosition - p1.transform.localPosition;
                foreach (var p in line3.Points)
                {
                    if (p.gameObject != p1 && p.gameObject != p2)
                    {
                        Vector2 v1 = p.localPosition - p1.transform.localPosition;
                        if (Vector2.Angle(v0,v1) < 0.5f)
                        {
                            foreach (var item in stage.Lines)
                            {
                                LineUse line = item.GetComponent<LineUse>();
                                if (line.Points.Contains(p3.transform) && line.Points.Contains(p.transform))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 检测三个点在同一条直线上
    /// </summary>
    /// <param name="p1">第一个点</param>
    /// <param name="p2">第二个点</param>
    /// <param name="p3">检测点</param>
    /// <returns></returns>
    private bool InSameLine(GameObject p1, GameObject p2, GameObject p3)
    {
        StageManager stage = transform.parent.GetComponent<StageManager>();
        foreach (var item in stage.Lines)
        {
            LineUse line = item.GetComponent<LineUse>();
            if (line.Points.Contains(p1.transform) && line.Points.Contains(p2.transform) && line.Points.Contains(p3.transform))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each consecutive pair of vertices, including the closing pair last→first, must share a stage
    /// line. An empty list gives true, and a single vertex is tested against itself.
    /// </summary>
    private bool CheckLineIncludePoint()
    {
        bool isInline = false;
        var len = ChoosePoints.Count;
        for (int i = 0; i < len; i++)
        {
            isInline = false;
            GameObject chooseP1 = ChoosePoints[i];
            GameObject chooseP2 = null;
            if (i == len - 1)
            {
                chooseP2 = ChoosePoints[0];
            }
            else
            {
                chooseP2 = ChoosePoints[i + 1];
            }
            StageManager stage = transform.parent.GetComponent<StageManager>();
            foreach (var item in stage.Lines)
            {
                LineUse line = item.GetComponent<LineUse>();
                if (line.Points.Contains(chooseP1.transform) && line.Points.Contains(chooseP2.transform))
                {
                    isInline = true;
                }
            }
            if (!isInline)
            {
                return false;
            }
        }
        return true;
    }

    public void OnDragEnd()
    {
        if (guide)
            return;
        // Cleared before the editorMove check so clicks work again after any drag.
        isDragOperation = false;
        if (editorMove)
            return;
        // The shorter trail time lets the traced trail fade after release.
        TrailLine.GetComponent<TrailRenderer>().time = 1;
        ChoosePointTemp = 0;
        ParallelAttribute.DragEnd();        
        CheckGraph();        
    }

    /// <summary>
    /// Builds a graph only when there is no rule break, at least 3 vertices that no existing graph
    /// matches, and every edge, including the closing one, on a stage line. Returns null otherwise.
    /// </summary>
    public GameObject CheckGraph()
    {
        GameObject newGraph = null;
        if (!hasWrong && !CheckResult() && CheckLineIncludePoint())
        {
            // The name takes Time.time as a suffix, so graphs built at different times get
            // different names.
            newGraph = Instantiate(Resources.Load<GameObject>("Graph"), transform.Find("Graph"));
            newGraph.name = "graph" + Time.time;
            RectTransform graph = newGraph.transform as RectTransform;
            Vector2 center = Vector2.zero;
            if (ChoosePoints.Count == 3)
            {
                center = geometryAlgorithm.ThreePointCross(ChoosePoints[0].transform.localPosition, ChoosePoints[1].transform.localPosition, ChoosePoints[2].transform.localPosition);                
            }
            else if (ChoosePoints.Count == 4)
            {
                // The quadrilateral's center comes from Inter on the midpoints of the opposite
                // edges 0–1 and 2–3, and 1–2 and 0–3.
                Vector2 mid1 = new Vector2((ChoosePoints[0].transform.localPosition.x + ChoosePoints[1].transform.localPosition.x) * 0.5f, (ChoosePoints[0].transform.localPosition.y + ChoosePoints[1].transform.localPosition.y) * 0.5f);
                Vector2 mid2 = new Vector2((ChoosePoints[2].transform.localPosition.x + ChoosePoints[3].transform.localPosition.x) * 0.5f, (ChoosePoints[2].transform.localPosition.y + ChoosePoints[3].transform.localPosition.y) * 0.5f);
                Vector2 mid3 = new Vector2((ChoosePoints[1].transform.localPosition.x + ChoosePoints[2].transform.localPosition.x) * 0.5f, (ChoosePoints[1].transform.localPosition.y + ChoosePoints[2].transform.localPosition.y) * 0.5f);
                Vector2 mid4 = new Vector2((ChoosePoints[0].transform.localPosition.x + ChoosePoints[3].transform.localPosition.x) * 0.5f, (ChoosePoints[0].transform.localPosition.y + ChoosePoints[3].transform.localPosition.y) * 0.5f);
                center = geometryAlgorithm.Inter(mid1, mid2, mid3, mid4);
            }
            graph.anchoredPosition = center;            
            GraphUse gs = newGraph.GetComponent<GraphUse>();
            gs.AddGrapSkill();
            gs.AddPoint(ChoosePoints);
            LineButtonUse[] buttons = GetComponentsInChildren<LineButtonUse>();
            gs.CheckGraphLineButton(buttons);
            AngleUse[] angles = GetComponentsInChildren<AngleUse>();
            gs.CheckGraphAngle(angles);

            // Parsing the enum name back gives 三角形 for 3 vertices and 四边形 for 4.
            gs.MyType = (GraphUse.GraphType)Enum.Parse(typeof(GraphUse.GraphType), ChoosePoints.Count == 3 ? GraphUse.GraphType.三角形.ToString() : GraphUse.GraphType.四边形.ToString(), true);
            ActiveGraph(newGraph);
            AudioManager.Instance.Play(DefineModel.AudioType.成功音效);
        }
        // The cleanup below runs whether or not a graph was built.
        if (ParallelAngleLines)
        {
            ParallelAngleLines.GetComponent<ParallelAngleLinesUse>().DragEnd();            
        }
        foreach (var item in ChoosePoints)
        {
            item.GetComponent<PointUse>().Clear();
        }
        ChoosePoints.Clear();

        foreach (var item in ChooseAngle)
        {
            var angle = item.GetComponent<AngleUse>();
            // Each chosen angle shows its diagonal angle before its selection is cleared.
            angle.ShowDiagonalAngle();
            angle.Clear();
        }
        ChooseAngle.Clear();

        Result.Clear();
        hasWrong = false;
        _dragEnd = false;

        return newGraph;
    }

    /// <summary>
    /// True means do not build: fewer than 3 vertices, or a graph, inactive ones included, that
    /// already covers these points.
    /// </summary>
    private bool CheckResult()
    {
        if (ChoosePoints.Count < 3)
        {
            return true;
        }
        foreach (var item in GetComponentsInChildren<GraphUse>(true))
        {
            if (item.CheckPoints(ChoosePoints))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A different selected graph is deselected before the new one is chosen. Selecting the current
    /// graph again calls ClickGraph(true) instead of BeChoose.
    /// </summary>
    public void ActiveGraph(GameObject graph)
    {
        if (ChooseGraph != null && ChooseGraph != graph)
        {
            ChooseGraph.GetComponent<GraphUse>().NoChoose();
        }
        else if (ChooseGraph != null && ChooseGraph == graph)
        {
            ChooseGraph.GetComponent<GraphUse>().ClickGraph(true);
            return;
        }
        ChooseGraph = graph;
        ChooseGraph.GetComponent<GraphUse>().BeChoose();
    }

    /// <summary>
    /// Re-enables all click and drag handling blocked by guide.
    /// </summary>
    public void GuideEnd()
    {
        guide = false;
    }
}
