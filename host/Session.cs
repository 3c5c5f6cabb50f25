// The host's part of the engine: it registers the scenes and prefabs, opens "Start", runs frames
// on game time and turns typed commands into the player's taps, drags and typing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// One Session wraps the whole engine. The constructor rebuilds the builder tables, Start loads
    /// the first scene, and each Execute call turns one command line into input events followed by
    /// engine frames.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// This writer receives command replies and every engine log line.
        /// </summary>
        readonly TextWriter output;
        /// <summary>
        /// It is set by the Application.OnQuit hook or by Close; callers read it to know when to
        /// stop sending commands.
        /// </summary>
        public bool Quit { get; private set; }

        public Session(TextWriter output)
        {
            this.output = output;
            // The hooks are set first, so output from the reset and the registrations below
            // already goes to this writer.
            Engine.Log = line => output.WriteLine(line);
            Application.OnQuit = () => Quit = true;
            Engine.Reset();
            // Both tables are emptied and refilled, so a new Session starts from the same builders
            // whatever an earlier one left behind.
            Engine.SceneBuilders.Clear();
            Engine.PrefabBuilders.Clear();
            StartScene.Register();
            AccountPrefabs.Register();
            MenuScenes.Register();
            StageScene.Register();
            GuidePrefabs.Register();
            // Requests left in the list by an earlier session are dropped.
            NetWorkControl.HttpRequestList.Clear();
        }

        /// <summary>Opens the boot scene and lets its first second play.</summary>
        public void Start()
        {
            // "Start" exists only because StartScene.Register ran in the constructor.
            SceneManager.LoadScene("Start");
            Engine.Run(1f);
        }

        /// <summary>
        /// This text is also printed in full whenever a command has too few words.
        /// </summary>
        public const string Help =
            "click NAME                 tap a named control at its centre\n" +
            "tap NAME X,Y [X,Y]         tap a named surface at screen points (two points: two fingers)\n" +
            "drag NAME X,Y X,Y ...      drag on a named surface through screen points\n" +
            "drag2 NAME X,Y X,Y X,Y X,Y two fingers: the first from A1 to A2, the second from B1 to B2\n" +
            "type NAME TEXT             type text into a named input field\n" +
            "wait SECONDS               let game time pass\n" +
            "show [NAME]                print the scene, or one object and its children\n" +
            "quit                       quit the game";

        /// <summary>Carries out one typed command; false when it could not.</summary>
        public bool Execute(string line)
        {
            // Words are split on single spaces and empty entries are dropped, so extra spaces are
            // ignored, but an object whose name contains a space cannot be named.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing and count as success, so a script
            // can hold comments.
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            try
            {
                switch (w[0])
                {
                    case "click": return Tap(w, true);
                    case "tap": return Tap(w, false);
                    case "drag": return Drag(w);
                    case "drag2": return Drag2(w);
                    case "type":
                        {
                            // Need requires the command, the name and at least one word of text.
                            GameObject go = Need(w, 3);
                            InputField f = go?.GetComponent<InputField>();
                            // When Need has already reported the problem, Say(null) prints nothing
                            // and only returns false.
                            if (f == null) return Say(go == null ? null : "'" + w[1] + "' is not an input field");
                            // The text is rebuilt from the split words, so a run of spaces in it
                            // becomes a single space. One frame follows so that the game reacts to
                            // the typing.
                            f.Type(string.Join(" ", w.Skip(2)));
                            Engine.Frame();
                            return true;
                        }
                    case "wait":
                        // With no number, one second passes. Parsing with the invariant culture
                        // means "0.5" reads the same on every machine.
                        Engine.Run(w.Length > 1 ? float.Parse(w[1], CultureInfo.InvariantCulture) : 1f);
                        return true;
                    case "show":
                        if (w.Length > 1)
                        {
                            GameObject go = Find(w[1]);
                            if (go == null) return Say("no object named '" + w[1] + "'");
                            Show(go.transform, 0);
                        }
                        else foreach (GameObject root in Engine.Roots()) Show(root.transform, 0);
                        return true;
                    case "quit":
                        Close();
                        return true;
                    case "help":
                        output.WriteLine(Help);
                        return true;
                }
                return Say("unknown command '" + w[0] + "' (try help)");
            }
            catch (FormatException) { return Say("bad numbers in '" + line.Trim() + "'"); }
            catch (Exception e) { Debug.LogException(e); return true; }
        }

        /// <summary>Quits as the engine does: every object is destroyed and its OnDestroy runs.</summary>
        public void Close()
        {
            // Engine.Reset destroys every object, so OnDestroy handlers have run before Quit is
            // set.
            Engine.Reset();
            Quit = true;
        }

        bool Say(string message)
        {
            // Say always returns false, so callers can write return Say(...); a null message
            // prints nothing.
            if (message != null) output.WriteLine(message);
            return false;
        }


        /// <summary>The active object with that name, or that ends with that path; the last drawn wins.</summary>
        public static GameObject Find(string name)
        {
            // A path such as "Finish/Next" is matched from its last part upward: the object must
            // be named Next and its parent Finish, whatever lies above them.
            string[] parts = name.Split('/');
            GameObject found = null;
            foreach (GameObject root in Engine.Roots()) Walk(root.transform, t =>
            {
                Transform x = t;
                // x climbs one parent per part, and running out of parents before the parts run
                // out means no match.
                for (int i = parts.Length - 1; i >= 0; i--, x = x.parent)
                    if (x == null || x.name != parts[i]) return;
                // Later matches overwrite earlier ones, so the result is the last match in
                // depth-first order over the roots.
                found = t.gameObject;
            });
            return found;
        }

        static void Walk(Transform t, Action<Transform> visit)
        {
            // An inactive object hides its whole subtree, so Find never returns anything inside a
            // hidden window.
            if (!t.gameObject.activeInHierarchy) return;
            visit(t);
            foreach (Transform c in t) Walk(c, visit);
        }

        GameObject Need(string[] w, int count)
        {
            // count includes the command word: click needs 2, tap and type need 3, drag needs 4
            // and drag2 needs 6.
            if (w.Length < count) { Say("usage:\n" + Help); return null; }
            GameObject go = Find(w[1]);
            if (go == null) Say("no object named '" + w[1] + "'");
            return go;
        }

        static Vector2 Point(string s)
        {
            // Expects "X,Y" with invariant-culture numbers, as in "960,540"; a bad number raises a
            // FormatException, which Execute reports.
            string[] p = s.Split(',');
            return new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
        }

        static PointerEventData Data(Vector2 pos, Vector2 press, Vector2 delta)
        {
            // clickCount is 1, so every tap reads as a single click.
            return new PointerEventData { position = pos, pressPosition = press, delta = delta, clickCount = 1 };
        }

        GameObject Pointer(GameObject target, EventTriggerType type, PointerEventData data, bool bubble = true)
        {
            // As in Unity, an exception in a handler is logged and the game goes on.
            try { return ExecuteEvents.Send(target, type, data, bubble); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        bool Tap(string[] w, bool atCentre)
        {
            GameObject go = Need(w, atCentre ? 2 : 3);
            if (go == null) return false;
            // click uses the object's own transform position as its single screen point, while tap
            // uses the points given on the command line.
            List<Vector2> points = atCentre ? new List<Vector2> { (Vector2)go.transform.position } : w.Skip(2).Select(Point).ToList();
            // The first point also drives the mouse position, so code that reads the mouse sees
            // the tap.
            Input.mousePosition = points[0];
            Input.Touches.Clear();
            // A single point sets no touches, so a one-finger tap is seen only through the mouse.
            // Two or more points become fingers 0, 1 and so on, all in the Began phase.
            if (points.Count > 1)
                for (int i = 0; i < points.Count; i++) Input.Touches.Add(new Touch { fingerId = i, position = points[i], phase = TouchPhase.Began });
            // As in Unity, the click goes only to the object that took the press (or, if none did, the click handler).
            GameObject pressed = Pointer(go, EventTriggerType.PointerDown, Data(points[0], points[0], Vector2.zero)) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            // One frame passes between press and release, so Update code sees the press held.
            Engine.Frame();
            Pointer(go, EventTriggerType.PointerUp, Data(points[0], points[0], Vector2.zero));
            // If the press went to one object and the click handler is a different one, no click
            // is sent.
            if (pressed != null && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go)) Pointer(go, EventTriggerType.PointerClick, Data(points[0], points[0], Vector2.zero));
            Input.Touches.Clear();
            // The frame after the touches are cleared lets the game see the fingers lifted.
            Engine.Frame();
            return true;
        }

        /// <summary>A drag moves about 20 pixels a frame through the given points.</summary>
        bool Drag(string[] w)
        {
            // This requires at least two points after the name.
            GameObject go = Need(w, 4);
            if (go == null) return false;
            List<Vector2> points = w.Skip(2).Select(Point).ToList();
            // The path starts with the first point alone so that RunDrag presses there; each entry
            // is a one-finger array.
            List<Vector2[]> path = new List<Vector2[]> { new[] { points[0] } };
            for (int i = 1; i < points.Count; i++)
            {
                // Each segment is cut into ceil(length / 20) steps, with at least one. From 0,0 to
                // 0,50 that gives 3 steps, landing at y 16.7, 33.3 and 50, one frame each. A
                // zero-length segment still takes one frame.
                int steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(points[i - 1], points[i]) / 20f));
                for (int s = 1; s <= steps; s++) path.Add(new[] { Vector2.Lerp(points[i - 1], points[i], s / (float)steps) });
            }
            RunDrag(go, path);
            return true;
        }

        bool Drag2(string[] w)
        {
            GameObject go = Need(w, 6);
            if (go == null) return false;
            Vector2 a1 = Point(w[2]), a2 = Point(w[3]), b1 = Point(w[4]), b2 = Point(w[5]);
            // Both fingers share one step count set by the longer move, so they arrive together.
            // Moves of 100 and 30 pixels give 5 steps, with the second finger moving 6 pixels a
            // step.
            int steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Vector2.Distance(a1, a2), Vector2.Distance(b1, b2)) / 20f));
            List<Vector2[]> path = new List<Vector2[]>();
            // s starts at 0 here, so path[0] holds both start points and serves as the press.
            for (int s = 0; s <= steps; s++)
                path.Add(new[] { Vector2.Lerp(a1, a2, s / (float)steps), Vector2.Lerp(b1, b2, s / (float)steps) });
            RunDrag(go, path);
            return true;
        }

        void RunDrag(GameObject go, List<Vector2[]> path)
        {
            // The press and every drag delta use finger 0 only; the second finger is seen only
            // through Input.Touches.
            Vector2 press = path[0][0];
            // As in Unity, the drag events go to the first object that takes Drag, and no further: a slider
            // takes Drag but not BeginDrag/EndDrag, so those reach no one.
            GameObject drag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            SetFingers(path[0], null, TouchPhase.Began);
            Pointer(go, EventTriggerType.PointerDown, Data(press, press, Vector2.zero));
            Pointer(drag, EventTriggerType.InitializePotentialDrag, Data(press, press, Vector2.zero), false);
            // A frame passes after the press and before BeginDrag, so the press is seen on its
            // own.
            Engine.Frame();
            Pointer(drag, EventTriggerType.BeginDrag, Data(press, press, Vector2.zero), false);
            for (int i = 1; i < path.Count; i++)
            {
                SetFingers(path[i], path[i - 1], TouchPhase.Moved);
                // delta is the move since the previous path entry, position is the current point,
                // and pressPosition stays at the start.
                Pointer(drag, EventTriggerType.Drag, Data(path[i][0], press, path[i][0] - path[i - 1][0]), false);
                Engine.Frame();
            }
            Vector2 end = path[path.Count - 1][0];
            SetFingers(path[path.Count - 1], null, TouchPhase.Ended);
            // PointerUp goes to the named object, as the press did, while EndDrag goes only to the
            // drag handler.
            Pointer(go, EventTriggerType.PointerUp, Data(end, press, Vector2.zero));
            Pointer(drag, EventTriggerType.EndDrag, Data(end, press, Vector2.zero), false);
            // Touches are cleared and a last frame runs, so no finger stays down after the
            // command.
            Input.Touches.Clear();
            Engine.Frame();
        }

        static void SetFingers(Vector2[] now, Vector2[] before, TouchPhase phase)
        {
            // The mouse always follows finger 0.
            Input.mousePosition = now[0];
            Input.Touches.Clear();
            // As in Tap, one-finger paths set no touches.
            if (now.Length < 2) return;
            for (int i = 0; i < now.Length; i++)
                Input.Touches.Add(new Touch { fingerId = i, position = now[i], deltaPosition = before == null ? Vector2.zero : now[i] - before[i], phase = phase });
        }

        void Show(Transform t, int depth)
        {
            // Prints one line per object, then every child whether active or not, two spaces
            // deeper per level; an object that is itself inactive is marked "inactive".
            GameObject go = t.gameObject;
            List<string> info = new List<string>();
            if (!go.activeSelf) info.Add("inactive");
            Vector3 p = t.position;
            // Position is given in world coordinates to one decimal; scale shows only x, and only
            // when the scale is not one.
            info.Add(string.Format(CultureInfo.InvariantCulture, "at {0:0.#},{1:0.#}", p.x, p.y));
            if (t.localScale != Vector3.one) info.Add(string.Format(CultureInfo.InvariantCulture, "scale {0:0.##}", t.localScale.x));
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text x: info.Add("text \"" + x.text + "\""); break;
                    case Image x:
                        // fill appears only below 1 and material only when it is not the default
                        // UI material, so ordinary images stay short.
                        info.Add("image " + (x.sprite != null ? x.sprite.name : "-") + " " + Colour(x.color)
                                 + (x.fillAmount < 1 ? string.Format(CultureInfo.InvariantCulture, " fill {0:0.##}", x.fillAmount) : "")
                                 + (x.material.name != "Default UI Material" ? " material " + x.material.name : ""));
                        break;
                    case InputField x: info.Add("input \"" + x.text + "\""); break;
                    case Button x: info.Add(x.interactable ? "button" : "button (disabled)"); break;
                    case Slider x: info.Add(string.Format(CultureInfo.InvariantCulture, "slider {0:0.##}", x.value)); break;
                    case Transform _: break;
                    default:
                        // Components from the game's own assembly (the one that holds
                        // StageDataManager) are listed by type name; other engine components not
                        // matched above are left out.
                        if (c.GetType().Assembly == typeof(StageDataManager).Assembly) info.Add(c.GetType().Name);
                        break;
                }
            }
            output.WriteLine(new string(' ', depth * 2) + go.name + " [" + string.Join("; ", info) + "]");
            foreach (Transform c in t) Show(c, depth + 1);
        }

        static string Colour(Color c)
        {
            // Each channel is printed to at most two decimals, for example rgba(0,0,0,0.55).
            return string.Format(CultureInfo.InvariantCulture, "rgba({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
        }
    }
}
