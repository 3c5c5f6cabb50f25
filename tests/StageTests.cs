// The Stage scene (jobs G1-G10, G13, G14, age 5) through typed commands, then the rules they rest on.
// Screen points: the panel's local (0,0) is screen (960,540) at scale 1; points, angles and edges are those of the
// shipped stage files (src/StreamingAssets/5).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using T = GraphUse.GraphType;

namespace Tests
{
    /// <summary>
    /// Stage choice and progress live in the StageDataManager singleton, so each Open replaces the
    /// scene but keeps whatever data the earlier steps set.
    /// </summary>
    public class StageTests
    {
        // stage_01_01: triangles ABC (equilateral) and DEF (right angle at D), circle O.
        const string ABC = "drag Panel 460,320 760,320 610,579.8 460,320", DEF = "drag Panel 960,320 1260,320 960,620 960,320";
        /// <summary>
        /// A1 holds one tap inside each corner, in the order A, B, C, D, E, F, matching angle0 to
        /// angle5; A1[3] sits 42.4 along D's bisector, inside its right angle.
        /// </summary>
        static readonly string[] A1 = { "512,350", "708,350", "610,519.8", "1002.4,362.4", "1204.6,343", "983,564.6" };
        /// <summary>
        /// E1 holds the midpoint of each side, in the order AB, BC, CA, DE, DF, EF; for BC that is
        /// ((760 + 610) / 2, (320 + 579.8) / 2) = (685, 449.9).
        /// </summary>
        static readonly string[] E1 = { "610,320", "685,449.9", "535,449.9", "1110,320", "960,470", "1110,470" };
        // stage_01_02: square ABCD and rectangle BEFC; every angle is right.
        const string ABCD = "drag Panel 460,390 760,390 760,690 460,690 460,390";
        /// <summary>
        /// A2 taps sit 42.4 in from each corner along its diagonal, inside the four right angles;
        /// E2 holds the midpoints of AB, BC, CD and DA.
        /// </summary>
        static readonly string[] A2 = { "502.4,432.4", "717.6,432.4", "717.6,647.6", "502.4,647.6" };
        static readonly string[] E2 = { "610,390", "760,540", "610,690", "460,540" };
        /// <summary>
        /// A tap far from every point, side and shape, used to drop whatever is chosen.
        /// </summary>
        const string Empty = "tap Panel 1700,150";

        /// <summary>
        /// The taps are joined by newlines so that several run as one script.
        /// </summary>
        static string Taps(params string[] points) => string.Join("\n", points.Select(p => "tap Panel " + p));
        static GameObject F(string name) => Play.Find(name);
        static string Active => SceneManager.GetActiveScene().name;
        /// <summary>
        /// Null when nothing is chosen, through the ?. on ChooseGraph.
        /// </summary>
        static GraphUse Chosen => UsualPanelUse.Instance.ChooseGraph?.GetComponent<GraphUse>();
        /// <summary>
        /// Circle shapes are left out so that only traced shapes count; Last takes the last child,
        /// which the tests treat as the newest shape.
        /// </summary>
        static GraphUse[] Shapes => F("Panel/Graph").GetComponentsInChildren<GraphUse>().Where(g => g.FinishType != T.圆).ToArray();
        static GraphUse Last => Shapes.Last();
        /// <summary>
        /// The icon sprite's name. A shape's icon shows the _01 sprite while unchosen and the plain
        /// one while chosen, as G3 checks.
        /// </summary>
        static string Icon(GraphUse g) => g.GetComponentInChildren<GraphIcon>().GetComponent<Image>().sprite.name;
        static MissionElementUse Mission(string name) => F(name).GetComponent<MissionElementUse>();

        /// <summary>Opens a stage as the map does; a guide on its first visit (stage_01_01, stage_02_01) is stopped.</summary>
        internal static void Open(Play play, string stage)
        {
            // A visitor account is set only when none exists, so an account registered earlier in
            // the test, as in G8, is kept.
            NetWorkControl.Instance.playerAccount ??= new NetWorkControl.HttpCreatRequest { mobile = "Visitor" };
            // The stage to build is read from SceneStage, so it must be set before the scene
            // loads.
            StageDataManager.Instance.SceneStage = stage;
            SceneManager.LoadScene("Stage");
            play.Do("wait 0.5");
            // The first-visit guide covers the panel; stopping it lets the typed taps reach the
            // stage.
            if (F("stop") != null) play.Do("click stop");
        }

