/*
 * Builds a geometry stage's UI from a JSON file in streaming assets, chosen by StageDataManager's
 * Age and SceneStage. Start finds the panels under UsualCanvas by name and starts the load.
 * LoadStage then creates points first, because lines, angles, line buttons, circles and graph
 * icons all look their points up by name in pointDic, skipping names with no point. Circles and
 * graph icons come after line buttons and angles because they search for those components. Last,
 * the stage's mission row becomes a list of graph types for MissionManager, and
 * UsualPanelUse.InitGame is called.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class StageManager : MonoBehaviour
{
    private Transform GraphPanel;
    /// <summary>
    /// Start overwrites Line, LineButton and ParallelLines with lookups under the panel, replacing
    /// any inspector values.
    /// </summary>
    public Transform Line;
    public Transform LineButton;
    public Transform Angle;
    private Transform Point;
    private Transform Graph;
    private Transform Circle;
    public Transform ParallelLines;
    /// <summary>
    /// Filled by LoadStage in creation order; the Graph objects made for circles are not added to
    /// Graphs.
    /// </summary>
    [HideInInspector]
    public List<GameObject> Lines = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> LineButtons = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> Angles = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> Circles = new List<GameObject>();    
    [HideInInspector]
    public List<GameObject> Graphs = new List<GameObject>();

    private Dictionary<int, Material> lineMatDic = new Dictionary<int, Material>();
    /// <summary>
    /// Point name to created object; if a name repeats in the JSON, the last point wins.
    /// </summary>
    public Dictionary<string, GameObject> pointDic = new Dictionary<string, GameObject>();
    
    public int StageNum;
    private MissionManager missionManager;
    // Use this for initialization
     
    void Start()
    {
        // The scene must contain UsualCanvas with a Panel child, UICanvas with a Mission child,
        // and BGCanvas; if any is missing, this throws.
        GraphPanel = GameObject.Find("UsualCanvas").transform.Find("Panel");
        Line = GraphPanel.Find("Line");
        LineButton = GraphPanel.Find("LineButton");
        Angle = GraphPanel.Find("Angle");
        Point = GraphPanel.Find("Point");
        Graph = GraphPanel.Find("Graph");
        Circle = GraphPanel.Find("Circle");    
        ParallelLines = GraphPanel.Find("ParallelLines");
        GameObject UiCanvas = GameObject.Find("UICanvas");
        missionManager = UiCanvas.transform.Find("Mission").GetComponent<MissionManager>();
        GameObject bgCanvas = GameObject.Find("BGCanvas");
        bgCanvas.transform.GetComponentInChildren<GameBgUse>().ChangeFrameBG();
        StartCoroutine(LoadStageJson());
    }

    private IEnumerator LoadStageJson()
    {
        // Reads <streaming assets>/<Age>/<SceneStage>.json, so SceneStage must be set before this
        // component starts.
        string path = Path.Combine(Application.streamingAssetsPath, StageDataManager.Instance.Age.ToString());
        path = Path.Combine(path, StageDataManager.Instance.SceneStage + ".json");
        // WWW reads a local file only as a file:// URL; Android's streaming assets path is one already.
        if (!path.Contains("://")) path = "file://" + path;
        WWW www = new WWW(path);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        { 
            LoadStage(www.text);
        }
        else
        {
            Debug.LogError(www.error);
        }
    }

    public void LoadStage(string json)
    {
        JsonModel.StageJsonData sjd;
        // A JSON text that fails to parse is logged, and nothing is built.
        try
        {
            sjd = JsonUtility.FromJson<JsonModel.StageJsonData>(json);
        }
        catch (Exception ep)
        {
            Debug.LogException(ep);
            return;
        }
        // One uniform scale from the file applies to the whole panel; z stays 1.
        GraphPanel.transform.localScale = new Vector3(sjd.scale, sjd.scale, 1);
        GameObject go;
        foreach (JsonModel.PointJsonData pjd in sjd.point)
        {
            // Hidden points are still created and registered, so other shapes can refer to them.
            go = Instantiate(Resources.Load<GameObject>("Point"), Point);
            go.transform.localPosition = pjd.position;
            go.name = pjd.name;
            go.SetActive(!pjd.hide);
            pointDic[pjd.name] = go;
        }
        // n numbers each kind of object for its name and is reset before the next kind.
        int n = 0;
        Texture tex = Resources.Load<Texture>("Sprite/drag3");
        Shader waveShader = Resources.Load<Shader>("Shader/Wave");
        Shader boundShader = Resources.Load<Shader>("Shader/Circle");
        foreach (JsonModel.LineJsonData ljd in sjd.line)
        {
            go = Instantiate(Resources.Load<GameObject>("Line2"), Line);
            go.transform.localPosition = ljd.position;
            go.name = "line" + n;
            Image line = go.GetComponent<Image>();
            RectTransform rt = go.transform as RectTransform;
            float angle = ljd.angle;
            // Brings the angle into about -1 to 179 degrees: -90 becomes 270 and then 90, 200
            // becomes 20, and 100 stays as is.
            if (angle < -1)
            {
                angle += 360;
            }
            if (angle > 179)
            {
                angle -= 180;
            }
            rt.localEulerAngles = new Vector3(0, 0, angle);
            Vector2 size = rt.sizeDelta;
            // The length sets the line's height; its width comes from the prefab.
            size.y = ljd.length;
            rt.sizeDelta = size;
            LineUse lineUse = go.GetComponent<LineUse>();
            for (int i = 0; i < ljd.point.Length; i++)
            {
                string pointName = ljd.point[i];
                GameObject point;
                if (pointDic.TryGetValue(pointName, out point))
                {
                    lineUse.Points.Add(point.transform);
                }
            }

            // Each line gets its own material, so _ComponentWidth can match that line's length.
            Material mat = new Material(waveShader);
            mat.SetTexture("_MainTex", tex);
            mat.SetColor("_BgColor", new Color(1, 1, 1, 1));
            mat.SetFloat("_ComponentWidth", ljd.length);
            mat.SetFloat("_Amplitude", 0.025f);
            mat.SetFloat("_AngularVelocity", 22);
            mat.SetFloat("_Speed", 11);
            line.material = mat;
            // Each flag is created as a child of the line at its origin, then moved under
            // ParallelLines. Setting parent this way keeps its world position and rotation, so it
            // still sits on the line, and pfs.Line links it back.
            if (ljd.parallelLines != null)
            {
                int j = 0;
                foreach (JsonModel.ParallelLinesJsonData pljd in ljd.parallelLines)
                {
                    GameObject flag = Instantiate(Resources.Load("pxxflag"), go.transform) as GameObject;
                    RectTransform flagRT = flag.transform as RectTransform;
                    flagRT.localPosition = Vector3.zero;
                    flagRT.sizeDelta = new Vector2(pljd.sliderWidth, flagRT.sizeDelta.y);
                    flagRT.GetComponentInChildren<Image>().color = pljd.color;
                    ParallelFlagSlider pfs = flagRT.GetComponent<ParallelFlagSlider>();
                    pfs.value = pljd.sliderValue;
                    pfs.ParallelGroup = pljd.group;
                    flag.name = "line" + n + "_" + j;
                    j++;
                    pfs.Line = go;
                    flagRT.parent = ParallelLines;
                }
            }
            n++;
            Lines.Add(go);
        }
        n = 0;
        foreach (JsonModel.AngleJsonData ajd in sjd.angle)
        {
            // A rightAngle of 0 uses the Angle prefab with a colored arc; any other value uses
            // RightAngle and skips the color, fill and offset below.
            string path = ajd.rightAngle == 0 ? "Angle" : "RightAngle";
            go = Instantiate(Resources.Load<GameObject>(path), Angle);
            RectTransform rt = go.transform as RectTransform;
            rt.anchoredPosition = ajd.position;
            rt.localEulerAngles = new Vector3(0, 0, ajd.angle);
            Image angleImg = rt.GetComponent<Image>();
            if (ajd.rightAngle == 0)
            {
                angleImg.color = ajd.color;
                angleImg.fillAmount = ajd.fillAmount;
                // Moves the arc 12 units opposite the computed direction. For a z angle of 0 and
                // fillAmount 0.25: allAngle is 90, angle is 0+180-90-45 = 45, x and y are each
                // about 8.49, so the position shifts by about (-8.49, -8.49).
                float allAngle = ajd.fillAmount * 360;
                float angle = rt.localEulerAngles.z + 180 - 90 - allAngle * 0.5f;
                if (angle > 360)
                {
                    angle -= 360;
                }
                float x = 12 * Mathf.Cos(angle * Mathf.Deg2Rad);
                float y = 12 * Mathf.Sin(angle * Mathf.Deg2Rad);
                Vector2 pos = rt.anchoredPosition;
                pos.x -= x;
                pos.y -= y;
                rt.anchoredPosition = pos;
            }
            AngleUse angleUse = rt.GetComponent<AngleUse>();
            // Angles add only a non-empty GroupKey; line buttons below add theirs whatever it
            // holds.
            if (!string.IsNullOrEmpty(ajd.GroupKey))
            {
                angleUse.AngleGroup.Add(ajd.GroupKey);
            }
            for (int i = 0; i < ajd.point.Length; i++)
            {
                string pointName = ajd.point[i];
                GameObject point;
                if (pointDic.TryGetValue(pointName, out point))
                {
                    angleUse.Points.Add(point.transform);
                }
            }
            go.name = "angle" + n;
            n++;
            Angles.Add(go);
        }
        n = 0;
        foreach (JsonModel.LineButtonJsonData ljd in sjd.lineButton)
        {
            go = Instantiate(Resources.Load<GameObject>("LineButton"), LineButton);
            go.name = "lineButton" + n;
            go.transform.localPosition = ljd.position;
            RectTransform rt = go.transform as RectTransform;
            rt.localEulerAngles = new Vector3(0, 0, ljd.angle);
            Vector2 size = rt.sizeDelta;
            // Width is fixed at 60 and height is 40 less than the length, so a length of 300 gives
            // 260.
            size.x = 60;
            size.y = ljd.length - 40;
            rt.sizeDelta = size;
            LineButtonUse lineButtonUse = go.GetComponent<LineButtonUse>();
            for (int i = 0; i < ljd.point.Length; i++)
            {
                string pointName = ljd.point[i];
                GameObject point;
                if (pointDic.TryGetValue(pointName, out point))
                {
                    lineButtonUse.Points.Add(point.transform);
                }
            }
            lineButtonUse.EdgeGroup.Add(ljd.GroupKey);
            go.GetComponent<Image>().color = ljd.color;

            n++;
            LineButtons.Add(go);
        }
        n = 0;
        foreach (JsonModel.CircleJsonData cjd in sjd.circle)
        {
            go = Instantiate(Resources.Load<GameObject>("Circle"), Circle);
            RectTransform rt = go.transform as RectTransform;
            rt.anchoredPosition = cjd.position;
            // The rect spans the diameter both ways; raycastTarget is off, so the ring does not
            // take clicks.
            rt.sizeDelta = Vector2.one * cjd.radius * 2;
            Material mat = new Material(boundShader);
            mat.SetColor("_BgColor", new Color(1, 1, 1, 0));
            mat.SetFloat("_BoundWidth", 20);
            mat.SetFloat("_ComponentWidth", cjd.radius * 2);
            mat.SetTexture("_MainTex", tex);
            mat.SetFloat("_ClickColor", -0.2f);
            Image cycle = rt.GetComponent<Image>();
            cycle.material = mat;
            cycle.raycastTarget = false;
            GameObject point;
            // A center name with no matching point leaves CenterPoint null.
            pointDic.TryGetValue(cjd.centerPoint, out point);            
            go.GetComponent<CircleUse>().CenterPoint = point;

            // Each circle also gets a Graph object of type 圆 at the same position, with the circle
            // as its only line.
            GameObject graph = Instantiate(Resources.Load<GameObject>("Graph"), Graph);
            graph.name = "graphcircle" + n;
            graph.transform.localPosition = cjd.position;
            GraphUse graphUse = graph.GetComponent<GraphUse>();
            graphUse.MyType = GraphUse.GraphType.圆;
            graphUse.FinishType = GraphUse.GraphType.圆;
            graphUse.Lines.Add(go);
            for (int i = 0; i < cjd.point.Length; i++)
            {
                string pointName = cjd.point[i];
                GameObject p;
                if (pointDic.TryGetValue(pointName, out p))
                {
                    graphUse.Points.Add(p);
                }
            }
            // Searches for LineButtonUse under this component's own GameObject, reading Points[0]
            // and Points[1], so each button needs two points. A button joining the center to a
            // point listed for this circle becomes one of its graph's event lines.
            LineButtonUse[] lbus = GetComponentsInChildren<LineButtonUse>();
            foreach (LineButtonUse lbu in lbus)
            {
                GameObject otherPoint = null;
                if (lbu.Points[0].gameObject == point)
                {
                    otherPoint = lbu.Points[1].gameObject;
                } else if (lbu.Points[1].gameObject == point)
                {
                    otherPoint = lbu.Points[0].gameObject;
                }
                if (otherPoint && graphUse.Points.Contains(otherPoint))
                {
                    graphUse.EventLines.Add(lbu.gameObject);
                }
            }

            graphUse.Clear();
            go.name = "circle" + n;
            n++;
            Circles.Add(go);
        }
        n = 0;
        foreach (JsonModel.GraphIconJsonData gjd in sjd.graphIcon)
        {
            go = Instantiate(Resources.Load<GameObject>("Graph"), Graph);
            go.name = "graph" + n;
            RectTransform rt = go.transform as RectTransform;
            rt.anchoredPosition = gjd.position;
            rt.localEulerAngles = new Vector3(0, 0, gjd.angle);
            GraphUse graphUse = go.GetComponent<GraphUse>();
            graphUse.AddGrapSkill();
            // Points keep file order; names with no point are simply left out of the list.
            List<GameObject> points = new List<GameObject>();
            for (int i = 0; i < gjd.point.Length; i++)
            {
                string pointName = gjd.point[i];
                GameObject point;
                if (pointDic.TryGetValue(pointName, out point))
                {
                    points.Add(point);
                }
            }
            graphUse.AddPoint(points);
            LineButtonUse[] lbus = GetComponentsInChildren<LineButtonUse>();
            graphUse.CheckGraphLineButton(lbus);
            AngleUse[] ans = GetComponentsInChildren<AngleUse>();
            graphUse.CheckGraphAngle(ans);
            // iconType must name a GraphType, matched ignoring case; an unknown name makes
            // Enum.Parse throw, which stops the rest of the load.
            graphUse.MyType = (GraphUse.GraphType)Enum.Parse(typeof(GraphUse.GraphType), gjd.iconType, true);
            graphUse.Clear();
            graphUse.GraphLevel = -1;
            n++;
            Graphs.Add(go);
        }

        // Columns 1 to one before the last are read as counts: column i adds that many entries of
        // GraphType value i, and text that does not parse adds none. For the row key,0,2,end, i=1
        // adds nothing and i=2 adds two of GraphType 2.
        string mission = StageDataManager.Instance.GetMission(StageDataManager.Instance.SceneStage);
        if (!string.IsNullOrEmpty(mission))
        {
            string[] columns = mission.Split(new char[] { ',' });
            for (int i = 1; i < columns.Length - 1; i++)
            {
                int graphNum = 0;
                if (int.TryParse(columns[i], out graphNum))
                {
                    GraphUse.GraphType gt = (GraphUse.GraphType)i;
                    for (int j = 0; j < graphNum; j++)
                    {
                        missionManager.MissonList.Add(gt);
                    }
                }
            }
            missionManager.CreateMissionGraph();
        }

        // Runs once everything is built, whether or not a mission row was found.
        UsualPanelUse.Instance.InitGame();
    }

    /// <summary>
    /// Returns null for a name with no point.
    /// </summary>
    public GameObject GetPoint(string name)
    {
        GameObject point = null;
        pointDic.TryGetValue(name, out point);
        return point;
    }
}
