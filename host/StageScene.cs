// The "Stage" scene and the prefabs that the stage code loads by name. The panel's folders sit at
// its centre (position 0, scale 1) so that their local positions share the panel's space; the
// panel's local (0,0) is the screen's centre at scale 1.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Scene and prefab builders for play. Register fills the tables, BuildStage runs when "Stage"
    /// loads, and each prefab builder returns a new parentless object whose script fields are
    /// already set.
    /// </summary>
    static class StageScene
    {
        /// <summary>Chapters whose background art the scene holds (GameBgUse is indexed by chapter).</summary>
        public const int Chapters = 2;

        public static void Register()
        {
            // Prefab keys are the exact names that stage code loads, folder included for
            // "Effect/edgeGroupEffect".
            Engine.SceneBuilders["Stage"] = BuildStage;
            var p = Engine.PrefabBuilders;
            // Point and the right angle are the only prefabs given a named sprite; the other
            // images have none.
            p["Point"] = () => Image("Point", 0, 0, Art("point", 60, 60)).gameObject.Add<PointUse>().gameObject;
            p["Line"] = () => Line("Line");
            p["Line2"] = () => Line("Line2");
            p["Angle"] = () => Angle("Angle", AngleUse.AngleType.Other);
            // Angle and RightAngle differ only in AngleType and in the sprites that Angle gives
            // right angles.
            p["RightAngle"] = () => Angle("RightAngle", AngleUse.AngleType.Right);
            p["LineButton"] = LineButton;
            p["ClickLineButton"] = () => Image("ClickLineButton", 40, 100).gameObject;
            p["handle"] = () => Image("handle", 60, 60).gameObject;
            p["Circle"] = () => Image("Circle", 200, 200).gameObject.Add<CircleUse>().gameObject;
            p["Graph"] = Graph;
            p["Icon"] = Icon;
            p["graphSkill"] = () => Image("graphSkill", 200, 200).gameObject;
            p["Effect/edgeGroupEffect"] = () => Image("edgeGroupEffect", 40, 40).gameObject.Add<EdgeGroupEffectUse>().gameObject;
            p["pxxflag"] = Flag;
            p["MissionElement"] = () =>
            {
                GameObject m = Image("MissionElement", 150, 150).gameObject;
                MissionElementUse use = m.Add<MissionElementUse>();
                // The materials are named so that show prints "material ElementBling" or "material
                // Gray" when either is on the image.
                use.ElementBling = new Material(new Shader { name = "UI/Bling" }) { name = "ElementBling" };
                use.Gray = new Material(new Shader { name = "UI/Gray" }) { name = "Gray" };
                m.Add<Animator>();
                return m;
            };
            // A bare empty Text that carries its GraphTextTip script.
            p["GraphTextTip"] = () => Build.Text("GraphTextTip", null, "").gameObject.Add<GraphTextTip>().gameObject;
            p["missionTrailParticle"] = () => Particles("missionTrailParticle");
            p["pointLianyi"] = () => Build.UI("pointLianyi", null, 0, 0, 200, 200).Add<Spine.Unity.SkeletonGraphic>().gameObject;
            p["yuan"] = () => Particles("yuan");
            p["huanxinglizi"] = () => Particles("huanxinglizi");
            p["CrossLineAngleTip"] = () => Build.UI("CrossLineAngleTip", null);
        }

        static void BuildStage()
        {
            // Three canvases are built in order: the background, then the play canvas on this
            // camera, then the UI canvas last.
            Camera camera = Build.Camera("Usual Camera");

            GameObject bg = Build.Canvas("BGCanvas");
            GameObject back = Build.UI("Background", bg.transform, 0, 0, Screen.width, Screen.height);
            Build.Image(back);
            GameBgUse frame = back.Add<GameBgUse>();
            frame.TopFrame = Build.UI("TopFrame", back.transform, 0, 490, Screen.width, 100);
            Build.Image(frame.TopFrame);
            frame.Table = Build.UI("Table", back.transform, 0, -400, 1600, 300);
            Build.Image(frame.Table);
            // Arrays are indexed by chapter, and entry i holds the art named with i + 1, so
            // chapter 0 uses bg_1, top_1 and table_1.
            frame.BG = new Sprite[Chapters];
            frame.Top = new Sprite[Chapters];
            frame.TableItem = new Sprite[Chapters];
            for (int i = 0; i < Chapters; i++)
            {
                frame.BG[i] = Art("bg_" + (i + 1), Screen.width, Screen.height);
                frame.Top[i] = Art("top_" + (i + 1), Screen.width, 100);
                frame.TableItem[i] = Art("table_" + (i + 1), 1600, 300);
            }

            GameObject usual = Build.Canvas("UsualCanvas", camera);
            usual.Add<StageManager>();
            GameObject panel = Build.UI("Panel", usual.transform, 0, 0, 4000, 3000);
            // The clear colour hides the 4000 by 3000 panel, while its Image still gives pointer
            // events a target across the play area.
            Build.Image(panel).color = Color.clear;
            UsualPanelUse use = panel.Add<UsualPanelUse>();
            // Each trigger calls the named UsualPanelUse method, so Session's tap and drag
            // commands on Panel reach PointerDown, OnClick and the three drag methods.
            Build.Events(panel, use, (EventTriggerType.PointerDown, "PointerDown"), (EventTriggerType.PointerClick, "OnClick"),
                (EventTriggerType.BeginDrag, "OnDragStart"), (EventTriggerType.Drag, "OnDrag"), (EventTriggerType.EndDrag, "OnDragEnd"));
            foreach (string folder in new[] { "Line", "LineButton", "Angle", "Point", "Graph", "Circle", "ParallelLines" })
                Build.UI(folder, panel.transform, 0, 0, 0, 0);
            // Trail and ChainLightning hang off the canvas, not the panel, so they stay outside
            // the panel's folders.
            use.TrailLine = Build.UI("Trail", usual.transform, 0, 0, 0, 0);
            use.TrailLine.Add<TrailRenderer>();
            Build.UI("ChainLightning", usual.transform, 0, 0, 0, 0).Add<ChainLightning>();

            Transform ui = Build.Canvas("UICanvas").transform;
            use.LevelTip = Build.Text("LevelTip", ui, "", 0, 300);
            GameObject mission = Build.UI("Mission", ui, 0, 440, 1000, 200);
            MissionManager missions = mission.Add<MissionManager>();
            // MissonList starts as an empty list rather than null.
            missions.MissonList = new List<GraphUse.GraphType>();
            missions.Content = Build.UI("Content", mission.transform, 0, 0, 1000, 200).transform;
            // Finish is a full-screen cover placed at -440 inside Mission at 440, so 440 - 440
            // puts it at the screen's centre. Its black fill at 0.55 alpha dims the stage behind
            // it.
            missions.Finish = Build.UI("Finish", mission.transform, 0, -440, Screen.width, Screen.height);
            Build.Image(missions.Finish).color = new Color(0, 0, 0, 0.55f);
            FinishWindowUse finish = missions.Finish.Add<FinishWindowUse>();
            // The Light, the Next button and the whole Finish window all start hidden.
            Build.Image(Build.UI("Light", missions.Finish.transform, 0, 100, 600, 600)).gameObject.SetActive(false);
            Build.Labelled("Next", missions.Finish.transform, "Next", 0, -250, 300, 100).onClick.AddPersistentListener(finish, "NextClick");
            missions.Finish.transform.Find("Next").gameObject.SetActive(false);
            missions.Finish.SetActive(false);
            // Return and Restart each carry their own script, and each button's click calls that
            // script's Click.
            Button ret = Build.Labelled("Return", ui, "Return", -820, 470, 200, 100);
            ret.onClick.AddPersistentListener(ret.gameObject.Add<ReturnBtn>(), "Click");
            Button restart = Build.Labelled("Restart", ui, "Restart", -600, 470, 200, 100);
            restart.onClick.AddPersistentListener(restart.gameObject.Add<RestartBtn>(), "Click");
        }

        /// <summary>A blank picture of a size, as the scene's art would be.</summary>
        static Sprite Art(string name, float w, float h) { return new Sprite(new Rect(0, 0, w, h)) { name = name }; }

        static Image Image(string name, float w, float h, Sprite sprite = null)
        {
            // The image is built with no parent, so callers either return it as a prefab or
            // reparent it.
            Image img = Build.Image(Build.UI(name, null, 0, 0, w, h));
            img.sprite = sprite;
            return img;
        }

        static GameObject Line(string name)
        {
            // A 20 by 100 image with LineUse; Line and Line2 differ only in name.
            GameObject line = Image(name, 20, 100).gameObject;
            line.Add<LineUse>();
            return line;
        }

        static GameObject Angle(string name, AngleUse.AngleType type)
        {
            Image img = Image(name, 200, 200);
            AngleUse angle = img.gameObject.Add<AngleUse>();
            angle.MyType = type;
            // Only right angles get sprites, both 60 by 60, and the default one is shown first.
            if (type == AngleUse.AngleType.Right)
            {
                img.sprite = angle.RightAngleDefault = Art("RightAngleDefault", 60, 60);
                angle.RightAngleChoose = Art("RightAngleChoose", 60, 60);
            }
            return img.gameObject;
        }

        static GameObject LineButton()
        {
            Image img = Image("LineButton", 60, 100);
            // The button's own image takes no raycasts, but its drag triggers still call
            // LineButtonUse's methods for events sent to it.
            img.raycastTarget = false;
            LineButtonUse button = img.gameObject.Add<LineButtonUse>();
            Build.Events(img.gameObject, button, (EventTriggerType.BeginDrag, "OnDragStart"),
                (EventTriggerType.Drag, "OnDrag"), (EventTriggerType.EndDrag, "OnDragEnd"));
            return img.gameObject;
        }

        static GameObject Graph()
        {
            GameObject go = Build.UI("Graph", null);
            GraphUse graph = go.Add<GraphUse>();
            // All five lists start empty rather than null.
            graph.Points = new List<GameObject>();
            graph.Lines = new List<GameObject>();
            graph.EventLines = new List<GameObject>();
            graph.EventAngle = new List<GameObject>();
            graph.EventParallelLines = new List<GameObject>();
            return go;
        }

        static GameObject Icon()
        {
            Image img = Image("Icon", 100, 100);
            GraphIcon icon = img.gameObject.Add<GraphIcon>();
            // The active curve goes from 0.75 up to 1.1 at halfway, then settles at 1; the
            // inactive curve goes from 1 down to 0.75 by halfway.
            icon.activeCurve = new AnimationCurve(new Keyframe(0, 0.75f), new Keyframe(0.5f, 1.1f), new Keyframe(1, 1));
            icon.noActiveCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.75f));
            // Clicking the icon calls GraphIcon's Click.
            img.gameObject.Add<Button>().onClick.AddPersistentListener(icon, "Click");
            return img.gameObject;
        }

        /// <summary>A parallel flag: a slider along the line (turned onto its length) whose child 0 is the coloured handle.</summary>
        static GameObject Flag()
        {
            GameObject flag = Build.UI("pxxflag", null, 0, 0, 400, 40);
            // Turning the object by 90 degrees makes the 400 by 40 slider run vertically.
            flag.transform.localEulerAngles = new Vector3(0, 0, 90);
            ParallelFlagSlider slider = flag.Add<ParallelFlagSlider>();
            Transform handle = Image("Handle", 40, 40).transform;
            // false keeps the handle's local layout as it was built, and as the flag's first child
            // it is child 0.
            handle.SetParent(flag.transform, false);
            slider.handleRect = (RectTransform)handle;
            return flag;
        }

        static GameObject Particles(string name)
        {
            // Unlike the other prefabs, this is a plain GameObject that carries only a
            // ParticleSystem.
            GameObject go = new GameObject(name);
            go.Add<ParticleSystem>();
            return go;
        }
    }
}
