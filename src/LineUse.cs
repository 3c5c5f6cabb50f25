/*
 * Makes one line segment selectable and plays a sweep effect along it. ClickInLine hit-tests a
 * point against the segment while no graph is chosen, asks
 * ParallelAttributeUse.CheckCrossLineAngle, and on success highlights the line with BeChoose. For
 * a line longer than 9999 it also sends two particle markers from the clicked spot toward both
 * ends, leaving trails. NoChoose undoes the highlight and removes the effect. MergeFlag and
 * IsParallelLine compare the ParallelGroup strings of the panel's ParallelFlagSlider objects whose
 * Line is this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LineUse : MonoBehaviour
{
    /// <summary>
    /// 是否已经点击线
    /// </summary>
    bool _isClick = false;
    public List<Transform> Points = new List<Transform>();
    /// <summary>
    /// Set when a sweep starts and cleared only by NoChoose, so a selected line plays it once.
    /// </summary>
    bool _bIsActive = false;
    GameObject _Point1;
    GameObject _Point2;
    /// <summary>
    /// Trail objects spawned by MovePoint, each destroyed two seconds after the sweep or on
    /// NoChoose, which also empties the list.
    /// </summary>
    List<GameObject> liziList = new List<GameObject>();

    /// <summary>
    /// Refilled on each MergeFlag call with the flags attached to this line.
    /// </summary>
    List<ParallelFlagSlider> flags = new List<ParallelFlagSlider>();

    private void Start()
    {
        GetComponent<Image>().color = ColorModel.LINE_DEFAULT;
    }
    public bool ClickInLine(Vector2 pos)
    {
        bool result = false;
        if (UsualPanelUse.Instance.ChooseGraph == null && !_isClick &&
            UsualPanelUse.Instance.geometryAlgorithm.PointInLine(pos, Points[0].localPosition, Points[1].localPosition, 22f, -50))
        {
            result = UsualPanelUse.Instance.transform.GetComponent<ParallelAttributeUse>().CheckCrossLineAngle(gameObject);
            if (result)
            {
                BeChoose();
                if ((transform as RectTransform).sizeDelta.y > 9999.0f)
                {
                    ActiveEffect(pos);
                }
            }
        }
        return result;
    }

    private void ActiveEffect(Vector2 pos)
    {
        // No sweep starts while one is running or when StageDataManager.Instance.Age is 5.
        if (_bIsActive||StageDataManager.Instance.Age == 5)
        {
            return;
        }
        _bIsActive = true;
        // The click is projected onto the line so both markers start exactly on it.
        pos = UsualPanelUse.Instance.geometryAlgorithm.ProjectivePoint(Points[0].localPosition, Points[1].localPosition, pos);
        Object Yuanobj = Resources.Load("yuan");
        // Markers are built only while none exist. NoChoose destroys them, and a destroyed object
        // compares equal to null, so the next selection builds new ones, each scaled 0.15 times
        // the panel's x scale.
        if (_Point1 == null)
        {
            var scale = UsualPanelUse.Instance.transform.localScale;
            _Point1 = Instantiate(Yuanobj) as GameObject;
            _Point1.AddComponent<RectTransform>();
            _Point1.transform.parent = UsualPanelUse.Instance.transform;
            _Point1.transform.localPosition = pos;
            _Point1.transform.localScale = Vector3.one * 0.15f * scale.x;
            _Point2 = Instantiate(Yuanobj) as GameObject;
            _Point2.AddComponent<RectTransform>();
            _Point2.transform.parent = UsualPanelUse.Instance.transform;
            _Point2.transform.localPosition = pos;
            _Point2.transform.localScale = Vector3.one * 0.15f * scale.x;
        }
        StartCoroutine(MovePoint(pos));
    }

    IEnumerator MovePoint(Vector2 pos)
    {
        // This is the unit direction from Points[1] to Points[0]; the markers head 6000 units each
        // way from the start point.
        Vector2 lineNormalize = Points[0].localPosition - Points[1].localPosition;
        lineNormalize.Normalize();
        Vector2 pos1 = pos + lineNormalize * 6000;
        Vector2 pos2 = pos - lineNormalize * 6000;
        Object liziObj = Resources.Load("huanxinglizi");

        Color color = _Point1.GetComponent<ParticleSystem>().main.startColor.color;
        // MainModule is a handle to the live system, so setting startColor on these copies
        // recolours the particles.
        var p1main = _Point1.GetComponent<ParticleSystem>().main;
        var p2main = _Point2.GetComponent<ParticleSystem>().main;
        float t = 0;
        while (t < 1)
        {
            // t grows 0.4 per second of fixed steps, so the sweep lasts about 2.5 seconds.
            t += Time.fixedDeltaTime*0.4f;//速度
            var p1 = Vector2.Lerp(pos, pos1, t);
            var p2 = Vector2.Lerp(pos, pos2, t);
            // Alpha falls fast: t 0 gives 0.5, t 0.1 gives 0.2, and from t 0.15 on it is held at
            // 0.05.
            color.a = Mathf.Clamp(0.5f - t *3, 0.05f, 1);

            p1main.startColor = color;
            p2main.startColor = color;


            _Point1.transform.localPosition = p1;
            _Point2.transform.localPosition = p2;
            // 移动物生成尾巴
            var lizi1 = Instantiate(liziObj, transform.parent) as GameObject;
            lizi1.transform.localScale = Vector3.one;
            lizi1.transform.localPosition = p1;
            var lizi2 = Instantiate(liziObj, transform.parent) as GameObject;
            lizi2.transform.localScale = Vector3.one;
            lizi2.transform.localPosition = p2;

            liziList.Add(lizi1);
            liziList.Add(lizi2);
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds(0.3f);
        // After a 0.3 second pause, new particles from the markers become fully transparent, and
        // every trail is removed two seconds later.
        color.a = 0;
        p1main.startColor = color;
        p2main.startColor = color;
        foreach (var item in liziList)
        {
            Destroy(item, 2);
        }

    }



    public void BeChoose()
    {
        // The selected look is shader _Strength 1.4 and width 25; NoChoose restores 1 and 20.
        GetComponent<Image>().material.SetFloat("_Strength", 1.4f);
        RectTransform rt = transform as RectTransform;
        Vector2 size = rt.sizeDelta;
        size.x = 25;
        rt.sizeDelta = size;
    }

    public void NoChoose()
    {
        _bIsActive = false;
        GetComponent<Image>().material.SetFloat("_Strength", 1f);
        RectTransform rt = transform as RectTransform;
        Vector2 size = rt.sizeDelta;
        size.x = 20;
        rt.sizeDelta = size;
        // Stopping the coroutine first keeps it from using the markers destroyed next; the trail
        // it made fades out as at the end of a run.
        StopAllCoroutines();
        Destroy(_Point1);
        Destroy(_Point2);
        foreach (var item in liziList)
        {
            Destroy(item, 2);
        }
        liziList.Clear();
    }


    public void MergeFlag(GameObject flag)
    {
        flags.Clear();
        var r = flag.transform as RectTransform;
        string group = flag.GetComponent<ParallelFlagSlider>().ParallelGroup;
        Color color = flag.GetComponentInChildren<Image>().color;

        // Flags whose Line is this object are gathered; with one or none there is nothing to
        // merge.
        ParallelFlagSlider[] PF = UsualPanelUse.Instance.gameObject.GetComponentsInChildren<ParallelFlagSlider>();
        foreach (var item in PF)
        {
            if (item.Line == gameObject)
            {
                flags.Add(item);
            }
        }

        if (flags.Count > 1)
        {
            foreach (var item in flags)
            {
                var ir = item.transform as RectTransform;
                if (r != ir)
                {
                    string g = item.ParallelGroup;
                    // Flags are compared by the local positions of their first children. A flag
                    // closer than 20 units that belongs to another group gets its whole group
                    // moved: with flag in "A" and item in "B" 12 apart, every "B" flag goes
                    // through SetGroup(flag).
                    float d = Vector2.Distance(ir.GetChild(0).localPosition, r.GetChild(0).localPosition);
                    if (d < 20 && group != g)
                    {
                        foreach (var f in UsualPanelUse.Instance.GetComponentsInChildren<ParallelFlagSlider>())
                        {
                            // g was read before any change, so every old member is still found;
                            // item itself is handled after this loop.
                            if (f.gameObject != item.gameObject && f.gameObject != flag && f.ParallelGroup == g)
                            {
                                f.SetGroup(flag);
                            }
                        }
                        item.SetGroup(flag);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 判断是否是平行线
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    public bool IsParallelLine(GameObject line)
    {
        List<ParallelFlagSlider> flags1 = new List<ParallelFlagSlider>();
        List<ParallelFlagSlider> flags2 = new List<ParallelFlagSlider>();
        ParallelFlagSlider[] PF = UsualPanelUse.Instance.gameObject.GetComponentsInChildren<ParallelFlagSlider>();
        foreach (var item in PF)
        {
            if (item.Line == gameObject)
            {
                flags1.Add(item);
            }
            if (item.Line == line)
            {
                flags2.Add(item);
            }
        }

        // A line that has no flag, on either side, is never parallel.
        if (flags1.Count == 0 || flags2.Count == 0)
        {
            return false;
        }

        // The lines count as parallel when any flag of one shares a ParallelGroup string with any
        // flag of the other.
        foreach (var item1 in flags1)
        {
            foreach (var item2 in flags2)
            {
                if (item1.ParallelGroup == item2.ParallelGroup)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void Active()
    {
        GetComponent<Image>().color = ColorModel.LINE_ACTIVE;
        // The last sibling draws on top of the other children; Clear sends the line to the back
        // but keeps the active colour.
        transform.SetAsLastSibling();
    }

    public void Clear()
    {
        transform.SetAsFirstSibling();
    }
}
