/*
 * Drives the chapter map screen, a vertically scrolling map whose local position is saved to
 * StageDataManager on disable and restored in Start. Start marks PassAll when the current stage
 * has no missions and collects every child whose name contains "Chapter". Under MapReleasePattern
 * it then reveals chapters by unlock state, fading in a newly reached chapter through FogFade;
 * otherwise it opens every chapter. It finishes by snapping to the current chapter. DragStart,
 * Drag and DragEnd pan the map vertically within fixed bounds, and on release they start
 * MoveToNextChapter to centre a chapter; the shared canMove flag lets a new drag halt a running
 * snap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static DefineModel;
using UnityEngine.SceneManagement;

/// <summary>
/// 地图的使用
/// </summary>
public class MapUse : MonoBehaviour {

    /// <summary>
    /// Reference point; the chapter closest to it counts as the one in view.
    /// </summary>
    public Transform CheckPoint;

    public GameObject ReturnButton;

    /// <summary>
    /// Eases the snap in MoveToNextChapter by mapping progress t in [0,1] to the lerp fraction.
    /// </summary>
    public AnimationCurve curve;

    public GameObject Map;

    public GameObject NextStage;

    private float RayLength;

    /// <summary>
    /// Time.time at DragStart, used to tell a quick flick (0.5 s or less) from a slow drag.
    /// </summary>
    private float dragTime;

    /// <summary>
    /// Cleared by DragStart and set by MoveToNextChapter; a running snap loop exits as soon as it
    /// turns false.
    /// </summary>
    private bool canMove = true;


    private Coroutine endMove;

    /// <summary>
    /// Map local position at DragStart; DragEnd measures the direction of travel from it.
    /// </summary>
    private Vector3 originPos;

    /// <summary>
    /// Chapter nearest CheckPoint when the drag began; a flick moves one chapter on from it.
    /// </summary>
    private Transform nearlyChapter;

    //存储所以章节
    List<Transform> chapters = new List<Transform>();

    /// <summary>
    /// Pointer world position from the previous drag event; Drag moves the map by the change since
    /// then.
    /// </summary>
    Vector3 origin;


	void Start () {
        ReturnButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(ReturnStartScene);
        NextStage.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(ToNextStage);
        // Restores where the map was when this component was last disabled.
        transform.localPosition = StageDataManager.Instance.MapPostion;
        // Must run before the PassAll check below, which reads the flag it sets.
        CheckPallAll();
        if (StageDataManager.Instance.PassAll)
        {
            NextStage.SetActive(false);
        }
        //地图个位
        foreach (RectTransform item in this.GetComponentsInChildren<RectTransform>(true))
        {
            // Any descendant, active or not, whose name contains "Chapter" is treated as a
            // chapter; list order follows the hierarchy, and DragEnd relies on its first and last
            // entries.
            if (item.name.Contains("Chapter"))
            {
                chapters.Add(item);
            }
        }


        //只在初次解锁新地图采用地图解锁方式(若点击进入新解锁的地图，依旧采用新解锁地图开启方式）
        if (StageDataManager.Instance.MapReleasePattern)
        {

            //解锁地图
            foreach (var contantMap in Map.transform.GetComponentsInChildren<RectTransform>(true))
            {
                //将父物体略过
                if (contantMap.name == "map" || !contantMap.gameObject.activeSelf)
                {
                    continue;
                }
                // The chapter number links map image "mapN" to button root "ChapterN"; any other
                // name makes int.Parse throw.
                int chapter = int.Parse( contantMap.name.Replace("map", string.Empty));
                var mapStageBtnRoot = transform.Find("Chapter" + chapter);
                //未解锁的跳过
                if (chapter>StageDataManager.Instance.Chapter)
                {
                    contantMap.GetComponent<Image>().color = new Color(0.13333334f, 0.13333334f, 0.13333334f, 1);//34,34,34，255
                    // Locked chapters still initialise their stage buttons but keep their fog.
                    if (mapStageBtnRoot)
                    {
                       StageButtonUse[] stageBtn = mapStageBtnRoot.GetComponentsInChildren<StageButtonUse>();
                        if (stageBtn!=null)
                        {
                            foreach (var btn in stageBtn)
                            {
                                btn.InitStageButton();
                            }
                        }
                    }
                    continue;
                }
                
                //已解锁的地图直接开启
                if (chapter < StageDataManager.Instance.Chapter || StageDataManager.Instance.Chapter == StageDataManager.Instance.PlayChapter)
                {

                    if (mapStageBtnRoot)
                    {
                        StageButtonUse[] stageBtn = mapStageBtnRoot.GetComponentsInChildren<StageButtonUse>();
                        if (stageBtn != null)
                        {
                            foreach (var btn in stageBtn)
                            {
                                btn.InitStageButton();
                            }
                        }
                    }

                    // Reached when the chapter is below the current one, or when it is the current
                    // one and PlayChapter already equals it, meaning its reveal has already been
                    // played.
                    var fog = mapStageBtnRoot.Find("fog");
                    if (fog)
                    {
                        fog.gameObject.SetActive(false);
                    }

                    continue;
                }

                //新解锁的地图淡入淡出(只淡入淡出地图Fog淡出，其他的按钮直接解锁)
                if (chapter == StageDataManager.Instance.Chapter && StageDataManager.Instance.Chapter != StageDataManager.Instance.PlayChapter)
                {
                    // The new chapter starts darkened, with its buttons and their first-child Text
                    // fully transparent; FogFade brings them to full colour and opacity.
                    contantMap.GetComponent<Image>().color = new Color(0.13333334f, 0.13333334f, 0.13333334f, 1);//34,34,34，255
                    if (mapStageBtnRoot)
                    {
                        StageButtonUse[] stageBtn = mapStageBtnRoot.GetComponentsInChildren<StageButtonUse>();
                        if (stageBtn != null)
                        {
                            foreach (var btn in stageBtn)
                            {
                                btn.InitStageButton();
                                Color color = btn.gameObject.GetComponent<Image>().color;                                
                                color.a = 0;
                                btn.gameObject.GetComponent<Image>().color = color;

                                Color icolor = btn.transform.GetChild(0).GetComponent<Text>().color;
                                icolor.a = 0;
                                btn.transform.GetChild(0).GetComponent<Text>().color =icolor;
                            }
                        }
                    }
                    OpenNewChapter(mapStageBtnRoot, contantMap);
                }

            }

            // Progress along the path line works out to (Chapter - 1) * 14 + Stage - 1. Example:
            // chapter 2, stage 3 gives 15 + 3 - 1 - 1 = 16.
            float progress = (StageDataManager.Instance.Chapter - 1) * 15 + StageDataManager.Instance.Stage - 1 - (StageDataManager.Instance.Chapter - 1);


            var line = transform.Find("line");
            foreach (var image in line.GetComponentsInChildren<Image>())
            {
                // Every Image under "line" receives the value through its material's _Alpha
                // property.
                image.material.SetFloat("_Alpha", progress);
            }
            
        }
        else
        {
            // Without the release pattern, every chapter is opened: its buttons are initialised
            // and its fog hidden, with no darkening and no skipping of inactive children.
            foreach (var contantMap in Map.transform.GetComponentsInChildren<RectTransform>(true))
            {
                //将父物体略过
                if (contantMap.name == "map")
                {
                    continue;
                }
                int chapter = int.Parse(contantMap.name.Replace("map", string.Empty));
                var mapStageBtnRoot = transform.Find("Chapter" + chapter);

                if (mapStageBtnRoot)
                {
                    StageButtonUse[] stageBtn = mapStageBtnRoot.GetComponentsInChildren<StageButtonUse>();
                    if (stageBtn != null)
                    {
                        foreach (var btn in stageBtn)
                        {
                            btn.InitStageButton();
                        }
                    }
                    var fog = mapStageBtnRoot.Find("fog");
                    if (fog)
                    {
                        fog.gameObject.SetActive(false);
                    }
                }
            }
            var line = transform.Find("line");
            foreach (var image in line.GetComponentsInChildren<Image>())
            {
                // Uses a fixed 1000 in place of the computed progress.
                image.material.SetFloat("_Alpha", 1000);
            }
        }
        // Runs after the chapter list is filled, since it searches that list.
        MoveToLatestChapter();
    }


    /// <summary>
    /// 返回开始页面
    /// </summary>
    void ReturnStartScene() {
        AudioManager.Instance.Play(DefineModel.AudioType.返回, 0, null);
        SceneManager.LoadScene("Start");
    }
    #region 移动和拖拽
    //拖动下的部分---------------------------------------------------------------------------------------------------
    public void DragStart()
    {
        dragTime = Time.time;
        originPos = transform.localPosition;
        // Setting canMove false stops any snap in progress so it does not fight the drag.
        canMove = false;
        origin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Nearest-chapter search; the strict greater-than keeps the earlier chapter on ties, and
        // chapters must not be empty.
        nearlyChapter = chapters[0];

        //获取最近的章节
        foreach (var chapter in chapters)
        {
             if(Vector3.Distance(CheckPoint.position, nearlyChapter.position) > Vector3.Distance(CheckPoint.position, chapter.position))
            {
                 nearlyChapter = chapter;
             }
        }
    }

    public  void Drag()
    {
        Vector3 distance = Camera.main.ScreenToWorldPoint(Input.mousePosition) - origin;
        // Moves by the world-space pointer delta, then zeroes local x and z so only vertical
        // panning remains.
        transform.position += distance;
        transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
        // Updated after the move so the next Drag applies only the new delta.
        origin = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        //判断反弹值
        if (transform.localPosition.y > 6482)
        {
            // The clamp keeps local y within [-3027, 6482]; assigning the limit along Vector3.up
            // or Vector3.down also leaves x and z at zero.
            transform.localPosition = Vector3.up*6482;
        }

        if (transform.localPosition.y < -3027)
        {
            transform.localPosition = Vector3.down * 3027;
        }
       
    }
    public  void DragEnd()
    {
        //获取拖动经历的时间和拖动的距离
        float distance = transform.localPosition.y - originPos.y;
        float time = Time.time - dragTime;
        // A slow drag snaps to whichever chapter now lies nearest CheckPoint.
        if (time > 0.5f)
        {
            var checkChapter = chapters[0];
            //获取最近的章节
            foreach (var chapter in chapters)
            {
                if (Vector3.Distance(CheckPoint.position, checkChapter.position) > Vector3.Distance(CheckPoint.position, chapter.position))
                {
                    checkChapter = chapter;
                }
            }

            StartCoroutine(MoveToNextChapter(checkChapter));
        }
        else
        {
            //拖动距离判断


            int nearly = int.Parse(nearlyChapter.transform.name.Replace("Chapter", string.Empty));
            // The chapter numbers at the ends of the list bound a flick, so chapters are expected
            // in numeric order in the hierarchy.
            int first = int.Parse(chapters[0].name.Replace("Chapter",string.Empty));
            int last = int.Parse(chapters[chapters.Count - 1].name.Replace("Chapter", string.Empty));
            //数据整理不严谨而导致的判断结果为反
            if (distance < 0)
            {
                // Example: the nearest chapter was Chapter3 and a quick flick moved the map down
                // (distance < 0), so the target is Chapter4, clamped to last.
                nearly++;
                if (nearly > last)
                {
                    nearly = last;
                }
            }
            else
            {
                nearly--;
                if (nearly < first)
                {
                    nearly = first;
                }
            }

            foreach (var chapter in chapters)
            {
                // If no chapter has the computed number, the map stays where the drag left it.
                if (chapter.name == "Chapter" + nearly)
                {
                    StartCoroutine(MoveToNextChapter(chapter));
                    break;
                }
            }
        }
       
    }
    #endregion



    //开启新章节的动画
    void OpenNewChapter(Transform chapter, RectTransform map)
    {
        // Records the chapter as played, so a later Start with the same Chapter opens it directly
        // instead of fading it in again.
        StageDataManager.Instance.PlayChapter = StageDataManager.Instance.Chapter;
        StartCoroutine(FogFade(chapter, map));
       
    }

    IEnumerator FogFade(Transform chapter, RectTransform map)
    {
        if (chapter!=null)
        {
            var fog = chapter.Find("fog");
            if (fog)
            {
                //地图
                var mapColor = map.GetComponent<Image>().color;
                // The fog material is built at run time from the "Shader/Fog" shader and the
                // "Sprite/wu" texture loaded from Resources.
                var txt = Resources.Load<Texture>("Sprite/wu");
                var fogShader = Resources.Load<Shader>("Shader/Fog");

                Material mat = new Material(fogShader);
                fog.GetComponent<Image>().material = mat;
                mat.SetTexture("_MainTex", txt);
                mat.SetColor("_Color", Color.white);
                mat.SetFloat("_Speed", 0.18f);
                mat.SetFloat("_Alpha", 1f);


                //迷雾的速度
                float speed = 0.3f;
                float alpha = 1;
                StageButtonUse[] buttons = chapter.GetComponentsInChildren<StageButtonUse>();
                
                while (alpha>0)
                {
                    // alpha falls by 0.3 per second of fixed time; with a 0.02 s step that is
                    // 0.006 per step, about 167 steps or 3.3 s.
                    alpha -= Time.fixedDeltaTime * speed;
                    mat.SetFloat("_Alpha",alpha);
                    // The map colour moves from its darkened start toward white as the fog clears,
                    // while the buttons and their labels fade in by 1 - alpha.
                    map.GetComponent<Image>().color = Color.Lerp(mapColor, Color.white, (1 - alpha));
                    if (buttons != null)
                    {
                        foreach (var item in buttons)
                        {
                            Color color = item.gameObject.GetComponent<Image>().color;
                            color.a = 1- alpha;
                            item.gameObject.GetComponent<Image>().color = color;

                            Color icolor = item.transform.GetChild(0).GetComponent<Text>().color;
                            icolor.a = 1-alpha;
                            item.transform.GetChild(0).GetComponent<Text>().color = icolor;
                        }
                    }
                    yield return new WaitForFixedUpdate();
                }

                // The fog is hidden only after alpha reaches zero; if OnDisable stops the
                // coroutine first, it stays visible.
                fog.gameObject.SetActive(false);
            }
        }
    }
    //进入界面时自动定位到最新章节
    void MoveToLatestChapter()
    {
        // Skipped when everything is passed, which keeps the restored position.
        if (StageDataManager.Instance.PassAll)
        {
            return;
        }

        foreach (var chapter in chapters)
        {
            int chapterInteger = int.Parse(chapter.name.Replace("Chapter",string.Empty));
            if (chapterInteger == StageDataManager.Instance.Chapter)
            {
                //扣除误差的局部位置
                Vector3 pos = transform.localPosition - transform.parent.worldToLocalMatrix.MultiplyPoint(chapter.position);
                pos.z = 0;
                transform.localPosition = pos;
                break;
            }
        }
    }

    //移动到门前去
    IEnumerator MoveToNextChapter(Transform chapter, UnityEngine.Events.UnityAction call = null)
    {
        // Setting canMove true lets the loop run until done, or until DragStart clears it.
        canMove = true;

        float speed = 1.0f;

        // Uses the same centring offset as MoveToLatestChapter, computed once at the start.
        Vector3 end = transform.localPosition - transform.parent.worldToLocalMatrix.MultiplyPoint(chapter.position);
        end.z = 0;
        Vector3 start = transform.localPosition;
        float t = 0f;
        while (t < 1 && canMove)
        {
            Vector3 pos = Vector3.Lerp(start, end, curve.Evaluate(t));
            transform.localPosition = pos;
            // At speed 1 the move lasts about one second of fixed steps.
            t += Time.fixedDeltaTime * speed;
            yield return new WaitForFixedUpdate();
        }
        canMove = false;
        if (call != null)
        {
            call();
        }
    }

    //开始新章节
    void ToNextStage()
    {
        AudioManager.Instance.Play(DefineModel.AudioType.确定, 0, null);
        int chapter = StageDataManager.Instance.Chapter;
        int stage = StageDataManager.Instance.Stage;
        // The "00" format pads to two digits, so chapter 2, stage 5 yields "stage_02_05"; it is
        // stored in SceneStage before Stage loads.
        StageDataManager.Instance.SceneStage = "stage_" + chapter.ToString("00") + "_" + stage.ToString("00");
        SceneManager.LoadScene("Stage");
    }

    private void OnDisable()
    {
        // Saved so Start restores the scroll position next time; coroutines are stopped here, so
        // an interrupted fog fade or snap does not resume.
        StageDataManager.Instance.MapPostion = transform.localPosition;
        StopAllCoroutines();
    }

    private void CheckPallAll()
    {
        string stageTag = "stage_" + StageDataManager.Instance.Chapter.ToString("00") + "_" + StageDataManager.Instance.Stage.ToString("00");
        string missionsTags = StageDataManager.Instance.GetMission(stageTag);
        // No mission text for the current stage marks everything as passed, which hides NextStage
        // and skips the snap to the latest chapter.
        if (string.IsNullOrEmpty(missionsTags))
        {
            StageDataManager.Instance.PassAll = true;
        }
    }
}