        [Fact]
        public void G1_AStageIsBuiltFromItsFileWithItsBackgroundAndMissions()
        {
            using Play play = new Play();
            Open(play, "stage_01_01");
            Assert.Equal(new[] { "A", "B", "C", "D", "E", "F", "O", "P" }, F("Panel/Point").GetComponentsInChildren<PointUse>().Select(p => p.name));
            // Screen (460,320) minus the centre (960,540) gives A's local position (-500,-220).
            Assert.Equal(new Vector3(-500, -220, 0), F("A").transform.localPosition);
            Assert.Equal("Wave", F("line5").GetComponent<Image>().material.name);
            Assert.Equal(504.26f, ((RectTransform)F("line5").transform).sizeDelta.y, 1);
            Assert.Equal(AngleUse.AngleType.Right, F("angle3").GetComponent<AngleUse>().MyType);
            // E's angle in DEF is 45°, and 45 / 360 = 0.125 of a full fill.
            Assert.Equal(0.125f, F("angle4").GetComponent<Image>().fillAmount, 3);
            Assert.Equal(new[] { "e3" }, F("lineButton5").GetComponent<LineButtonUse>().EdgeGroup);
            Assert.Same(F("O"), F("circle0").GetComponent<CircleUse>().CenterPoint);
            Assert.Equal(T.圆, F("graphcircle0").GetComponent<GraphUse>().MyType);
            Assert.Equal("bg_1", F("Background").GetComponent<Image>().sprite.name);
            Assert.Equal(new[] { "SJX", "DYSJX", "DBSJX", "DYZJSJX" }, F("Content").GetComponentsInChildren<Image>().Select(i => i.sprite.name));

            // Opening another stage replaces the first scene, so the names found next belong to
            // stage_02_01.
            Open(play, "stage_02_01");
            Assert.Equal("bg_2", F("Background").GetComponent<Image>().sprite.name);
            ParallelFlagSlider flag = F("line2_1").GetComponent<ParallelFlagSlider>();
            Assert.Equal((0.65f, F("line2")), (flag.value, flag.Line));
            Assert.Equal(6, F("ParallelLines").transform.childCount);
            Assert.Equal(T.四边形, F("graph0").GetComponent<GraphUse>().MyType);
            Assert.Equal("SBX_01", Icon(F("graph0").GetComponent<GraphUse>()));
            Assert.Equal(new[] { "SBX", "TX", "PXSBX" }, F("Content").GetComponentsInChildren<Image>().Select(i => i.sprite.name));
        }

        [Fact]
        public void G2_TracingThroughPointsMakesATriangleOrAQuadrilateral()
        {
            using Play play = new Play();
            Open(play, "stage_01_01");
            string said = play.Do(ABC);
            // Each side drawn plays the next numbered sound, b1 to b3, and closing the triangle
            // adds shapeSuccess.
            Assert.Equal(new[] { "b1", "b2", "b3", "shapeSuccess" }, Regex.Matches(said, "Sound: (\\S+)").Select(m => m.Groups[1].Value));
            Assert.Equal((T.三角形, "SJX"), (Last.MyType, Icon(Last)));
            Assert.Equal(new[] { "A", "B", "C" }, Last.Points.Select(p => p.name));
            Open(play, "stage_01_02");
            // The outputs are added together so that the final check covers both stages.
            said += play.Do(ABCD);
            Assert.Equal((T.四边形, "SBX"), (Last.MyType, Icon(Last)));
            // The square's centre, screen (610,540), is local (-350,0).
            Assert.Equal(new Vector3(-350, 0, 0), Last.transform.localPosition);
            Assert.DoesNotContain("Exception", said);
        }

