/*
 * Drives one edge button of a chosen graph. It can be hit-tested against its two end points, shown
 * with a translucent overlay, and merged into a shared edge group. Once Active has been called, it
 * can be dragged so that a copy of itself turns like a radius around the first entry of the
 * graph's Lines. A drag runs OnDragStart to build the copy, OnDrag on each move to aim it and
 * report to GraphUse.RotateCircleRadius, and OnDragEnd to clear the graph and remove the copy.
 * Clear undoes Active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LineButtonUse : MonoBehaviour
{
    public List<Transform> Points = new List<Transform>();
    public List<string> EdgeGroup = new List<string>();
    public bool HideLine = false;

    bool isFind = false;

    bool canDrag = false;
    GameObject rotateEdgeObj;
    GameObject pointObj;
    /// <summary>
    /// Overwritten in Start from the Image colour, and replaced by IsSameGroup with the partner
    /// edge's colour; ResumeColor paints it back.
    /// </summary>
    public Color defaultColor;
    GameObject clickLineObj;
    GameObject handleObj;
    bool canClickLine = false;
    private void Start()
    {
        defaultColor = GetComponent<Image>().color;
    }

    public void CanClick(bool click)
    {
        canClickLine = click;
    }

    public void OpenClickLineImg()
    {
        if (!clickLineObj)
        {
            // The overlay is built once in the same parent, at this edge's position and rotation,
            // 40 wide with this edge's length, in half-transparent white. Later calls only rescale
            // it to one.
            clickLineObj = Instantiate(Resources.Load("ClickLineButton"), transform.parent) as GameObject;
            clickLineObj.transform.localPosition = transform.localPosition;
            RectTransform clickRect = clickLineObj.transform as RectTransform;
            RectTransform edge = transform as RectTransform;
            Vector2 size = edge.sizeDelta;
            size.x = 40;
            clickRect.sizeDelta = size;
            clickRect.localRotation = edge.localRotation;
            clickLineObj.GetComponent<Image>().color = new Color(1, 1, 1, 127.0f / 255);
        }
        clickLineObj.transform.localScale = Vector3.one;
    }

    public bool ClickInLine(Vector2 pos)
    {
        // The test runs only after CanClick(true); a hit hands this edge to the chosen graph's
        // CheckLines and returns true so the caller knows the click was used.
        if (canClickLine && UsualPanelUse.Instance.geometryAlgorithm.PointInLine(pos, Points[0].localPosition, Points[1].localPosition, 40, -50))
        {
            Click();
            return true;
        }
        return false;
    }

    public void Click()
    {
        UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().CheckLines(gameObject);
    }

    public void Active()
    {
        canDrag = true;
    }

    public void Clear()
    {
        canDrag = false;
        ResumeColor();
        if (rotateEdgeObj)
            Destroy(rotateEdgeObj);
        if (handleObj)
            Destroy(handleObj);
    }

    public void ShowHandle()
    {
        if (handleObj == null)
        {
            handleObj = Instantiate(Resources.Load("handle"), transform) as GameObject;
            handleObj.transform.localPosition = Vector3.zero;
            handleObj.transform.localScale = Vector3.one;
        }
    }

    public void OnDragStart()
    {
        if (!canDrag)
            return;
        StartRotateRadius(name, UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().Lines[0]);
    }

    public void OnDrag()
    {
        if (!canDrag)
            return;
        Vector2 pos;

        // The pointer is converted into the panel's local space through the canvas camera, the
        // space the copy's local position uses; if the conversion fails the move is skipped.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)UsualPanelUse.Instance.transform, Input.mousePosition, UsualPanelUse.Instance.transform.parent.GetComponent<Canvas>().worldCamera, out pos))
        {
            EdgeLookAtPoint(pos);
        }
        
    }

    public void OnDragEnd()
    {
        if (!canDrag)
            return;
        // canDrag stays true here, so only Clear ends the draggable state.
        UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().Clear();
        UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().NoChoose();
        Destroy(rotateEdgeObj);
    }

    GameObject PaintLine(GameObject point1, GameObject point2)
    {
        var position1 = point1.transform.localPosition;
        var position2 = point2.transform.localPosition;
        //计算两点之间距离
        float distance = Vector2.Distance(position1, position2);
        //--计算中心点--  
        Vector2 dir = position1 - position2;
        Vector2 mid = new Vector2((position1.x + position2.x) * 0.5f, (position1.y + position2.y) * 0.5f);
        //--计算边缘法线方向--  
        float edge_angle = 0;
        edge_angle = (Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI);
        edge_angle -= 90; if (edge_angle < 0) edge_angle += 360;

        var lineObj = Instantiate<GameObject>(Resources.Load<GameObject>("Line"), UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>().Line);
        var lineRect = lineObj.transform as RectTransform;
        lineRect.sizeDelta = new Vector2(20f, distance);
        lineRect.localEulerAngles = new Vector3(0, 0, edge_angle);
        lineRect.anchoredPosition = mid;
        return lineObj;
    }

    public void StartRotateRadius(string edgeName, GameObject circle)
    {
        // The copy sits beside this edge so it shares its local space, and its own LineButtonUse
        // is removed so it never acts as a button.
        rotateEdgeObj = Instantiate(gameObject, transform.parent);
        rotateEdgeObj.name = gameObject.name + "_ratate_" + Time.time;
        RectTransform rEdgeTransform = rotateEdgeObj.transform as RectTransform;
        // A bottom-centre pivot makes the copy swing about the end placed on the circle centre
        // rather than about its middle.
        rEdgeTransform.pivot = new Vector2(0.5f, 0);

        rotateEdgeObj.transform.localPosition = circle.transform.localPosition;
        Destroy(rotateEdgeObj.GetComponent<LineButtonUse>());

        var image = rotateEdgeObj.GetComponent<Image>();
        Vector2 size = rEdgeTransform.sizeDelta;
        // Length is half the circle's width less 10, so a circle 300 wide gives a copy 140 long.
        size.y = circle.GetComponent<RectTransform>().sizeDelta.x * 0.5f - 10;
        rEdgeTransform.sizeDelta = size;
        image.raycastTarget = false;
        AudioManager.Instance.Play(DefineModel.AudioType.半径绕圆旋转, 0, null);
    }

    public void EdgeLookAtPoint(Vector3 point)
    {
        if (rotateEdgeObj == null)
            return;
        Vector3 diff = point - rotateEdgeObj.transform.localPosition;
        // Atan2 gives the pointer's angle from +x. Because the copy points along its own +y, 90 is
        // subtracted: a pointer straight right of the centre gives 0 - 90 = -90, which turns +y
        // onto +x.
        float rotZ = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        rotZ -= 90;
        rotateEdgeObj.transform.rotation = Quaternion.AngleAxis(rotZ, Vector3.forward);
        UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().RotateCircleRadius(rotateEdgeObj, gameObject);
    }


    public void IsSameGroup(GameObject line)
    {
        var lu = line.GetComponent<LineButtonUse>();
        // List != compares references, so edges that already share one list are left alone.
        if (line != gameObject && EdgeGroup != lu.EdgeGroup)
        {
            defaultColor = lu.defaultColor;
            // This edge's names go into the partner's list without duplicates, then this edge
            // adopts that list, so {"a"} joining {"b"} leaves both holding one list {"b","a"}.
            foreach (var item in EdgeGroup)
            {
                if (!lu.EdgeGroup.Contains(item))
                {
                    lu.EdgeGroup.Add(item);
                }
            }
            ResumeColor();
            EdgeGroup = lu.EdgeGroup;
        }
    }

    public void ResumeColor()
    {
        GetComponent<Image>().color = defaultColor;
        if (clickLineObj)
        {
            // Scaling to zero hides the overlay but keeps it for OpenClickLineImg to show again.
            clickLineObj.transform.localScale = Vector3.zero;
        }
    }

}
