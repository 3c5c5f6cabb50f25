// The age-12 edition (jobs T1-T4) through typed commands, then the skill rules they rest on.
// Stage data: src/StreamingAssets/12/stage_01_01.json; screen point = panel point + (960,540).
// graph0-5 are given shapes: isosceles ABC, equilateral DEF, right GHI, isosceles right JKL,
// rectangle MNUV, rhombus WXYZ. Circle O (radius 150) holds P, Q, P2, Q2; O is joined by lines to
// P, Q and P2, with radius buttons lineButton0 (OP) and lineButton1 (OP2). line23 (length 10000)
// runs R1 S T R2; line24 (R S S1) crosses it at S (angle4, 45 deg), line25 (R T T1) at T (angle5, right).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using T = GraphUse.GraphType;

namespace Tests
{
    public class Age12Tests
    {
        static readonly string Folder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../host/age12"));
        const string Circle = "tap Panel 1554,584", Radius = "drag lineButton0 1735,690 1660,820 1530,690 1660,560 1790,690 1660,820";
        const string AngleS = "tap Panel 1115.4,163", AngleT = "tap Panel 1317.6,182.4";

        /// <summary>Starts the game in the age-12 edition (GAME_RESOURCES names its folder) and opens stage_01_01.</summary>
        static void Age12(Action<Play> test)
        {
            Environment.SetEnvironmentVariable("GAME_RESOURCES", Folder);
            try
            {
                using Play play = new Play();
                Assert.Equal(12, StageDataManager.Instance.Age);
                StageTests.Open(play, "stage_01_01");
                play.Do("wait 0.5");
                test(play);
                Assert.DoesNotContain("Exception", play.Log);
            }
            finally { Environment.SetEnvironmentVariable("GAME_RESOURCES", null); }
        }

        static GameObject F(string name) => Play.Find(name);
        static GraphUse G(string name) => F(name).GetComponent<GraphUse>();
        static GraphSkillUse Skill(string name) => F(name).GetComponent<GraphSkillUse>();
        static int Count(string folder, string name) => F(folder).transform.Cast<Transform>().Count(t => t.name == name);
        static string Names(System.Collections.Generic.IEnumerable<Transform> points) => string.Concat(points.Select(p => p.name));
        /// <summary>A shape's edge buttons (their two points) and its angles (their vertex), e.g. "AB CA | B C".</summary>
        static string Marks(GraphUse g) => string.Join(" ", g.EventLines.Select(l => Names(l.GetComponent<LineButtonUse>().Points)))
            + " | " + string.Join(" ", g.EventAngle.Select(a => a.GetComponent<AngleUse>().Points[1].name));

