// The loading scenes "Loading" / "Loading2" and the map "Menu".
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    static class MenuScenes
    {
        /// <summary>Chapter 1 sits where MapUse's first position (0,6482) centres it; each next one is this much higher.</summary>
        public const float Bottom = -6482, Spacing = 1620;
        public const int Chapters = 2, Stages = 15;

        public static void Register()
        {
            // Panels by child index as LoadingUse groups them: name, pivot, size, offset from the pivot's screen point.
            Engine.SceneBuilders["Loading"] = () => Loading(
                ("Left", 0, .5f, .5f, 1, 0, 0), ("Title", .5f, .5f, 800, 300, 115, 316), ("Right", 1, .5f, .5f, 1, 0, 0),
                ("Top", .5f, 1, 1, 200, 0, 0), ("Bottom", .5f, 0, 1, 200, 0, 0), ("Runner", 1, 0, 400, 300, -85, 0));
            Engine.SceneBuilders["Loading2"] = () => Loading(
                ("Left", 0, .5f, .5f, 1, 0, 0), ("Top", .5f, 1, 1, 200, 0, 0), ("Bottom", .5f, 0, 1, 200, 0, 0),
                ("Right", 1, .5f, .5f, 1, 0, 25), ("Runner", 1, 0, 400, 300, -117, 0),
                ("TopLeft", 0, 1, 300, 300, 0, 0), ("TopRight", 1, 1, 300, 300, 0, 0));
            Engine.SceneBuilders["Menu"] = BuildMenu;
        }

        /// <summary>
        /// Each panel rests a screen away beyond the edge its pivot names and slides in to it. Sizes of
        /// 1 or less are fractions of the screen.
        /// </summary>
        static void Loading(params (string name, float px, float py, float w, float h, float ox, float oy)[] panels)
        {
            GameObject root = Build.Canvas("Loading");
            root.Add<LoadingManager>();
            GameObject use = Build.UI("Panels", root.transform, 0, 0, Screen.width, Screen.height);
            use.Add<LoadingUse>();
            foreach (var p in panels)
            {
                float w = p.w <= 1 ? p.w * Screen.width : p.w, h = p.h <= 1 ? p.h * Screen.height : p.h;
                Vector2 away = p.px != .5f ? new Vector2(Math.Sign(p.px - .5f) * Screen.width, 0) : new Vector2(0, p.py < .5f ? -Screen.height : Screen.height);
                GameObject go = Build.UI(p.name, use.transform, p.ox + Screen.width * (p.px - .5f) + away.x, p.oy + Screen.height * (p.py - .5f) + away.y, w, h);
                ((RectTransform)go.transform).pivot = new Vector2(p.px, p.py);
                Build.Image(go);
            }
        }

        static void BuildMenu()
        {
            Camera camera = Build.Camera("Main Camera", "MainCamera");
            Transform canvas = Build.Canvas("Canvas", camera).transform;
            GameObject root = Build.UI("MapRoot", canvas, 0, 0, Screen.width, Screen.height);
            MapUse map = root.Add<MapUse>();
            map.curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            map.Map = Build.UI("map", root.transform, 0, 0, 0, 0);
            Transform line = Build.UI("line", root.transform, 0, 0, 0, 0).transform;
            for (int n = 1; n <= Chapters; n++)
            {
                float y = Bottom + (n - 1) * Spacing;
                MapFadeColor fade = Build.Image(Build.UI("map" + n, map.Map.transform, 0, y, 1920, Spacing)).gameObject.Add<MapFadeColor>();
                Set(fade, "startColr", new Color(0.75f, 0.9f, 1f, 1));
                Image path = Build.Image(Build.UI("line" + n, line, 0, y, 900, 840));
                path.material = new Material(path.material);

                Transform chapter = Build.UI("Chapter" + n, root.transform, 0, y, 1920, Spacing).transform;
                for (int m = 1; m <= Stages; m++)
                {
                    int row = (m - 1) / 3, col = row % 2 == 0 ? (m - 1) % 3 : 2 - (m - 1) % 3;
                    Button b = Build.Button("Stage" + m, chapter, (col - 1) * 400, row * 200 - 400, 120, 120);
                    b.onClick.AddPersistentListener(b.gameObject.Add<StageButtonUse>(), "IntoStage");
                    Build.Text("Text", b.transform, m.ToString());
                }
                Build.Image(Build.UI("fog", chapter, 0, 0, 1920, Spacing), "Sprite/wu");
            }
            Build.Events(root, map, (EventTriggerType.BeginDrag, "DragStart"), (EventTriggerType.Drag, "Drag"), (EventTriggerType.EndDrag, "DragEnd"));
            // The point the chapters snap to: the screen's centre, which stays put while the map moves.
            map.CheckPoint = Build.UI("CheckPoint", canvas, 0, 0, 0, 0).transform;
            map.ReturnButton = Build.Labelled("Return", canvas, "Return", 140 - Screen.width / 2f, 470, 200, 100).gameObject;
            map.NextStage = Build.Labelled("NextStage", canvas, "Next stage", Screen.width / 2f - 200, -440, 300, 100).gameObject;
        }

        /// <summary>Sets a serialized field, as the scene file does.</summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