        [Fact]
        public void G3_TappingAnIconChoosesItsShapeAndAnEmptyTapLetsItGo()
        {
            using Play play = new Play();
            Open(play, "stage_01_02");
            // Tracing chooses the new square, so the empty tap is needed to leave it unchosen.
            play.Do(ABCD + "\n" + Empty);
            GraphUse square = Last;
            Assert.Null(Chosen);
            Assert.Equal("SBX_01", Icon(square));
            Assert.All(square.Lines, l => Assert.False(l.activeSelf));
            // Clicking the icon chooses the shape, swaps in the plain sprite and shows its sides.
            play.Do("click Icon(Clone)");
            Assert.Same(square, Chosen);
            Assert.Equal("SBX", Icon(square));
            Assert.All(square.Lines, l => Assert.True(l.activeSelf));
            play.Do("drag Panel 760,390 1260,390 1260,690 760,690 760,390");   // BEFC is chosen when it is made
            // The new rectangle takes the choice, and the square's icon returns to its unchosen
            // sprite.
            Assert.NotSame(square, Chosen);
            Assert.Equal("SBX_01", Icon(square));
            // With two icons on the panel, the click names the square's own icon by its path.
            play.Do("click " + square.name + "/Icon(Clone)");
            Assert.Same(square, Chosen);
        }

        [Fact]
        public void G4_EqualEdgesEvolveTheTriangleAndAnotherGroupResets()
        {
            using Play play = new Play();
            Open(play, "stage_01_01");
            // AB and BC are equal, so the triangle becomes isosceles; the 1.2 s waits let the
            // change play out before it is read.
            play.Do(ABC + "\n" + Taps(E1[0], E1[1]) + "\nwait 1.2");
            Assert.Equal((T.等腰三角形, "DYSJX"), (Last.MyType, Icon(Last)));
            Assert.Equal(Vector3.one, F("LineButton/ClickLineButton(Clone)").transform.localScale);
            // The third side, CA, makes all three sides equal.
            play.Do(Taps(E1[2]) + "\nwait 1.2");
            Assert.Equal((T.等边三角形, "DBSJX"), (Last.MyType, Icon(Last)));
            // DE is 300 long and EF about 424, so these two taps do not evolve DEF; the choice is
            // dropped and no side stays picked.
            play.Do(DEF + "\n" + Taps(E1[3], E1[5]));
            Assert.Equal(T.三角形, Last.MyType);
            Assert.Null(Chosen);
            Assert.Empty(Last.ChooseLines);
        }

        [Fact]
        public void G5_ARightAngleOrEqualAnglesEvolveTheTriangle()
        {
            using Play play = new Play();
            Open(play, "stage_01_01");
            // D's right angle alone makes DEF a right triangle and swaps that corner to its chosen
            // sprite.
            play.Do(DEF + "\n" + Taps(A1[3]) + "\nwait 1.2");
            Assert.Equal(T.直角三角形, Last.MyType);
            Assert.Equal("RightAngleChoose", F("angle3").GetComponent<Image>().sprite.name);
            // E and F are both 45°, so the right triangle becomes isosceles right.
            play.Do(Taps(A1[4], A1[5]) + "\nwait 1.2");
            Assert.Equal((T.等腰直角三角形, "DYZJSJX"), (Last.MyType, Icon(Last)));
            // Equal angles at A and B make ABC isosceles, and a chosen angle is drawn at 1.2
            // scale.
            play.Do(ABC + "\n" + Taps(A1[0], A1[1]) + "\nwait 1.2");
            Assert.Equal(T.等腰三角形, Last.MyType);
            Assert.Equal(1.2f, F("angle0").transform.localScale.x, 2);
            play.Do(Taps(A1[2]) + "\nwait 1.2");
            Assert.Equal(T.等边三角形, Last.MyType);
        }

        [Fact]
        public void G6_FlagsOfParallelSidesMakeATrapezoidThenAParallelogram()
        {
            using Play play = new Play();
            Open(play, "stage_02_01");
            play.Do("drag Panel 510,340 910,340 1010,690 610,690 510,340\nclick line0_0/Handle\nclick line2_0/Handle");
            Assert.Null(Chosen);                          // the bottom and the left side are not parallel
            Assert.Equal(T.四边形, Last.MyType);
            // The shape is chosen again through its icon before line0 and line1 are flagged, which
            // makes it a trapezoid; flagging the other pair as well makes it a parallelogram and
            // plays Swish.
            play.Do("click " + Last.name + "/Icon(Clone)\nclick line0_0/Handle\nclick line1_0/Handle\nwait 1.2");
            Assert.Equal((T.梯形, "TX"), (Last.MyType, Icon(Last)));
            string said = play.Do("click line2_0/Handle\nclick line3_0/Handle\nwait 1.2");
            Assert.Equal(T.平行四边形, Last.MyType);
            Assert.Contains("Sound: Swish", said);
            Assert.Equal(0.35f, F("line2_0").GetComponent<Slider>().value, 3);   // a tap on a flag leaves it in place
        }