        [Fact]
        public void T1_ADoubleTapOnAChosenShapePlaysItsSkill() => Age12(play =>
        {
            play.Do("click graph0/Icon(Clone)\nclick graph0/Icon(Clone)");
            Assert.True(Count("Panel/Graph", "edgeGroupEffect(Clone)") > 0);
            Assert.Null(F("graph0/Icon(Clone)/graphSkill(Clone)"));
            for (int i = 1; i < 6; i++) play.Do($"click graph{i}/Icon(Clone)\nclick graph{i}/Icon(Clone)");
            play.Do("wait 4");
            Assert.Equal(new[] { "AB CA | B C", "DE | D E F", " | H", "KJ KL | J K L", " | M N U V", "WX ZW XY YZ | " },
                Enumerable.Range(0, 6).Select(i => Marks(G("graph" + i))));
            // The isosceles triangle's equal angles turn leg AB onto the other leg CA (same group, length and place).
            LineButtonUse ab = F("lineButton2").GetComponent<LineButtonUse>(), ca = G("graph0").EventLines[1].GetComponent<LineButtonUse>();
            Assert.Same(ab.EdgeGroup, ca.EdgeGroup);
            Assert.Equal(((RectTransform)ab.transform).sizeDelta.y, ((RectTransform)ca.transform).sizeDelta.y, 1);
            Assert.True(Vector3.Distance(new Vector3(-720, 180, 0), ca.transform.localPosition) < 1);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 206.57f), ca.transform.rotation) < 0.2f);
            Image j = F("angle3").GetComponent<Image>(), l = G("graph3").EventAngle[2].GetComponent<Image>();
            Assert.Equal((j.fillAmount, j.color), (l.fillAmount, l.color));
            Assert.Equal(AngleUse.AngleType.Right, G("graph2").EventAngle[0].GetComponent<AngleUse>().MyType);
            Assert.All(Enumerable.Range(0, 6), i => Assert.Equal(T.无, G("graph" + i).GraphSkill));
        });

        /// <summary>Also RotateCircleRadius's branches: a point joined to the centre with no radius gets one, a joined
        /// radius of another group joins the dragged one's group, an unjoined point (Q2) or a radius already there makes nothing.</summary>
        [Fact]
        public void T2_TheRadiusHandleTurnsACopyAndMakesNewRadii() => Age12(play =>
        {
            play.Do(Circle);
            Assert.Same(F("graphcircle0"), UsualPanelUse.Instance.ChooseGraph);
            Assert.NotNull(F("lineButton0/handle(Clone)"));
            Assert.NotNull(F("lineButton1/handle(Clone)"));
            play.Do(Radius);
            GraphUse circle = G("graphcircle0");
            Assert.Equal("OP OP2 QO | ", Marks(circle));
            LineButtonUse op = F("lineButton0").GetComponent<LineButtonUse>(), op2 = F("lineButton1").GetComponent<LineButtonUse>(),
                oq = circle.EventLines[2].GetComponent<LineButtonUse>();
            Assert.Same(op.EdgeGroup, oq.EdgeGroup);
            Assert.Same(op.EdgeGroup, op2.EdgeGroup);
            Assert.Equal(new[] { "r1", "groupEdgeQO", "r2" }, op.EdgeGroup);
            Assert.Equal(F("lineButton0").GetComponent<Image>().color, F("lineButton1").GetComponent<Image>().color);
            Assert.Equal(new Vector3(700, 225, 0), oq.transform.localPosition);
            Assert.Equal(9, F("Panel/LineButton").transform.childCount);   // one new radius, no copy left
            // The drag ends by letting the circle go and its handles go with it.
            Assert.Null(UsualPanelUse.Instance.ChooseGraph);
            Assert.Null(F("lineButton0/handle(Clone)"));
        });

        [Fact]
        public void T3_ParticlesRunAlongALongLineAndAroundACircle() => Age12(play =>
        {
            play.Do("tap Panel 1210,290\nwait 0.5");   // line24, a short crossing line: highlighted, no particles
            Assert.Equal(25, ((RectTransform)F("line24").transform).sizeDelta.x);
            Assert.Equal(0, Count("Panel", "yuan(Clone)"));
            play.Do("tap Panel 910,140\nwait 1");      // line23, the long line
            Transform[] ends = F("Panel").transform.Cast<Transform>().Where(t => t.name == "yuan(Clone)").ToArray();
            Assert.Equal(2, ends.Length);
            Assert.All(ends, t => Assert.Equal(-400, t.localPosition.y, 1));
            Assert.Equal(-50, (ends[0].localPosition.x + ends[1].localPosition.x) / 2, 1);
            Assert.True(Math.Abs(ends[0].localPosition.x - ends[1].localPosition.x) > 2000);
            Assert.True(Count("Panel/Line", "huanxinglizi(Clone)") > 80);
            play.Do(Circle + "\nwait 0.3");
            Assert.Equal(0, Count("Panel", "yuan(Clone)"));
            Assert.Equal(2, Count("Panel/Circle", "yuan(Clone)"));
            Transform[] trail = F("Panel/Circle").transform.Cast<Transform>().Where(t => t.name == "huanxinglizi(Clone)").ToArray();
            Assert.True(trail.Length > 20);
            Assert.All(trail, t => Assert.Equal(160, Vector3.Distance(t.localPosition, new Vector3(700, 150, 0)), 1));
            play.Do("wait 3");
            Assert.Equal(0, Count("Panel/Circle", "huanxinglizi(Clone)"));
        });

        [Fact]
        public void T4_AnAngleShadesItsPartnersAndAReleaseMarksTheEqualAngle() => Age12(play =>
        {
            play.Do(AngleS);
            Assert.Equal(new[] { F("angle4") }, UsualPanelUse.Instance.ChooseAngle);
            Assert.Equal(2, Count("Panel/Line", "block"));
            play.Do("drag Panel 1115,163 1050,130 986,109");
            AngleUse vertical = F("angle4_0").GetComponent<AngleUse>(), s = F("angle4").GetComponent<AngleUse>();
            Assert.Equal("R1SS1", Names(vertical.Points));
            Assert.True(vertical.CheckPointInAngle(new Vector3(26, -431, 0)));   // it covers where the drag ended
            Assert.Equal(s.GetComponent<Image>().fillAmount, vertical.GetComponent<Image>().fillAmount);
            Assert.Same(s.AngleGroup, vertical.AngleGroup);
            Assert.Equal(s.GetComponent<Image>().color, vertical.GetComponent<Image>().color);
            Assert.Equal(0, Count("Panel/Line", "block"));
            play.Do(AngleT);
            Assert.Equal(4, Count("Panel/Line", "block"));   // a right angle shades its vertical and both adjacent angles
            play.Do("drag Panel 1317,182 1420,200");
            AngleUse adjacent = F("angle5_2").GetComponent<AngleUse>();
            Assert.Equal(("R2TR", AngleUse.AngleType.Right), (Names(adjacent.Points), adjacent.MyType));
            int angles = F("Panel/Angle").transform.childCount;
            play.Do(AngleS + "\ndrag Panel 1115,163 1180,200");   // released outside its partner: nothing is marked
            Assert.Equal(angles, F("Panel/Angle").transform.childCount);
        });

        [Fact]
        public void CheckGraphSkill_QueuesWhatIsMissingAndNothingOnceComplete() => Age12(play =>
        {
            string[] given = Enumerable.Range(0, 6).Select(i => "graph" + i).ToArray();
            Assert.All(given, g => Assert.Equal(G(g).MyType, G(g).GraphSkill));
            Assert.All(given, g => Assert.NotNull(F(g + "/Icon(Clone)/graphSkill(Clone)")));
            foreach (string g in given) Skill(g).PlaySkill();
            play.Do("wait 4");
            foreach (string g in given) Skill(g).CheckGraphSkill();
            // Equilateral: angle marks come first; with all three placed, its one edge button queues the other edges.
            Assert.Equal(new[] { T.无, T.等边三角形, T.无, T.无, T.无, T.无 }, given.Select(g => G(g).GraphSkill));
            Skill("graph1").PlaySkill();
            play.Do("wait 3");
            Skill("graph1").CheckGraphSkill();
            Assert.Equal(("DE EF FD | D E F", T.无), (Marks(G("graph1")), G("graph1").GraphSkill));

            // Isosceles by equal legs (ST, TR) with the base angle at S marked: the angle at R is copied. Then the
            // right angle at T makes it isosceles right, which ends the stage.
            play.Do("drag Panel 1060,140 1360,140 1360,440 1060,140\ntap Panel 1210,140\ntap Panel 1360,290\nwait 1.2");
            GraphUse str = F("Panel/Graph").transform.Cast<Transform>().Last().GetComponent<GraphUse>();
            Assert.Equal((T.等腰三角形, T.等腰三角形), (str.MyType, str.GraphSkill));
            play.Do($"click {str.name}/Icon(Clone)\nclick {str.name}/Icon(Clone)\nwait 1.2");
            Assert.Equal("ST TR | S T R", Marks(str));
            play.Do(AngleT + "\nwait 6");
            Assert.Equal(T.等腰直角三角形, str.MyType);
            Assert.True(F("Finish/Next").activeInHierarchy);
        });
    }
}
