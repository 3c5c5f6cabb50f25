// Parallel lines on stage_02_01 (jobs G11, G12), then ParallelAttributeUse's branches. Screen = panel-local + (960,540):
// line0 [A,E,B] y=-200 is crossed by line2 [A,D], line3 [B,C], line4 [E,G] (all parallel); angle0 ABC at B and
// angle1 BEG at E are corresponding angles. Flags: line2_0/line3_0 group p2, line2_1/line4_0 group p3.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ParallelTests
    {
        const string TapLine0 = "tap Panel 710,340", FromAngle0 = "drag Panel 873.9,387.9 ";
        static ParallelFlagSlider[] Flags => Play.Find("ParallelLines").GetComponentsInChildren<ParallelFlagSlider>();
        static ParallelFlagSlider Flag(string name) => Play.Find(name).GetComponent<ParallelFlagSlider>();
        static float Width(string line) => ((RectTransform)Play.Find(line).transform).sizeDelta.x;
        static Color Colour(Component flag) => flag.GetComponentInChildren<Image>().color;

        static Play Stage()
        {
            Play play = new Play();
            StageTests.Open(play, "stage_02_01");
            return play;
        }

        [Fact]
        public void G11_SlidingAnAngleAlongACrossingLineOntoItsMatchMakesTheParallelFlags()
        {
            using Play play = Stage();
            play.Do("tap Panel 1110,340");                                      // between B and E: all the drawn line answers
            Assert.Equal(25, Width("line0"));
            Assert.Equal(1.4f, Play.Find("line0").GetComponent<Image>().material.GetFloat("_Strength"));
            play.Do(FromAngle0 + "1100,390 1310,390");
            Assert.Null(Play.Find("CrossLineAngleTip(Clone)"));
            ParallelFlagSlider[] made = Flags.Skip(6).ToArray();
            Assert.Equal(new[] { "line3", "line4" }, made.Select(f => f.Line.name));
            // 0.03 past line3_0 (0.35), a value free on line4 (line4_0 at 0.65).
            Assert.All(made, f => Assert.Equal((0.38f, made[0].ParallelGroup, Colour(made[0])), (f.value, f.ParallelGroup, Colour(f))));
            Assert.StartsWith("parallelFlag", made[0].ParallelGroup);
            Vector3 handle = made[0].transform.GetChild(0).position;
            Assert.Equal((974.6f, 566.2f), ((float)Math.Round(handle.x, 1), (float)Math.Round(handle.y, 1)));
            // Now line3 || line4: the same slide makes no second pair.
            play.Do(FromAngle0 + "1310,390");
            Assert.Equal(8, Flags.Length);
        }

        [Fact]
        public void G12_DraggingAFlagMovesItsGroupAndOntoAnotherGroupJoinsIt()
        {
            using Play play = Stage();
            // line2_1 (p3) from 0.65 to 0.55: line4_0 follows, p2 stays.
            play.Do("drag line2_1/Handle 541.7,450.96 553.9,493.65");
            Assert.Equal(0.55f, Flag("line4_0").value, 2);
            Assert.Equal((0.35f, "p2"), (Flag("line3_0").value, Flag("line3_0").ParallelGroup));
            // On to line2_0 (p2, 0.35): p2 joins p3, takes its colour and moves with it.
            play.Do("drag line2_1/Handle 553.9,493.65 578.3,579.04 566.1,536.35");
            Assert.All(Flags.Skip(2), f => Assert.Equal(("p3", Colour(Flag("line2_1"))), (f.ParallelGroup, Colour(f))));
            Assert.All(Flags.Skip(2), f => Assert.Equal(0.45f, f.value, 2));
            Assert.Equal(0.35f, Flag("line0_0").value);
            // A tap on a handle picks the flag without moving it.
            play.Do("tap line3_0/Handle 970,540");
            Assert.Equal(0.45f, Flag("line3_0").value, 2);
        }

        [Fact]
        public void NoLineWithoutAnAngleOnIt_OrFromAnAngleOffIt_OrWhereTheAnglesDoNotMatch()
        {
            using Play play = Stage();
            // line1 [D,G,C] has no angle on it: not highlighted, and angle0 then only starts a trace.
            play.Do("tap Panel 810,690\n" + FromAngle0 + "1310,390");
            Assert.Equal(20, Width("line1"));
            // line3 [B,C] holds angle0 but not angle1: a drag from angle1 lets line3 go.
            play.Do("tap Panel 960,515");
            Assert.Equal(25, Width("line3"));
            play.Do("drag Panel 1273.9,387.9 1200,390");
            Assert.Equal(20, Width("line3"));
            // Along line0: released between crossings, at A (no arm beyond A to match angle0), back on its own arm at B.
            play.Do(TapLine0 + "\n" + FromAngle0 + "1110,390\n" + FromAngle0 + "510,390\n" + FromAngle0 + "1000,390 910,390");
            Assert.Equal(6, Flags.Length);
            Assert.Equal(2, Play.Find("Panel/Angle").transform.childCount);
            Assert.Null(Play.Find("CrossLineAngleTip(Clone)"));
        }
    }
}
