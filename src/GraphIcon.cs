/*
 * Handles one icon of a GraphUse graph. It sizes the icon from the graph's spacing and turns taps
 * into select and double-tap calls on the graph. Each frame it compares
 * UsualPanelUse.Instance.ChooseGraph with its graph, playing grow or shrink animations and showing
 * or hiding a filled GraphBlock over the graph's points. UpgradeScale is a coroutine the caller
 * must start; it squashes the icon, swaps in the next sprite and then runs a callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GraphIcon : MonoBehaviour, IPointerClickHandler
{
    GraphUse graph;

    bool isPlaying;
    float clickTime;

    public AnimationCurve activeCurve;
    public AnimationCurve noActiveCurve;

    float _GraphScale;
    bool isClick;

    List<GameObject> _Points;
    GameObject _block;
    Color _color;
    Coroutine activeScale;
    Coroutine noActiveScale;

    public bool HideBlock;

    // Use this for initialization
    void Start()
    {
        graph = GetComponentInParent<GraphUse>();
        // Taps on parts of the sprite with alpha below 0.1 do not hit the icon.
        GetComponent<Image>().alphaHitTestMinimumThreshold = 0.1f;
    }

    /// <summary>
    /// 按统计图最小间隔调整大小
    /// </summary>
    /// <param name="dis"></param>
    public void SetMinDistance(float dis, List<GameObject> pointList, Color color)
    {
        _Points = pointList;
        _color = color;
        // Maps the distance to a scale in steps, then clamps it to at least 0.35. For example, 300
        // gives 2.5, which the branch above 2 turns into 0.8 + 1.6 × 0.2 = 1.12; 60 gives 0.5,
        // which no branch changes. The resting scale is three quarters of this, while the
        // selection animations scale from the full value.
        _GraphScale = dis / 120;

        if (_GraphScale > 5)
            _GraphScale = 1.5f;
        else if (_GraphScale > 4)
            _GraphScale = 0.8f + (_GraphScale - 2) * 0.2f;
        else if (_GraphScale > 3)
            _GraphScale = 0.8f + (_GraphScale - 1.5f) * 0.2f;
        else if (_GraphScale > 2)
            _GraphScale = 0.8f + (_GraphScale - 0.9f) * 0.2f;
        else if (_GraphScale > 0.8f)
            _GraphScale = 0.8f + (_GraphScale - 0.8f) * 0.2f;

        if (_GraphScale < 0.35f)
            _GraphScale = 0.35f;

        transform.localScale = new Vector3(_GraphScale * 0.75f, _GraphScale * 0.75f, 1);
    }

    void CreateBlock()
    {
        _block = new GameObject("block");
        // The block is parented under the stage's Line object, not under the icon, which is why
        // OnDestroy removes it explicitly.
        _block.transform.parent = UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>().Line;
        if (HideBlock)
            _block.transform.localScale = Vector3.zero;
        else _block.transform.localScale = Vector3.one;
        _block.transform.localPosition = Vector3.zero;
        _block.AddComponent<RectTransform>();

        GraphBlock graphBlock = _block.AddComponent<GraphBlock>();
        // Passing white lets GraphBlock pick its default color by corner count.
        graphBlock.SetPoints(_Points, Color.white);
    }

    public void Clear()
    {
        isClick = false;
    }

    public void Click()
    {
        // A second tap within one second of the last counts as a double tap and resets the state;
        // a slower one just restarts the timer.
        if (isClick)
        {
            float d = Time.time - clickTime;
            if (d < 1)
            {
                graph.ClickGraph(true);
                isClick = false;
            }
            else
            {
                clickTime = Time.time;
            }
            
        }
        else
        {
            isClick = true;
            clickTime = Time.time;
            // On the first tap, any other selected graph is deselected, or the angle display is
            // cleared when nothing is selected. If this graph is already selected, the tap only
            // arms the double-tap timer.
            if (UsualPanelUse.Instance.ChooseGraph != null && UsualPanelUse.Instance.ChooseGraph != graph.gameObject)
            {
                UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().NoChoose();
            }
            else if (UsualPanelUse.Instance.ChooseGraph == graph.gameObject)
                    return;
            else if (UsualPanelUse.Instance.ChooseGraph == null)
            {
                UsualPanelUse.Instance.ClearAngle();
            }
            graph.ClickGraph(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    // Update is called once per frame
    void Update()
    {
        // isPlaying holds the state last acted on, so the animations start only when the selection
        // changes, not on every frame.
        if (UsualPanelUse.Instance.ChooseGraph == graph.gameObject && !isPlaying)
        {
            if (noActiveScale != null) StopCoroutine(noActiveScale);
            activeScale = StartCoroutine(ActiveScale());
            isPlaying = true;
            //激活块
            if (_block == null)
                CreateBlock();
            // The block is created on first selection and reused after that; it is hidden by
            // scaling it to zero, not destroyed, and stays hidden for a HideBlock icon.
            _block.transform.localScale = HideBlock ? Vector3.zero : Vector3.one;
        }
        else if(UsualPanelUse.Instance.ChooseGraph != graph.gameObject && isPlaying)
        {
            if (activeScale != null) StopCoroutine(activeScale);
            noActiveScale= StartCoroutine(NoActiveScale());
            isPlaying = false;
            isClick = false;
            //取消块
            if (_block)
                _block.transform.localScale = Vector3.zero;
        }
    }

    IEnumerator ActiveScale()
    {
        float t = 0;
        while (t < 1)
        {
            float value = activeCurve.Evaluate(t);
            Vector3 scale = transform.localScale;
            scale.x = _GraphScale * value;
            scale.y = _GraphScale * value;
            transform.localScale = scale;
            // t advances by the fixed time step on each physics step, so the curve is sampled over
            // about one second; with a 0.02 step that is 50 samples. Only x and y are scaled.
            t += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator NoActiveScale()
    {
        float t = 0;
        // Samples its curve over half a second, half as long as the grow animation.
        while (t < 0.5f)
        {
            float value = noActiveCurve.Evaluate(t);
            Vector3 scale = transform.localScale;
            scale.x = _GraphScale * value;
            scale.y = _GraphScale * value;
            transform.localScale = scale;
            t += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    public IEnumerator UpgradeScale(UnityEngine.Events.UnityAction call)
    {
        Image img = transform.GetComponent<Image>();
        string path1 = string.Empty;
        // The icon's own _02 sprite is loaded from Sprite/GraphIcon unless the current sprite
        // already is one.
        if (!img.sprite.name.EndsWith("_02"))
        {
            path1 = "Sprite/GraphIcon/" + img.sprite.name + "_02";
            Sprite s = Resources.Load<Sprite>(path1);
            img.sprite = s;
        }

        string path2 = graph.IconSpritePath(graph.MyType) + "_02";
        img.color = new Color(0.21960784f, 0.21960784f, 0.21960784f, 1.0f);
        Sprite s2 = Resources.Load<Sprite>(path2);
        
        Vector3 orginScale = transform.localScale;
        Vector3 scale = orginScale;

        yield return new WaitForSeconds(0.1f);
        // Each pass moves x by −0.06 and y by +0.1 over two steps and then back, so the scale
        // returns to where it started; the second pass shows the sprite for the graph's type. With
        // all the waits, the run takes about one second before the callback.
        for (int i = 0; i < 2; i++)
        {
            if (i == 1)
            {
                img.sprite = s2;
            }
            scale += new Vector3(-0.03f, 0.05f, 0);
            transform.localScale = scale;
            yield return new WaitForSeconds(0.1f);
            scale += new Vector3(-0.03f, 0.05f, 0);
            transform.localScale = scale;
            yield return new WaitForSeconds(0.1f);
            scale += new Vector3(0.03f, -0.05f, 0);
            transform.localScale = scale;
            yield return new WaitForSeconds(0.1f);
            scale += new Vector3(0.03f, -0.05f, 0);
            transform.localScale = scale;
            yield return new WaitForSeconds(0.1f);
        }

        transform.localScale = orginScale;
        yield return new WaitForSeconds(0.1f);
        call();
    }

    private void OnDestroy()
    {
        if (_block)
            Destroy(_block);
    }

    public void Finish()
    {
    }
}
