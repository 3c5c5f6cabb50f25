/*
 * Drives a slider that stands for one line and keeps linked lines moving with it. When the value
 * changes, each child flag within 5 local units of the handle horizontally is merged into the
 * handle's flag. The line named after that flag and the line named after the handle are then
 * linked both ways, and afterwards the merged flags are destroyed. The new value is pushed to
 * every linked line through ChangeSliderValue, which clears needChangeParallelLines on the
 * receiver so its own change event does not push the value back. Sibling lines are found by object
 * name under the shared parent, so flag and line names must match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ParallelLinesUse : MonoBehaviour
{
    public List<GameObject> Lines;
    public List<GameObject> ParallelLines;
    /// <summary>
    /// Lines that follow this slider, filled without duplicates by AddParallelLines and used as the
    /// targets of each value change.
    /// </summary>
    public List<GameObject> EventLines;
    public List<GameObject> EventAngle;
    private Slider slider;
    /// <summary>
    /// Flags merged into the handle during the current change; destroyed and emptied at the end of
    /// onSliderValueChanged.
    /// </summary>
    List<GameObject> intersectFlagList = new List<GameObject>();
    /// <summary>
    /// False only while ChangeSliderValue applies a value from another line, which stops that
    /// change from being forwarded again.
    /// </summary>
    bool needChangeParallelLines = true;
    // Use this for initialization
    void Start()
    {
        slider = GetComponent<Slider>();
        // The listener is attached in Start, so value changes made before Start are not handled.
        slider.onValueChanged.AddListener(onSliderValueChanged);
    }

    void onSliderValueChanged(float f)
    {
        int childCount = transform.childCount;
        // With the flag false, the block still runs when this object has more than one child,
        // merging flags but not forwarding the value.
        if (needChangeParallelLines || childCount > 1)
        {
            // The bound is read on each pass, so lines that AddFlagLine appends to EventLines
            // during the loop are visited too; with an empty list nothing is merged or forwarded.
            for (int i = 0; i < EventLines.Count; ++i)
            {
                GameObject line = EventLines[i];
                if (slider.handleRect != null)
                {
                    // Runs once per entry in EventLines, not once per change.
                    AddFlagLine();
                    if (needChangeParallelLines)
                    {
                        line.GetComponent<ParallelLinesUse>().ChangeSliderValue(slider.value, slider.handleRect.gameObject);
                    }
                }
            }
            // Merged flags are destroyed only after every linked line is handled, and the list is
            // emptied so the next change starts with none.
            for (int j = intersectFlagList.Count - 1; j >= 0; j--)
            {
                Destroy(intersectFlagList[j]);
            }
            intersectFlagList.Clear();
        }
        needChangeParallelLines = true;
    }

    private void AddFlagLine()
    {
        ParallelLinesUse line = GetParallelLinesByName(slider.handleRect.name);
        var flagArray = GetComponentsInChildren<ParallelFlagUse>();
        foreach (ParallelFlagUse flag in flagArray)
        {
            if (flag.gameObject != slider.handleRect.gameObject)
            {
                // Example: a handle at x 120 and a flag at x 123 differ by 3, which is under 5, so
                // the flag counts as an intersection; a flag at x 126 would not.
                if (Mathf.Abs(slider.handleRect.localPosition.x - flag.transform.localPosition.x) < 5f)
                {
                    slider.handleRect.GetComponent<ParallelFlagUse>().AddFlag(flag.gameObject);
                    intersectFlagList.Add(flag.gameObject);
                    //两个交点相连接的线
                    ParallelLinesUse line2 = GetParallelLinesByName(flag.transform.name);
                    //给两个水平线添加引用
                    AddParallelLines(line.gameObject);
                    AddParallelLines(line2.gameObject);
                    //更换颜色
                    line2.SetFlagColor(slider.handleRect);
                    //给交点相连接的线添加引用
                    line2.AddParallelLines(line.gameObject);
                    line.AddParallelLines(line2.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Recolors each child flag that is named after the handle's parent, or lists that name in
    /// ParallelFlagList, with the handle's Image color.
    /// </summary>
    public void SetFlagColor(RectTransform handle)
    {
        var flagArray = GetComponentsInChildren<ParallelFlagUse>();
        foreach (ParallelFlagUse flag in flagArray)
        {
            if (flag.gameObject.name == handle.parent.name || flag.ParallelFlagList.Contains(handle.parent.name))
            {
                Image sImage = flag.gameObject.GetComponent<Image>();
                sImage.color = handle.gameObject.GetComponent<Image>().color;
            }
        }
    }

    /// <summary>
    /// Searches every ParallelLinesUse under this object's parent, this one included, and returns
    /// the first whose object name matches, or null when none does.
    /// </summary>
    private ParallelLinesUse GetParallelLinesByName(string lineName)
    {
        ParallelLinesUse line = null;
        ParallelLinesUse[] pLines = transform.parent.GetComponentsInChildren<ParallelLinesUse>();
        foreach (ParallelLinesUse pline in pLines)
        {
            if (pline.gameObject.name == lineName)
            {
                line = pline;
                break;
            }
        }
        return line;
    }

    /// <summary>
    /// 保存谁将要跟随移动
    /// </summary>
    /// <param name="line"></param>
    public void AddParallelLines(GameObject line)
    {
        // Duplicate references are ignored, so repeated intersections with the same line do not
        // grow the list.
        if (EventLines.Contains(line))
            return;
        EventLines.Add(line);
    }

    public void ChangeSliderValue(float f, GameObject line)
    {
        // Matches by name rather than by reference, so any linked object that shares the sender's
        // name counts.
        bool hasTheLine = false;
        foreach (GameObject eventLine in EventLines)
        {
            if (eventLine.name == line.name)
            {
                hasTheLine = true;
                break;
            }
        }
        // The sender passes its handle object as line; the value is taken only when this line or a
        // linked one carries that name, and is ignored otherwise.
        if (gameObject.name == line.name || hasTheLine)
        {
            needChangeParallelLines = false;
            // When the handle already has the sender's name it is kept; otherwise the child flag
            // named after the sender's parent becomes the handle, with the last match winning and
            // no change if none matches.
            if (slider.handleRect && slider.handleRect.name == line.name)
            {

            }
            else
            {
                var flagArray = GetComponentsInChildren<ParallelFlagUse>();
                foreach (ParallelFlagUse flag in flagArray)
                {
                    if (flag.gameObject.name == line.transform.parent.name)
                    {
                        slider.handleRect = flag.gameObject.GetComponent<RectTransform>();
                    }
                }
            }
            // Setting the value fires onSliderValueChanged, which resets needChangeParallelLines
            // to true; an equal value fires nothing, so it is reset here too.
            slider.value = f;
            needChangeParallelLines = true;
        }
    }

    public Slider GetSlider()
    {
        return slider;
    }

    /// <summary>
    /// Copies the value of the first linked line with this name whose slider has a handle; nothing
    /// changes if none matches.
    /// </summary>
    public void ChangeCurSliderValue(GameObject line)
    {
        foreach (GameObject eventLine in EventLines)
        {
            Slider slider2 = eventLine.GetComponent<ParallelLinesUse>().GetSlider();
            if (eventLine.name == line.name && slider2.handleRect != null)
            {
                slider.value = slider2.value;
                break;
            }
        }
    }

    public void Click()
    {
    }

    /// <summary>
    /// Activates every child flag whose name equals the given line's name.
    /// </summary>
    public void Active(GameObject line)
    {
        ParallelFlagUse[] flagArray = GetComponentsInChildren<ParallelFlagUse>();
        foreach (ParallelFlagUse flag in flagArray)
        {
            if (flag.gameObject.name == line.name)
            {
                flag.Active();
            }
        }
    }

    /// <summary>
    /// True when at least one child flag named like the line is not hidden.
    /// </summary>
    public bool CheckActiveLine(GameObject line)
    {
        bool hasTeam = false;
        ParallelFlagUse[] flagArray = GetComponentsInChildren<ParallelFlagUse>();
        foreach (ParallelFlagUse flag in flagArray)
        {
            if (flag.gameObject.name == line.name && !flag.Hide)
            {
                hasTeam = true;
            }
        }
        return hasTeam;
    }

    public void Clear()
    {
    }

    public void OnDragStart()
    {
        Vector2 localpoint;
        // Converts the pointer into this rect's local space through the camera of the canvas above
        // UsualPanelUse; if the conversion fails, no flag is clicked.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.mousePosition,
            UsualPanelUse.Instance.transform.parent.GetComponent<Canvas>().worldCamera, out localpoint))
        {
            ParallelFlagUse[] flags = GetComponentsInChildren<ParallelFlagUse>();
            foreach (ParallelFlagUse flag in flags)
            {
                // The first shown flag within 100 local units either side of the press, horizontally,
                // is clicked; hidden flags ignore it.
                if (!flag.Hide && localpoint.x > flag.transform.localPosition.x - 100)
                {
                    if (localpoint.x < flag.transform.localPosition.x + 100)
                    {
                        flag.Click();
                        break;
                    }
                }
            }
        }
    }

    public void OnDrag()
    {
    }

    public void OnDragEnd()
    {
    }

    /// <summary>
    /// Shows the active color for one second; Invoke reaches NoChooseLine by its string name, so
    /// renaming that method stops the reset.
    /// </summary>
    public void ChooseLine()
    {
        GetComponent<Image>().color = ColorModel.LINE_ACTIVE;
        Invoke("NoChooseLine", 1);
    }

    public void NoChooseLine()
    {
        GetComponent<Image>().color = ColorModel.LINE_DEFAULT;
    }

}
