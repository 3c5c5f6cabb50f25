/*
 * Represents one selectable angle marker drawn as a UI Image at vertex Points[1], with arms toward
 * Points[0] and Points[2]. A general angle is a pie sector sized by fillAmount; a right angle is a
 * sprite. Clicks are hit-tested in degrees measured with 0 pointing up, then Click routes the
 * angle to the parallel-lines tool, to the chosen graph, or to standalone selection through
 * UsualPanelUse.Instance.ChooseAngle. On Age 12 stages, Start finds points continuing the arms
 * past the vertex and records vertical and adjacent angles as AngleModel triangles. Selecting
 * shows these as coloured blocks; dragging into one sets inDiagonalAngle, and ShowDiagonalAngle
 * turns it into a new or existing AngleUse through ThreePointAngle, sharing AngleGroup tag lists
 * to mark angles as equal.
 */
using static DefineModel;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AngleUse : MonoBehaviour
{
    public enum AngleType
    {
        Right,
        Other
    }
    /// <summary>
    /// The Image colour captured in Start before any hiding; Active, Clear and ResumeColor restore
    /// it, and ThreePointAngle copies it to new angles.
    /// </summary>
    Color color;
    public List<GameObject> RightAngles = new List<GameObject>();

    /// <summary>
    /// Angles vertical or adjacent to this one. Their order matters: TipDiagonalAngle picks block
    /// colours by index and ThreePointAngle names new angles by it.
    /// </summary>
    public List<AngleModel> DiagonalAngleModelList = new List<AngleModel>();
    /// <summary>
    /// Three transforms: arm end, vertex, arm end; index 1 is treated as the vertex everywhere.
    /// </summary>
    public List<UnityEngine.Transform> Points = new List<UnityEngine.Transform>();
    public AngleType MyType = AngleType.Other;
    public GameObject DiagonalAngle;
    public bool Hide = false;
    /// <summary>
    /// Tags marking angles known to be equal; two angles share a group when they share any
    /// non-empty tag. SetSameGroup and ThreePointAngle hand one list object to several angles, so
    /// adding a tag to one adds it to all of them.
    /// </summary>
    public List<string> AngleGroup = new List<string>();
    public Sprite RightAngleDefault;
    public Sprite RightAngleChoose;

    /// <summary>
    /// Set only by CalculDiagonalAngle and reset by Clear; CheckInDiagonalAngle ignores input while
    /// it is false.
    /// </summary>
    bool readyDrag = false;//drag this angle
    bool inDiagonalAngle = false;//drag line in diagonal angle
    int activeRightAngle = 0;
    float DiagonalAngle1;
    float DiagonalAngle2;
    GameObject tipDiagonalAngle1;
    GameObject tipDiagonalAngle2;
    AngleModel diagonalModel;
    List<GameObject> tipDiagonalAngleList = new List<GameObject>();
    public float Angle;

    /// <summary>
    /// Snapshot written by SaveOriginDir and applied by SetOriginDir; calling SetOriginDir first
    /// applies the defaults, zero rotation and zero fill.
    /// </summary>
    Vector3 originEulerAngles;
    float originFillAmount;

    void Start()
    {
        // Pixels with alpha below 0.1 do not take hits, so only the drawn sector or sprite reacts
        // to clicks.
        GetComponent<Image>().alphaHitTestMinimumThreshold = 0.1f;
        Image img = GetComponent<Image>();
        color = img.color;
        Color color1 = img.color;
        // A hidden angle becomes fully transparent, but color keeps its real colour so Active can
        // reveal it.
        if (Hide)
        {
            color1.a = 0f;
            img.color = color1;
        }
        // Degrees from the fill: a fill of 0.25 gives 90. Right-angle sprites are fixed at 90
        // whatever their fill.
        Angle = img.fillAmount * 360f;
        if (MyType == AngleType.Right)
        {
            Angle = 90f;
        }
        // On other stages DiagonalAngleModelList keeps only what was assigned beforehand, so
        // CalculDiagonalAngle may return at once.
        if (StageDataManager.Instance.Age == 12)
            CheckDiagonalAndRightAngle();
    }

    public void SaveOriginDir()
    {
        originFillAmount = GetComponent<Image>().fillAmount;
        originEulerAngles = transform.localEulerAngles;
    }

    public void SetOriginDir()
    {
        transform.localEulerAngles = originEulerAngles;
        GetComponent<Image>().fillAmount = originFillAmount;
    }

    /// <summary>
    /// Tests whether a direction, in up-based degrees as CheckPointInAngle supplies it, lies in the
    /// drawn sector, calling Click when clickAngle is set. The sector runs from start = rotation +
    /// 180 (+270 for right angles) down to end = start minus the fill in degrees (90 for right
    /// angles). Example: rotation 0, fill 0.25 gives start 180, end 90, so 135 is inside and 200 is
    /// not.
    /// </summary>
    public bool CheckClick(float angle, bool clickAngle = true)
    {
        bool isAngle = false;
        float start = transform.localEulerAngles.z + 180;
        if (MyType == AngleType.Right)
        {
            start = transform.localEulerAngles.z + 270;
        }

        if (start > 360f)
        {
            start -= 360f;
        }
        float end = start - GetComponent<Image>().fillAmount * 360f;
        if (MyType == AngleType.Right)
        {
            end = start - 90;
        }

        if (end < 0f)
        {
            end += 360f;
        }
        // Start below end means the sector crosses 0: rotation 200, fill 0.25 gives start 380
        // wrapped to 20 and end -70 wrapped to 290, so both 10 and 300 are inside.
        if (start < end)
        {
            if (angle < start || angle > end)
            {
                if (clickAngle)
                    Click();
                isAngle = true;
            }
        }
        else
        {
            // Bounds are exclusive, so a direction exactly along an arm misses.
            if (angle < start && angle > end)
            {
                if (clickAngle)
                    Click();
                isAngle = true;
            }
        }

        return isAngle;
    }

    /// <summary>
    /// Takes a point in this angle's parent space and turns it into an up-based direction from the
    /// vertex. The point counts only when that direction is inside the sector and the point lies
    /// under 120 units from the vertex. Click is never triggered.
    /// </summary>
    public bool CheckPointInAngle(Vector3 point)
    {
        bool isAngle = false;
        Vector3 prePos = point - transform.localPosition;
        float preAngle = Mathf.Atan2(prePos.y, prePos.x) * Mathf.Rad2Deg;
        // Atan2 puts 0 along +x; subtracting 90 and wrapping puts 0 straight up, with degrees
        // still growing counterclockwise, matching CheckClick.
        preAngle -= 90;
        if (preAngle < 0)
        {
            preAngle += 360;
        }

        float distance = Vector3.Distance(point, transform.localPosition);
        if (CheckClick(preAngle, false) && distance < 120f)
        {
            isAngle = true;
        }
        return isAngle;
    }

    /// <summary>
    /// A chosen graph that does not list this angle in EventAngle has NoChoose called first. An
    /// angle already in ChooseAngle is then ignored. Otherwise it goes to the parallel-lines tool
    /// when that is active. With no chosen graph, it becomes the lone selection with its diagonal
    /// tips. With a chosen graph, it is highlighted and passed to that graph's CheckAngle.
    /// </summary>
    public void Click()
    {
        if (UsualPanelUse.Instance.ChooseGraph && !UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().EventAngle.Contains(this.gameObject))
        {
            UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().NoChoose();
        }
        if (!UsualPanelUse.Instance.ChooseAngle.Contains(this.gameObject))
        {
            if(UsualPanelUse.Instance.ParallelAngleLines != null)
            {
                StartDragAngle();
            }
            else if (UsualPanelUse.Instance.ChooseGraph == null)
            {
                CalculDiagonalAngle(true);
            }
            else
            {
                // Hidden angles are neither highlighted nor offered to the graph.
                if (!Hide)
                {
                    if (MyType == AngleType.Right)
                    {
                        transform.localScale = Vector3.one * 1.2f;
                        GetComponent<Image>().sprite = RightAngleChoose;
                    }
                    else
                    {
                        transform.localScale = Vector3.one * 1.2f;
                        // Adding Color.black, which is (0,0,0,1), raises only alpha, making a
                        // translucent sector opaque; Clear undoes it by restoring color.
                        GetComponent<Image>().color += Color.black;
                    }
                    UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().CheckAngle(this.gameObject);
                }
            }
            
        }
    }

    /// <summary>
    /// Makes this the only selected angle: every angle already in ChooseAngle is cleared, then this
    /// one is enlarged, made opaque, marked readyDrag and added. It does nothing when there are no
    /// diagonal models, and tips appear only when showDiagonalAngle is true.
    /// </summary>
    public void CalculDiagonalAngle(bool showDiagonalAngle = false)
    {
        if (DiagonalAngleModelList.Count == 0)
            return;
        // Rotation and rotation minus the fill in degrees, wrapped into 0..360; rotation 30 with
        // fill 0.25 gives 30 and 300.
        DiagonalAngle1 = transform.localEulerAngles.z;
        DiagonalAngle2 = DiagonalAngle1 - GetComponent<Image>().fillAmount * 360f;
        if (DiagonalAngle2 < 0f)
        {
            DiagonalAngle2 += 360f;
        }
        // Each angle must be cleared before the list is emptied, because Clear resets its scale,
        // colour and tip blocks, which would otherwise stay on screen.
        for (int i = 0; i < UsualPanelUse.Instance.ChooseAngle.Count; ++i)
        {
            UsualPanelUse.Instance.ChooseAngle[i].GetComponent<AngleUse>().Clear();
        }

        UsualPanelUse.Instance.ChooseAngle.Clear();

        readyDrag = true;
        transform.localScale = Vector3.one * 1.2f;

        GetComponent<Image>().color += Color.black;
        UsualPanelUse.Instance.ChooseAngle.Add(gameObject);

        if (DiagonalAngleModelList.Count == 0)
        {
            showDiagonalAngle = false;
        }
        if (showDiagonalAngle)
        {
            TipDiagonalAngle();
        }
    }

    /// <summary>
    /// Draws coloured triangles over this angle and its related angles, all kept in
    /// tipDiagonalAngleList so Clear can destroy them. A general angle shows only its first model,
    /// which CheckDiagonalAndRightAngle makes the vertical angle. A right angle shows every model,
    /// coloured by index, so DIAGONALANGLE_BLOCK needs an entry for each model.
    /// </summary>
    void TipDiagonalAngle()
    {
        AudioManager.Instance.Play(DefineModel.AudioType.对角激活);
        int count = DiagonalAngleModelList.Count;

        if (MyType == AngleType.Other)
        {
            GameObject block1 = CreateBlock(Points[0].gameObject, Points[1].gameObject, Points[2].gameObject, 3000, ColorModel.DIAGONALANGLE_BLOCK[0]);
            GameObject block2 = CreateBlock((DiagonalAngleModelList[0].points[0]), (DiagonalAngleModelList[0].points[1]), (DiagonalAngleModelList[0].points[2]), 3000, ColorModel.DIAGONALANGLE_BLOCK[0]);
            tipDiagonalAngleList.Add(block1);
            tipDiagonalAngleList.Add(block2);
        }
        else
        {
            GameObject block1 = CreateBlock(Points[0].gameObject, Points[1].gameObject, Points[2].gameObject, 3000, ColorModel.DIAGONALANGLE_BLOCK1);
            tipDiagonalAngleList.Add(block1);
            for (int i = 0; i < count; ++i)
            {
                GameObject block2 = CreateBlock((DiagonalAngleModelList[i].points[0]), (DiagonalAngleModelList[i].points[1]), (DiagonalAngleModelList[i].points[2]), 3000, ColorModel.DIAGONALANGLE_BLOCK[i]);
                tipDiagonalAngleList.Add(block2);
            }
        }
    }

    /// <summary>
    /// Builds a filled triangle with its corner at p2 and sides running width units along the unit
    /// directions toward p1 and p3; with 3000 the wedge reaches far past the arm ends. Example:
    /// vertex (0,0), p1 (10,0), p3 (0,5) give points (3000,0), (0,3000), (0,0), in that order. All
    /// three must be RectTransforms because anchoredPosition is read, and the block is parented to
    /// the stage's Line container.
    /// </summary>
    GameObject CreateBlock(GameObject p1, GameObject p2, GameObject p3, int width, Color color)
    {
        List<Vector3> points = new List<Vector3>();
        RectTransform rtP1 = p1.transform as RectTransform;
        RectTransform rtP2 = p2.transform as RectTransform;
        RectTransform rtP3 = p3.transform as RectTransform;
        Vector2 dirP12 = rtP1.anchoredPosition - rtP2.anchoredPosition;
        dirP12.Normalize();
        Vector2 dirP32 = rtP3.anchoredPosition - rtP2.anchoredPosition;
        dirP32.Normalize();
        Vector2 p1Pos = rtP2.anchoredPosition + dirP12 * width;
        Vector2 p3Pos = rtP2.anchoredPosition + dirP32 * width;
        points.Add(p1Pos);
        points.Add(p3Pos);
        points.Add(rtP2.anchoredPosition);

        GameObject block = new GameObject("block");
        block.transform.parent = UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>().Line;
        block.transform.localScale = Vector3.one;
        block.transform.localPosition = Vector3.zero;
        block.AddComponent<RectTransform>();
        GraphBlock gb = block.AddComponent<GraphBlock>();
        gb.SetPoints(points, color);
        return block;
    }

    /// <summary>
    /// Keeps the image's rgb and sets its alpha to 0.3.
    /// </summary>
    void SetTipDiagonalAngleColor(GameObject angle)
    {
        Image img = angle.GetComponent<Image>();
        Color color = img.color;
        color.a = 0.3f;
        img.color = color;
    }

    /// <summary>
    /// Builds or finds the angle the drag last entered; it does nothing unless CheckInDiagonalAngle
    /// matched a model.
    /// </summary>
    public void ShowDiagonalAngle()
    {
        if (inDiagonalAngle)
        {
            ThreePointAngle(diagonalModel);
        }
    }

    public bool IsInDiagonalAngle()
    {
        return inDiagonalAngle;
    }

    /// <summary>
    /// Only a hidden angle changes: it is unhidden and given the colour saved in Start.
    /// </summary>
    public void Active()
    {
        if (Hide)
        {
            Hide = false;
            GetComponent<Image>().color = color;
        }
    }

    /// <summary>
    /// Records the first diagonal model whose interior holds the point. AngleModel compares against
    /// anchoredPositions, so the point must be in that space. When no model holds it, diagonalModel
    /// and the flag both end cleared.
    /// </summary>
    public void CheckInDiagonalAngle(Vector3 point)
    {
        if (!readyDrag)
        {
            return;
        }
        if (DiagonalAngleModelList.Count == 0)
            return;

        foreach (AngleModel model in DiagonalAngleModelList)
        {
            if (model.CheckInAngle(point))
            {
                diagonalModel = model;
                inDiagonalAngle = true;
                return;
            }
            else
            {
                diagonalModel = null;
                inDiagonalAngle = false;
            }
        }

        inDiagonalAngle = false;
    }

    /// <summary>
    /// True when any non-empty tag of this angle appears in the other's list; empty tags never
    /// match, and an angle with no tags matches nothing.
    /// </summary>
    public bool IsSameGroup(GameObject angle)
    {
        AngleUse use = angle.GetComponent<AngleUse>();
        foreach (string group in AngleGroup)
        {
            if (string.IsNullOrEmpty(group))
                continue;
            if (use.AngleGroup.Contains(group))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Merges this angle into the other angle's group unless they already share a tag. The other
    /// angle's list survives, first getting a new tag "angle" plus the current time if empty. This
    /// angle, and every other panel angle holding this angle's first tag, then take that same list
    /// object and the other angle's colour. Angles linked only through a later tag keep their old
    /// group.
    /// </summary>
    public void SetSameGroup(GameObject angle)
    {
        AngleUse use = angle.GetComponent<AngleUse>();
        Image img = angle.GetComponent<Image>();
        bool IsSame = IsSameGroup(angle);
        if (!IsSame)
        {
            string dragGroup = string.Empty;
            string hitGroup = string.Empty;
            if (AngleGroup.Count > 0)
            {
                // With no tags here, hitGroup stays empty, so only angles holding an empty tag are
                // moved along.
                hitGroup = AngleGroup[0];
            }
            List<string> useGroup = use.AngleGroup;
            if (useGroup.Count < 1)
            {
                dragGroup = "angle" + Time.time;
                useGroup.Add(dragGroup);
            }
            else
            {
                dragGroup = useGroup[0];
            }
            this.AngleGroup = useGroup;
            gameObject.GetComponent<Image>().color = img.color;
            AngleUse[] allAngles = UsualPanelUse.Instance.transform.GetComponentsInChildren<AngleUse>();
            foreach (AngleUse other in allAngles)
            {
                if (other.gameObject != gameObject)
                {
                    if (other.AngleGroup.Contains(hitGroup))
                    {
                        other.AngleGroup = useGroup;
                        other.gameObject.GetComponent<Image>().color = img.color;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used by Click only while ParallelAngleLines is set; the angle is handed to its
    /// ParallelAngleLinesUse.
    /// </summary>
    void StartDragAngle()
    {
        UsualPanelUse.Instance.ParallelAngleLines.GetComponent<ParallelAngleLinesUse>().AddAngle(gameObject);
    }

    /// <summary>
    /// Moves tipDiagonalAngle1, when it exists, to pos in its parent's space.
    /// </summary>
    public void DragAngle(Vector3 pos)
    {
        if (tipDiagonalAngle1)
            tipDiagonalAngle1.transform.localPosition = pos;
    }

    /// <summary>
    /// Undoes selection by restoring the sprite or colour, scale and flags. It also leaves the
    /// chosen graph's ChooseAngle list and destroys all tip objects. A general angle also stops
    /// receiving raycasts, so it cannot be clicked again after being cleared.
    /// </summary>
    public void Clear()
    {
        if (MyType == AngleType.Right)
        {
            GetComponent<Image>().sprite = RightAngleDefault;
        }
        else
        {
            GetComponent<Image>().raycastTarget = false;
        }
        if (UsualPanelUse.Instance.ChooseGraph)
            UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().ChooseAngle.Remove(gameObject);

        GetComponent<Image>().color = color;
        readyDrag = false;
        inDiagonalAngle = false;
        transform.localScale = Vector3.one;
        if (tipDiagonalAngle1)
            Destroy(tipDiagonalAngle1);
        if (tipDiagonalAngle2)
            Destroy(tipDiagonalAngle2);
        ResumeColor();
        if (tipDiagonalAngleList.Count > 0)
        {
            foreach (GameObject angle in tipDiagonalAngleList)
            {
                Destroy(angle);
            }
            tipDiagonalAngleList.Clear();
        }
    }

    public void ResumeColor()
    {
        GetComponent<Image>().color = this.color;
    }

    /// <summary>
    /// Order does not matter: true when each of the three transforms is among Points, so passing
    /// the same point twice also passes.
    /// </summary>
    public bool CheckAnglePoint(GameObject p1, GameObject p2, GameObject p3)
    {
        if (Points.Contains(p1.transform) &&
            Points.Contains(p2.transform) &&
            Points.Contains(p3.transform))
        {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Finds the line through each arm, then looks on each line for a point beyond the vertex,
    /// opposite that arm's end. With both found, a right angle gets three models: the vertical
    /// angle flagged OppositeVertexAngle, then each adjacent angle. With one found, it gets that
    /// adjacent angle. A general angle gets only the vertical angle, and only when both are found,
    /// so the vertical angle, when present, is first.
    /// </summary>
    void CheckDiagonalAndRightAngle()
    {
        LineUse line1 = null;//p1-p2
        LineUse line2 = null;//p3-p2
        StageManager sm = UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>();
        // The last line holding both points wins, unless both arms are matched, which ends the
        // search early.
        foreach (GameObject l in sm.Lines)
        {
            LineUse use = l.GetComponent<LineUse>();
            if (use.Points.Contains(Points[0]) && use.Points.Contains(Points[1]))
            {
                line1 = use;
            }

            if (use.Points.Contains(Points[2]) && use.Points.Contains(Points[1]))
            {
                line2 = use;
            }

            if (line1 != null && line2 != null)
                break;
        }

        Vector2 p1Dir = (Points[0] as RectTransform).anchoredPosition - (Points[1] as RectTransform).anchoredPosition;
        Vector2 p3Dir = (Points[2] as RectTransform).anchoredPosition - (Points[1] as RectTransform).anchoredPosition;
        GameObject diagonalP1 = null;
        GameObject diagonalP3 = null;
        // A line with only two points has nothing beyond the vertex.
        if (line1.Points.Count > 2 && line1.Points.Contains(Points[0]))
        {
            foreach (Transform t in line1.Points)
            {
                if (t != Points[0] && t != Points[1])
                {
                    Vector2 t1P1Dir = (t as RectTransform).anchoredPosition - (Points[1] as RectTransform).anchoredPosition;
                    float defConnect = (line1.transform as RectTransform).sizeDelta.y - Vector2.Distance(t.transform.localPosition, line1.transform.localPosition);
                    float angle = Vector2.Angle(p1Dir, t1P1Dir);
                    // t is accepted when the direction from the vertex to t is within 1° of
                    // opposite the arm, as with arm (10,0) and t at (-8,0) giving 180. It must
                    // also lie no farther from the line's own position than the line's
                    // sizeDelta.y.
                    if ((Mathf.Abs(angle - 180f) < 1f) && defConnect >= 0)
                    {
                        diagonalP1 = t.gameObject;
                        break;
                    }
                }
            }
        }

        if (line2.Points.Count > 2 && line2.Points.Contains(Points[2]))
        {
            foreach (Transform t in line2.Points)
            {
                if (t != Points[2] && t != Points[1])
                {
                    Vector2 t1P1Dir = (t as RectTransform).anchoredPosition - (Points[1] as RectTransform).anchoredPosition;
                    float defConnect = (line2.transform as RectTransform).sizeDelta.y - Vector2.Distance(t.transform.localPosition, line2.transform.localPosition);
                    float angle = Vector2.Angle(p3Dir, t1P1Dir);
                    if ((Mathf.Abs(angle - 180f) < 1f) && defConnect >= 0)
                    {
                        diagonalP3 = t.gameObject;
                        break;
                    }
                }
            }
        }

        if (MyType == AngleType.Right)
        {
            if (diagonalP1 && diagonalP3)
            {
                AngleModel model1 = new AngleModel();
                model1.points.Add(diagonalP1);
                model1.points.Add(Points[1].gameObject);
                model1.points.Add(diagonalP3);
                model1.OppositeVertexAngle = true;

                AngleModel model2 = new AngleModel();
                model2.points.Add(diagonalP1);
                model2.points.Add(Points[1].gameObject);
                model2.points.Add(Points[2].gameObject);

                AngleModel model3 = new AngleModel();
                model3.points.Add(diagonalP3);
                model3.points.Add(Points[1].gameObject);
                model3.points.Add(Points[0].gameObject);

                DiagonalAngleModelList.Add(model1);
                DiagonalAngleModelList.Add(model2);
                DiagonalAngleModelList.Add(model3);
            }
            else if (diagonalP1)
            {
                AngleModel model2 = new AngleModel();
                model2.points.Add(diagonalP1);
                model2.points.Add(Points[1].gameObject);
                model2.points.Add(Points[2].gameObject);

                DiagonalAngleModelList.Add(model2);
            }
            else if (diagonalP3)
            {
                AngleModel model3 = new AngleModel();
                model3.points.Add(diagonalP3);
                model3.points.Add(Points[1].gameObject);
                model3.points.Add(Points[0].gameObject);

                DiagonalAngleModelList.Add(model3);
            }
        }
        else if (diagonalP1 && diagonalP3)
        {
            AngleModel model1 = new AngleModel();
            model1.points.Add(diagonalP1);
            model1.points.Add(Points[1].gameObject);
            model1.points.Add(diagonalP3);
            model1.OppositeVertexAngle = true;
            DiagonalAngleModelList.Add(model1);
        }
    }

    /// <summary>
    /// Returns an existing panel angle with the same vertex object whose arms match the model's
    /// within 1° in either order. Otherwise it instantiates a new Angle or RightAngle prefab under
    /// this angle's parent at the model's vertex, shares this angle's group with it, and lets every
    /// graph check it.
    /// </summary>
    public GameObject ThreePointAngle(AngleModel model)
    {
        GameObject p1 = model.points[0];
        GameObject p2 = model.points[1];
        GameObject p3 = model.points[2];

        Vector2 pre = (p1.transform.localPosition - p2.transform.localPosition);
        Vector2 next = (p3.transform.localPosition - p2.transform.localPosition);

        AngleUse[] allAngleList = UsualPanelUse.Instance.transform.GetComponentsInChildren<AngleUse>();
        foreach (AngleUse angle in allAngleList)
        {
            Vector2 prev = angle.Points[0].localPosition - angle.Points[1].localPosition;
            Vector2 nextv = angle.Points[2].localPosition - angle.Points[1].localPosition;

            // Only arm directions are compared, not lengths, so an angle built on nearer points
            // along the same rays still matches.
            if ((Vector2.Angle(pre, prev) < 1f && Vector2.Angle(next, nextv) < 1f) || (Vector2.Angle(next, prev) < 1f && Vector2.Angle(pre, nextv) < 1f))
            {
                if (angle.Points[1].gameObject == p2)
                {
                    return angle.gameObject;
                }
            }
        }

        float smallAngle = 0;
        float leftAngle = 0;
        float rightAngle = 0;

        float preAngle = Mathf.Atan2(pre.y, pre.x) * Mathf.Rad2Deg;
        preAngle -= 90;
        if (preAngle < 0)
        {
            preAngle += 360;
        }

        float nextAngle = Mathf.Atan2(next.y, next.x) * Mathf.Rad2Deg;
        nextAngle -= 90;
        if (nextAngle < 0)
        {
            nextAngle += 360;
        }

        // smallAngle folds the gap to at most 180; rightAngle is the arm from which turning
        // counterclockwise by smallAngle reaches leftAngle. Example: arms at 10 and 100 give small
        // 90, right 10, left 100; arms at 10 and 300 give a gap of 290, so small 70, right 300,
        // left 10.
        smallAngle = Mathf.Abs(preAngle - nextAngle);

        if (smallAngle > 180)
        {
            smallAngle = 360 - smallAngle;
            rightAngle = nextAngle;
            leftAngle = preAngle;
            if (preAngle > nextAngle)
            {
                rightAngle = preAngle;
                leftAngle = nextAngle;
            }
        }
        else
        {
            rightAngle = preAngle;
            leftAngle = nextAngle;
            if (preAngle > nextAngle)
            {
                rightAngle = nextAngle;
                leftAngle = preAngle;
            }
        }

        string prefab = MyType == AngleType.Other ? "Angle" : "RightAngle";
        // Loads by name from a Resources folder; the prefab must carry AngleUse and Image. The
        // shared parent keeps localPositions in one space with the points.
        GameObject angleMask = Instantiate(Resources.Load<GameObject>(prefab), transform.parent);
        RectTransform rtAngleMask = (angleMask.transform as RectTransform);
        if (MyType == AngleType.Right)
        {
            angleMask.transform.localPosition = p2.transform.localPosition;
            angleMask.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Abs(rightAngle + 180f));
        }
        else
        {
            angleMask.transform.localPosition = p2.transform.localPosition;
            angleMask.transform.localScale = Vector2.one;
            angleMask.transform.localEulerAngles = new Vector3(0f, 0f, leftAngle + 180f);
            Image img = angleMask.GetComponent<Image>();
            img.fillAmount = smallAngle / 360f;
            // The resting colour: this angle may still show its chosen highlight (alpha + 1).
            img.color = color;
            img.fillAmount = GetComponent<Image>().fillAmount;
            float angle = GetComponent<Image>().fillAmount * 360f;
            // Shifts the pie 12 units toward the middle of its filled sector. In standard degrees
            // the sector's bisector is rotation + 270 − angle/2; pieAngle is that minus 180, and
            // subtracting its vector moves the opposite way. Example: rotation 0, angle 90 gives
            // pieAngle 45, moving the pie by about (−8.5, −8.5).
            float pieAngle = rtAngleMask.localEulerAngles.z + 180f - 90f - angle * 0.5f;
            if (pieAngle > 360f)
            {
                pieAngle -= 360f;
            }
            float x = 12f * Mathf.Cos(pieAngle * Mathf.Deg2Rad);
            float y = 12f * Mathf.Sin(pieAngle * Mathf.Deg2Rad);
            Vector2 pos = rtAngleMask.anchoredPosition;
            pos.x -= x;
            pos.y -= y;
            rtAngleMask.anchoredPosition = pos;
        }


        AngleUse use = rtAngleMask.GetComponent<AngleUse>();
        // The new angle takes this angle's list object, so both stay in one group; a tag added
        // when it is empty lands in this angle's list too.
        use.AngleGroup = AngleGroup;
        if (AngleGroup.Count == 0)
        {
            use.AngleGroup.Add("angle" + Time.time);
        }
        for (int i = 0; i < model.points.Count; ++i)
        {
            use.Points.Add(model.points[i].transform);
        }

        // The suffix is the model's index in DiagonalAngleModelList, or -1 for a model not in it.
        angleMask.name = this.gameObject.name + "_" + DiagonalAngleModelList.IndexOf(model);
        AngleUse[] newAngles = new AngleUse[] { use };
        GraphUse[] graphs = UsualPanelUse.Instance.transform.GetComponentsInChildren<GraphUse>();
        foreach (GraphUse g in graphs)
        {
            // Only the new angle is passed, so each graph checks just that one.
            g.CheckGraphAngle(newAngles);
        }
        return angleMask;
    }

    public bool IsAngleEdge(GameObject p1, GameObject p2)
    {
        // An edge through the vertex does not face the angle (its zero direction would match any arm).
        if (p1.transform == Points[1] || p2.transform == Points[1]) return false;
        // True when one point lies along each arm's ray within 1°, in either order; the distance
        // along the ray does not matter.
        Vector2 p1Dir = (p1.transform.localPosition - Points[1].localPosition);
        Vector2 p2Dir = (p2.transform.localPosition - Points[1].localPosition);
        Vector2 arm1 = (Points[0].localPosition - Points[1].localPosition);
        Vector2 arm2 = (Points[2].localPosition - Points[1].localPosition);
        if ((Vector2.Angle(p1Dir, arm1) < 1f && Vector2.Angle(p2Dir, arm2) < 1f) || (Vector2.Angle(p2Dir, arm1) < 1f && Vector2.Angle(p1Dir, arm2) < 1f))
        {
            return true;
        }
        return false;
    }
}

/// <summary>
/// Three points of an angle, vertex at index 1; the capacity 3 only presizes the list.
/// </summary>
public class AngleModel
{
    public List<GameObject> points = new List<GameObject>(3);
    public bool OppositeVertexAngle = false;

    /// <summary>
    /// A point is inside when its angle from each arm is strictly below the angle between the arms.
    /// Example: arms along (1,0) and (0,1) give 90; (1,1) is 45 from both and inside, while (-1,1)
    /// is 135 from the first and outside. A point on an arm is outside because the other arm is
    /// then exactly the full angle away.
    /// </summary>
    public bool CheckInAngle(Vector2 point)
    {
        RectTransform rtP1 = points[0].transform as RectTransform;
        RectTransform rtP2 = points[1].transform as RectTransform;
        RectTransform rtP3 = points[2].transform as RectTransform;
        float allAngle = Vector2.Angle(rtP1.anchoredPosition - rtP2.anchoredPosition, rtP3.anchoredPosition - rtP2.anchoredPosition);

        float leftAngle = Vector2.Angle(rtP1.anchoredPosition - rtP2.anchoredPosition, point - rtP2.anchoredPosition);
        float rightAngle = Vector2.Angle(rtP3.anchoredPosition - rtP2.anchoredPosition, point - rtP2.anchoredPosition);
        if (leftAngle < allAngle && rightAngle < allAngle)
        {
            return true;
        }
        return false;
    }
}

/// <summary>
/// Snapshot of an angle's arm directions and vertex for later matching; InitPoint must run before
/// IsSameAngle, whose vertex test otherwise fails.
/// </summary>
public class AngleAttribute
{
    GameObject _centerPoint;
    Vector2 _dir1 = Vector2.zero;
    Vector2 _dir2 = Vector2.zero;

    public void InitPoint(GameObject p1, GameObject p2, GameObject p3)
    {
        _dir1 = (p1.transform.localPosition - p2.transform.localPosition);
        _dir2 = (p3.transform.localPosition - p2.transform.localPosition);
        _centerPoint = p2;
    }

    public bool IsSameAngle(GameObject p1, GameObject p2, GameObject p3)
    {
        Vector2 pre = (p1.transform.localPosition - p2.transform.localPosition);
        Vector2 next = (p3.transform.localPosition - p2.transform.localPosition);
        // Arms may come in either order, each pair within 1°, and the vertex must be the same
        // object, not just at the same place.
        if ((Vector2.Angle(_dir1, pre) < 1f && Vector2.Angle(_dir2, next) < 1f) || (Vector2.Angle(_dir2, pre) < 1f && Vector2.Angle(_dir1, next) < 1f))
        {
            if (_centerPoint == p2)
            {
                return true;
            }
        }

        return false;
    }
}
