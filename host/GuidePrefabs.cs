// The tutorial guides that GuideManager loads by name: the overlay with its stop button, the tips,
// and one guide per age-5 guide stage, filled from that stage's own data (src/StreamingAssets/5).
// Each guide kind plays on one stage: 01_01 trace, 01_06 tap edges, 01_11 tap angles, 01_12 tap
// edges then angles, 02_01 drag, 02_06 zoom. 01_06 and 01_11 copy 01_02, 01_12 copies 01_01 and 02_06
// copies 02_01: side stages off the 01_01 -> 01_02 -> 02_01 chain, opened from the map in stage-unlock
// mode (01_11 leads on to 01_12, 01_06 and 01_12 to 02_01; 02_06 ends all as 02_01 does). Positions
// are panel-local (the panel sits at the canvas's centre at scale 1).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    static class GuidePrefabs
    {
        public static void Register()
        {
            var p = Engine.PrefabBuilders;
            p["Guide/guideui"] = () =>
            {
                GameObject ui = Build.UI("guideui", null, 0, 0, Screen.width, Screen.height);
                Build.Labelled("stop", ui.transform, "Stop", Screen.width / 2f - 140, 470, 200, 100);
                return ui;
            };
            p["Guide/guideEndTip"] = () => Build.Text("guideEndTip", null, "").gameObject;
            p["Guide/guideClickTip"] = () => Build.Text("guideClickTip", null, "").gameObject;
            p["Guide/GuideMoveNumTip"] = () => Build.Image(Build.UI("GuideMoveNumTip", null, 0, 0, 80, 80)).gameObject.Add<GuideMoveNumTip>().gameObject;

            // stage_01_01: trace the triangle ABC; it is taken away again.
            p["Guide/guide0101"] = () =>
            {
                GameObject go = Build.UI("guide0101", null, 0, 0, 120, 120);
                Build.Image(go).sprite = Finger("finger_01");
                go.Add<MoveGuideUse>().Point = new[] { "A", "B", "C" };
                return go;
            };
            // stage_01_06 (the square of 01_02): the square ABCD, its four equal edges make a rhombus.
            p["Guide/guide0106"] = () =>
            {
                var g = Guide<ClickEdgeGuideUse>("guide0106");
                (g.lines, g.graphName, g.graphPoints, g.showClickTip) = (new[] { "lineButton0", "lineButton1", "lineButton2", "lineButton3" }, "", new[] { "A", "B", "C", "D" }, true);
                return g.gameObject;
            };
            // stage_01_11 (the square of 01_02): its four right angles make a rectangle.
            p["Guide/guide0111"] = () =>
            {
                var g = Guide<ClickAngleGuideUse>("guide0111");
                (g.angles, g.graphName, g.graphPoints, g.showClickTip) = (new[] { "angle0", "angle1", "angle2", "angle3" }, "", new[] { "A", "B", "C", "D" }, true);
                g.anglePos = Marks(g, (-457.6f, -107.6f), (-242.4f, -107.6f), (-242.4f, 107.6f), (-457.6f, 107.6f));
                return g.gameObject;
            };
            // stage_01_12 (the triangles of 01_01): DEF's edges DE and DF make it isosceles, its right angle at D
            // an isosceles right triangle.
            p["Guide/guide0112"] = () =>
            {
                var g = Guide<ClickAngleEdgeGuideUse>("guide0112");
                (g.lines, g.angles, g.graphName, g.graphPoints, g.showClickTip) = (new[] { "lineButton3", "lineButton4" }, new[] { "angle3" }, "", new[] { "D", "E", "F" }, true);
                g.anglePos = Marks(g, (42.4f, -177.6f));
                return g.gameObject;
            };
            // stage_02_01: the panel can be moved; stage_02_06 (a copy of 02_01): and zoomed.
            p["Guide/guide0201"] = () => { var g = Guide<DragGuideUse>("guide0201"); g.MoveDistance = 300; return g.gameObject; };
            p["Guide/guide0206"] = () => { var g = Guide<ScaleGuideUse>("guide0206"); g.scale = 0.5f; return g.gameObject; };
        }

        /// <summary>A guide whose child 0 is the hand at rest and child 1 the hand pressing.</summary>
        static T Guide<T>(string name) where T : GuideUse
        {
            GameObject go = Build.UI(name, null, 0, 0, 120, 120);
            Build.Image(Build.UI("Hand", go.transform, 0, 0, 120, 120)).sprite = Finger("finger_01");
            Build.Image(Build.UI("HandDown", go.transform, 0, 0, 120, 120), "guideSprite/finger_02").transform.localScale = Vector3.zero;
            return go.Add<T>();
        }

        /// <summary>Where the hand goes for each angle: the angle's tap point, as empty children of the guide.</summary>
        static GameObject[] Marks(Component guide, params (float x, float y)[] at)
        {
            GameObject[] marks = new GameObject[at.Length];
            for (int i = 0; i < at.Length; i++) marks[i] = Build.UI("angleMark" + i, guide.transform, at[i].x, at[i].y, 0, 0);
            return marks;
        }

        static Sprite Finger(string name) { return new Sprite(new Rect(0, 0, 120, 120)) { name = name }; }
    }
}