        [Fact]
        public void G7_AWantedShapeSendsLightningToItsMissionAndTheLastOneFinishes()
        {
            using Play play = new Play();
            Open(play, "stage_01_02");
            play.Do(ABCD);
            // Making the square, a wanted shape, spawns a trail particle on UsualCanvas and a tip
            // naming the type.
            GameObject spark = F("missionTrailParticle(Clone)");
            Assert.Same(F("UsualCanvas").transform, spark.transform.parent);
            Assert.True(spark.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal("四边形", F("UICanvas/GraphTextTip(Clone)").GetComponent<Text>().text);
            // The particle is gone by 0.65 s, when the mission is marked finished and glows; 1.5 s
            // later it turns gray.
            play.Do("wait 0.65");
            Assert.Null(F("missionTrailParticle(Clone)"));
            Assert.True(Mission("四边形_0").isFinish);
            Assert.Equal("ElementBling", Mission("四边形_0").GetComponent<Image>().material.name);
            play.Do("wait 1.5");
            Assert.Equal("Gray", Mission("四边形_0").GetComponent<Image>().material.name);
            Assert.False(Mission("矩形_0").isFinish);
            Assert.Null(F("Finish"));
            // Four right angles and four equal sides make the square, the last mission. Finish
            // then shows, but its Next button appears only after a further 2.5 s.
            play.Do(Taps(A2) + "\nwait 1.5\n" + Taps(E2) + "\nwait 2");
            Assert.Equal(T.正方形, Last.MyType);
            Assert.True(F("Finish").activeSelf);
            Assert.Null(F("Next"));
            play.Do("wait 2.5");
            Assert.True(F("Finish/Light").activeSelf && F("Finish/Next").activeSelf);
            Assert.Equal(0.55f, F("Finish").GetComponent<Image>().color.a, 1);
            // Panned up, the square is made 100 below its mission icon: the lightning still lands on it.
            Open(play, "stage_01_02");
            // Both fingers move (170,340), so the panel pans by that much, and the square is
            // traced shifted by the same amount: 460 + 170 = 630 and 390 + 340 = 730.
            play.Do("drag2 Panel 800,500 970,840 1100,500 1270,840\ndrag Panel 630,730 930,730 930,1030 630,1030 630,730\nwait 0.3");
            // After only 0.3 s, the trail has already reached the mission and is gone.
            Assert.Null(F("missionTrailParticle(Clone)"));
            Assert.Equal("ElementBling", Mission("四边形_0").GetComponent<Image>().material.name);
        }

        [Fact]
        public void G8_FinishingReportsTheStageSavesProgressAndNextGoesOn()
        {
            using Play play = new Play();
            const string phone = "13800000002";
            // A new account is registered through the start page, and the verification code is
            // taken from the log.
            play.Do("click Setup\nclick RegisterButton\ntype PhoneNumInput " + phone + "\nclick SendVerificationCodeButton\nwait 0.2");
            string code = Regex.Match(play.Log, "code for " + phone + " is (\\d+)").Groups[1].Value;
            play.Do("type VerificationCodeInput " + code + "\ntype PasswordInput secret1\ntype ConfirmPasswordInput secret1\n" +
                    "click RegisterButton\nwait 0.5\ntype NameInput Tom\nclick PlayGameButton\nwait 3");
            Open(play, "stage_01_01");
            // ABC is made equilateral by its sides and DEF isosceles right by its angles; the 5 s
            // wait lets the finish run.
            string said = play.Do(ABC + "\n" + Taps(E1[0], E1[1]) + "\nwait 1.2\n" + Taps(E1[2]) + "\nwait 1.2\n" +
                                  DEF + "\n" + Taps(A1[3]) + "\nwait 1.2\n" + Taps(A1[4], A1[5]) + "\nwait 5");
            Assert.Contains("GameServer: finish chapter 1 stage 1 by " + phone, said);
            Assert.Contains("Sound: Win_scale\n", said);
            // Progress moves on to chapter 1, stage 2.
            Assert.Equal("1_2", PlayerPrefs.GetString("progress19"));
            play.Do("click Next\nwait 1");
            Assert.Equal(("Stage", "stage_01_02"), (Active, StageDataManager.Instance.SceneStage));
            // Next opens stage_01_02 with its own three missions.
            Assert.Equal(new[] { "SBX", "JX", "ZFX" }, F("Content").GetComponentsInChildren<Image>().Select(i => i.sprite.name));
            Assert.DoesNotContain("Exception", said);
        }

        [Fact]
        public void G9_RestartReloadsTheStageAndReturnGoesToTheMap()
        {
            using Play play = new Play();
            Open(play, "stage_01_02");
            play.Do(ABCD);
            // Restart reloads the scene, so no traced shape survives and the three missions are
            // back.
            Assert.Contains("Sound: Restart", play.Do("click Restart\nwait 1"));
            Assert.Equal("Stage", Active);
            Assert.Empty(Shapes);
            Assert.Equal(3, F("Content").transform.childCount);
            Assert.Contains("Sound: Click_BACK", play.Do("click Return\nwait 0.1"));
            Assert.Equal("Menu", Active);
        }

        [Fact]
        public void G10_TwoFingersPanAndPinchThePanelWithinLimits()
        {
            using Play play = new Play();
            Open(play, "stage_01_02");
            Transform panel = F("Panel").transform;
            // Both fingers move (100,50), so the panel pans by exactly that.
            play.Do("drag2 Panel 800,500 900,550 1100,500 1200,550");
            Assert.Equal(new Vector3(100, 50, 0), panel.localPosition);
            // The square is traced 100 to the right of and 50 above its first place, and it still
            // forms.
            play.Do("drag Panel 560,440 860,440 860,740 560,740 560,440");   // the points have moved with it
            Assert.Equal(T.四边形, Last.MyType);
            // The distance between the fingers grows from 200 to 300, which gives scale 1.5 while
            // the position stays put.
            play.Do("drag2 Panel 900,500 1000,500 1100,500 1300,500");
            Assert.Equal((new Vector3(100, 50, 0), 1.5f), (panel.localPosition, panel.localScale.x));
            // Going from 200 to 1800 apart would multiply the scale by nine, but it stops at 3.
            play.Do("drag2 Panel 900,500 100,500 1100,500 1900,500");
            Assert.Equal(3f, panel.localScale.x);
            // The fingers meet from 1800 apart, yet the scale stops at 0.5; a pan of (1800,900)
            // then stops at (1080,768).
            play.Do("drag2 Panel 100,500 1000,500 1900,500 1000,500\ndrag2 Panel 100,100 1900,1000 100,200 1900,1100");
            Assert.Equal((new Vector3(1080, 768, 0), 0.5f), (panel.localPosition, panel.localScale.x));
            // Two pans of (-1800,-900) follow: the first reaches (-720,-132), and the second would
            // pass -1080 and -768 and is held there, so the limits are the same in both
            // directions.
            play.Do("drag2 Panel 1900,1000 100,100 1900,1100 100,200\ndrag2 Panel 1900,1000 100,100 1900,1100 100,200");
            Assert.Equal(new Vector3(-1080, -768, 0), panel.localPosition);
        }

        [Fact]
        public void G13_TappingACircleLightsItAndItsCentreAndChoosesItsShape()
        {
            using Play play = new Play();
            Open(play, "stage_01_01");
            // Tapping the circle enlarges its centre O to 1.5 with a new sprite, raises
            // _ClickColor to 0.2 and chooses graphcircle0; the empty tap undoes all three.
            Assert.Contains("Sound: SelectContext", play.Do("tap Panel 1290,900"));
            Assert.Equal((Vector3.one * 1.5f, "CircleCenterPoint"), (F("O").transform.localScale, F("O").GetComponent<Image>().sprite.name));
            Assert.Equal(0.2f, F("circle0").GetComponent<Image>().material.GetFloat("_ClickColor"));
            Assert.Same(F("graphcircle0"), Chosen.gameObject);
            play.Do(Empty);
            Assert.Equal((Vector3.one, "point"), (F("O").transform.localScale, F("O").GetComponent<Image>().sprite.name));
            Assert.Equal(-0.2f, F("circle0").GetComponent<Image>().material.GetFloat("_ClickColor"));
            Assert.Null(Chosen);
        }

        [Fact]
        public void G14_EventsPlayTheirClipsAndACallbackRunsWhenItsClipEnds()
        {
            using Play play = new Play();
            // The stage is opened by hand so that the first 0.1 s wait still catches the
            // scene-change clip.
            NetWorkControl.Instance.playerAccount = new NetWorkControl.HttpCreatRequest { mobile = "Visitor" };
            StageDataManager.Instance.SceneStage = "stage_01_02";
            SceneManager.LoadScene("Stage");
            Assert.Contains("Sound: retourCarte", play.Do("wait 0.1"));   // the scene-change clip
            Assert.Contains("Sound: b5", play.Do("drag Panel 460,390 760,690 860,690"));   // A to C: no line
            bool done = false;
            // The callback waits for its clip to end: it has not run after 0.1 s, and it has run
            // after 0.22 s in all.
            AudioManager.Instance.Play(DefineModel.AudioType.确定, 0, () => done = true);
            play.Do("wait 0.1");
            Assert.False(done);
            play.Do("wait 0.12");
            Assert.True(done);
        }

        [Fact]
        public void TraceRules_OffALineAFifthCornerOrAShapeThatExistsIsRefusedAndAPointOnASideExtendsIt()
        {
            using Play play = new Play();
            Open(play, "stage_01_02");
            Assert.Contains("Sound: b5", play.Do("drag Panel 460,390 760,690 460,690"));   // A to C: no line
            Assert.Empty(Shapes);
            // Each of the five sides plays its sound, yet a fifth corner makes no shape.
            string said = play.Do("drag Panel 460,390 460,690 1260,690 760,690 760,390 610,390");   // A D F C B: a fifth corner
            Assert.Equal(new[] { "b1", "b2", "b3", "b4", "b5" }, Regex.Matches(said, "Sound: (\\w+)").Select(m => m.Groups[1].Value));
            Assert.Empty(Shapes);
            play.Do(ABCD);
            // Tracing the same square again adds nothing and plays no shapeSuccess.
            Assert.DoesNotContain("shapeSuccess", play.Do(ABCD));
            Assert.Single(Shapes);
            // B lies on the line from A (460,390) to E (1260,390), so the new shape keeps A, E, F
            // and D and drops B.
            play.Do("drag Panel 460,390 760,390 820,430 1260,390 1260,690 460,690 460,390");   // A B, on along AB to E: B gives way
            Assert.Equal(new[] { "A", "E", "F", "D" }, Last.Points.Select(p => p.name));
        }

        [Fact]
        public void EdgeRules_EachEvolutionByEqualEdgesAndTheResets()
        {
            // Triangle -> isosceles -> equilateral and another group's edge: G4; rectangle -> square: G7.
            using Play play = new Play();
            Open(play, "stage_01_01");
            // D's right angle comes first, then DE and DF, both 300 long.
            play.Do(DEF + "\n" + Taps(A1[3], E1[3], E1[4]));
            Assert.Equal(T.等腰直角三角形, Last.MyType);                   // right triangle, two equal edges
            play.Do(Taps(E1[3]));
            Assert.Null(Chosen);                                           // an edge chosen twice resets
            Assert.Empty(Last.ChooseLines);
            Open(play, "stage_01_02");
            // Four equal sides on a plain quadrilateral give 菱形 without any angle chosen.
            play.Do(ABCD + "\n" + Taps(E2));
            Assert.Equal(T.菱形, Last.MyType);                             // quadrilateral, four equal edges
            Open(play, "stage_01_02");
            play.Do(ABCD);
            Last.MyType = T.平行四边形;                                    // as its flags would make it
            // Four equal sides turn the forced type into 菱形 as well.
            play.Do(Taps(E2));
            Assert.Equal(T.菱形, Last.MyType);
        }

        [Fact]
        public void AngleRules_EachEvolutionByAnglesAndTheResets()
        {
            // Right triangle, isosceles by equal angles, -> equilateral, right -> isosceles right: G5; four right angles: G7.
            using Play play = new Play();
            Open(play, "stage_01_01");
            // The sides DE and DF come first, then D's right angle.
            play.Do(DEF + "\n" + Taps(E1[3], E1[4], A1[3]));
            Assert.Equal(T.等腰直角三角形, Last.MyType);                   // isosceles, then its right angle
            Open(play, "stage_01_01");
            // The angles at E and F, both 45°, come first, then D.
            play.Do(DEF + "\n" + Taps(A1[4], A1[5], A1[3]));
            Assert.Equal(T.等腰直角三角形, Last.MyType);                   // two equal angles, then the right one
            Open(play, "stage_01_01");
            play.Do(DEF + "\n" + Taps(A1[4], A1[3]));
            Assert.Equal((T.三角形, null), (Last.MyType, Chosen));         // another kind of angle resets
            // The icon click chooses the shape again before E is tapped twice.
            play.Do("click Icon(Clone)\n" + Taps(A1[4], A1[4]));
            Assert.Equal((T.三角形, null), (Last.MyType, Chosen));         // so does an angle chosen twice
            Open(play, "stage_01_02");
            play.Do(ABCD + "\n" + Taps(E2) + "\n" + Taps(A2));
            Assert.Equal(T.正方形, Last.MyType);                           // rhombus, four right angles
            Open(play, "stage_01_02");
            play.Do(ABCD);
            // With the type forced, four right angles give 矩形.
            Last.MyType = T.平行四边形;
            play.Do(Taps(A2));
            Assert.Equal(T.矩形, Last.MyType);
        }

        [Fact]
        public void MissionRules_EachFieldOfTheRowCountsMissionsOfItsType()
        {
            using Play play = new Play();
            // ReadExcel is private, so reflection calls it with one header line and one row for
            // stage_01_02, and the stage opened next takes its missions from this row.
            typeof(StageDataManager).GetMethod("ReadExcel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(StageDataManager.Instance, new object[] { "stage,n1\nstage_01_02,2,0,x,0,0,1,0,0,0,0,0,0,0,3\r\n" });
            Open(play, "stage_01_02");
            Assert.Equal(new[] { T.三角形, T.三角形, T.四边形 }, F("Mission").GetComponent<MissionManager>().MissonList);
            Assert.Equal(new[] { "三角形_2", "三角形_0", "四边形_0" }, F("Content").transform.Cast<Transform>().Select(t => t.name));
            Assert.Equal((-65f, 25f), (F("三角形_2").transform.localPosition.x, F("三角形_2").transform.localPosition.y));
            Assert.Equal(90f, F("四边形_0").transform.localPosition.x);
        }

        [Fact]
        public void FinishRules_ProgressMovesToTheNextStageOrChapterAndNeverBack()
        {
            using Play play = new Play();
            StageDataManager data = StageDataManager.Instance;
            // Opens a stage, sets the reached chapter and stage, and shows the Finish panel and
            // its Next button at once instead of waiting for them, then clicks Next.
            void Finish(string stage, int chapter, int at)
            {
                Open(play, stage);
                (data.Chapter, data.Stage) = (chapter, at);
                F("Mission").GetComponent<MissionManager>().Finish.SetActive(true);
                play.Do("wait 0.1");
                F("Finish").transform.Find("Next").gameObject.SetActive(true);
                play.Do("click Next\nwait 0.1");
            }
            // Finishing stage 1 of chapter 1 saves 1_2 and goes straight on to stage_01_02.
            Finish("stage_01_01", 1, 1);
            Assert.Equal(("1_2", "Stage", "stage_01_02"), (PlayerPrefs.GetString("progress19"), Active, data.SceneStage));
            Finish("stage_01_02", 1, 2);
            // stage_01_02 ends chapter 1, so progress becomes 2_1 and Next returns to the map with
            // stage_02_01 set.
            Assert.Equal(("2_1", "Menu", "stage_02_01"), (PlayerPrefs.GetString("progress19"), Active, data.SceneStage));
            Finish("stage_01_01", 2, 1);                                  // an earlier stage again: never back
            Assert.Equal(("2_1", "Stage", "stage_01_02"), (PlayerPrefs.GetString("progress19"), Active, data.SceneStage));
            Finish("stage_02_01", 2, 1);                                  // no row for stage_03_01: all passed
            Assert.Equal(("3_1", "Menu", true), (PlayerPrefs.GetString("progress19"), Active, data.PassAll));
        }
    }
}
