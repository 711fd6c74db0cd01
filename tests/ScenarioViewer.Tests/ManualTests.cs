/*
 * Runs the harbour and railway samples frame by frame with keys held, then checks the manual
 * control values, the state arrays, node transforms and the GUI labels that result. It covers
 * steering and the tide for the steamer, and the wheels, rods, wheel slip, valve gear and end of
 * route for the train.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ManualTests
{
    static readonly string Harbour = Path.Combine(Viewer.Samples, "harbour.scenario");
    static readonly string Railway = Path.Combine(Viewer.Samples, "railway.scenario");

    /// <summary>
    /// Loads the railway sample and returns its manually driven train, handing back the control
    /// script through out.
    /// </summary>
    static ThingTrainViewer startTrain(out ScenarioControlScript script)
    {
        script = Viewer.start(Railway);
        return script.m_scenarios[0].m_manualtrain;
    }

    [Fact]
    public void TheSteamerMovesOffOnACurvingCourse()
    {
        ScenarioControlScript script = Viewer.start(Harbour);
        Thing comet = script.m_scenarios[0].m_thingtable.getManuallyControlledThing();
        // Ten frames with UpArrow and RightArrow held bring throttle and rudder to 10.
        Viewer.run(10, 0.5f, KeyCode.UpArrow, KeyCode.RightArrow);
        Assert.Equal(10, comet.m_throttle);
        Assert.Equal(10, comet.m_rudder);
        Vector3 p1 = Viewer.node(script, 0, 2).position;
        // MANUAL_RY holds the heading in degrees. It is not wrapped, as the run past 360 below
        // shows.
        double h1 = comet.m_statevmanual[Thing.MANUAL_RY];
        Viewer.run(10, 0.5f);
        Vector3 p2 = Viewer.node(script, 0, 2).position;
        double h2 = comet.m_statevmanual[Thing.MANUAL_RY];

        Assert.True(p2.x > p1.x + 10, "moves off east");
        Assert.True(h1 > 90 && h2 > h1 + 5, "turns to starboard: " + h1 + " " + h2);
        Assert.NotEqual(0, Viewer.node(script, 0, 7).localRotation.eulerAngles.x);
        Assert.StartsWith("speed ", Viewer.texts("Label")[2]);

        Viewer.run(100, 0.5f); // round past 360
        // The third label shows the heading wrapped into 0 to 360 while the state value has passed
        // 360. The number after the label's last space is parsed and checked against that range.
        string label = Viewer.texts("Label")[2];
        double shown = double.Parse(label.Substring(label.LastIndexOf(' ') + 1), System.Globalization.CultureInfo.InvariantCulture);
        Assert.True(comet.m_statevmanual[Thing.MANUAL_RY] > 360 && shown >= 0 && shown < 360, "heading " + shown);

        // a steamer with no rudder nodes steams off all the same
        script = Viewer.start(Viewer.harbourWith("nnode_RudderT_RZ=\"12\" nnode_RudderRX_U3D_REVERSE=\"13\"", ""));
        Viewer.run(20, 0.5f, KeyCode.UpArrow);
        Assert.True(Viewer.node(script, 0, 2).position.x > 310, "moves off east");
    }

    [Fact]
    public void TheSteamerRisesAndFallsWithTheTideButNotBelowHalfTideInTheDock()
    {
        // high tide 3 at the start, low tide -1 after 300 s; the hull floats at tide - draught 2 + centre 1.5
        ScenarioControlScript script = Viewer.start(Harbour);
        // At the start the tide is 3, so the hull stands at 3 - 2 + 1.5 = 2.5.
        Assert.Equal(2.5, Viewer.node(script, 0, 2).position.y, 1);
        // Thirty frames of 10 s reach 300 s and low tide -1. In the dock the water is held at half
        // tide, (3 + -1) / 2 = 1, so the hull stands at 1 - 2 + 1.5 = 0.5 and not at -0.5.
        Viewer.run(30, 10f);
        Assert.Equal(0.5, Viewer.node(script, 0, 2).position.y, 1);

        Thing comet = script.m_scenarios[0].m_thingtable.getManuallyControlledThing();
        // Outside the dock nothing holds the level up, so one short frame brings the hull to -1 -
        // 2 + 1.5 = -1.5.
        comet.m_statevmanual[Thing.MANUAL_TY] = 5800500; // out in the sea
        Viewer.run(1, 0.01f);
        Assert.Equal(-1.5, Viewer.node(script, 0, 2).position.y, 1);
    }

    [Fact]
    public void TheTrainMovesAlongTheRouteTurningItsWheelsAndRods()
    {
        ScenarioControlScript script;
        ThingTrainViewer train = startTrain(out script);
        Viewer.run(10, 0.1f, KeyCode.N, KeyCode.RightArrow);
        Viewer.run(5, 0.1f, KeyCode.UpArrow);
        Viewer.run(30, 0.5f);

        // Column 22 of row 0 of the train state is read here as the distance run along the route.
        double distance = train.m_trainstatevmanual[0, 22];
        Assert.True(distance > 5, "distance " + distance);
        Assert.Equal(100 + distance, Viewer.node(script, 0, 2).position.x, 0);
        double wheels = script.m_scenarios[0].m_nodedoubles[6, 0];
        // 57.3 is degrees per radian, so the wheels turn one radian for each unit of distance.
        Assert.Equal(57.3 * distance, wheels, 0);
        // Node 8 is checked against a crank of radius 0.4 set 90 degrees ahead of the wheel angle.
        double angle = (wheels + 90) * Math.PI / 180;
        Vector3 rod = Viewer.node(script, 0, 8).localPosition;
        Assert.Equal(0.4 * Math.Cos(angle), rod.x, 3);
        Assert.Equal(0.4 * Math.Sin(angle), rod.y, 3);
        // The driven value of node row 16 is half of column 12 of the train state.
        Assert.Equal(0.5 * train.m_trainstatevmanual[0, 12], script.m_scenarios[0].m_nodedoubles[16, 0], 3);
        Assert.Contains("distance", Viewer.texts("Label")[2]);
    }

    [Fact]
    public void TheWheelsSlipInTheRainWithTheRegulatorWideOpen()
    {
        ScenarioControlScript script;
        ThingTrainViewer train = startTrain(out script);
        // The run takes 1 s plus 15 s and stays short of the rain at 20 s. The next ten frames add
        // 5 s and pass it.
        Viewer.run(10, 0.1f, KeyCode.N, KeyCode.RightArrow, KeyCode.UpArrow);
        Viewer.run(30, 0.5f);
        Assert.False(train.m_manual_wheelslipping);

        Viewer.run(10, 0.5f); // the rain comes after 20 s
        Assert.True(train.m_manual_wheelslipping);
        double speed = train.m_trainstatevmanual[0, 9];
        Viewer.run(2, 0.5f);
        // While the wheels slip, the speed in column 9 stays where it was.
        Assert.Equal(speed, train.m_trainstatevmanual[0, 9]);
        Assert.Contains("WHEEL SLIP", Viewer.texts("Label"));
    }

    [Fact]
    public void TheWalschaertsGearTakesTheLayerOfTheReverser()
    {
        // the wheels stand at 0 degrees: row 0 of the layer nearest the reversing shaft (-2.5 x reverser)
        ScenarioControlScript script;
        startTrain(out script);
        // Node 11 reads 3 before any key is pressed. Ten frames of RightArrow take it to 12, and
        // twenty of LeftArrow take it to -12, the value LoaderTests finds at [2,0,0] of the first
        // reverser table.
        Assert.Equal(3, script.m_scenarios[0].m_nodedoubles[11, 0]);
        Viewer.run(10, 0.1f, KeyCode.RightArrow);
        Assert.Equal(12, script.m_scenarios[0].m_nodedoubles[11, 0]);
        Assert.Equal(new Vector3(0.3f, 0.1f, 0), Viewer.node(script, 0, 12).localPosition);
        Viewer.run(20, 0.1f, KeyCode.LeftArrow);
        Assert.Equal(-12, script.m_scenarios[0].m_nodedoubles[11, 0]);
    }

    [Fact]
    public void AnUnknownDrivenFunctionLeavesTheNodeAsItIs()
    {
        ScenarioControlScript script;
        startTrain(out script);
        Quaternion before = Viewer.node(script, 0, 16).localRotation;
        // Calling driven_node_rx with the unknown function name bogus must leave node 16's
        // rotation as it was.
        script.driven_node_rx(16, 90, "bogus", new double[] { 1, 0 });
        Assert.Equal(before, Viewer.node(script, 0, 16).localRotation);
    }

    [Fact]
    public void TheTrainStopsAtTheEndOfTheRoute()
    {
        ScenarioControlScript script;
        ThingTrainViewer train = startTrain(out script);
        // The train starts 5 units short of 400 at speed 20. It must end at or past 400 and then
        // hold that distance over four more frames.
        train.m_trainstatevmanual[0, 22] = 395;
        train.m_trainstatevmanual[0, 9] = 20;
        Viewer.run(10, 0.1f, KeyCode.N);
        Viewer.run(2, 0.5f);
        double end = train.m_trainstatevmanual[0, 22];
        Assert.True(end >= 400);
        Viewer.run(4, 0.5f);
        Assert.Equal(end, train.m_trainstatevmanual[0, 22]);
    }

    [Fact]
    public void TheControlsStayWithinTheirLimits()
    {
        ScenarioControlScript script = Viewer.start(Harbour);
        Thing comet = script.m_scenarios[0].m_thingtable.getManuallyControlledThing();
        // Twelve frames of 0.01 s reach 10, the same as the ten half-second frames above, so
        // controls step per frame and not per second. From 10, twenty-two frames of DownArrow
        // would reach -12 and are held at -10.
        Viewer.run(12, 0.01f, KeyCode.UpArrow, KeyCode.LeftArrow);
        Assert.Equal(10, comet.m_throttle);
        Assert.Equal(-10, comet.m_rudder);
        Viewer.run(22, 0.01f, KeyCode.DownArrow, KeyCode.RightArrow);
        Assert.Equal(-10, comet.m_throttle);
        Assert.Equal(10, comet.m_rudder);

        ThingTrainViewer train = startTrain(out script);
        // Regulator and brake stop at 10 going up and at 0 coming down, while throttle and rudder
        // go down to -10.
        Viewer.run(12, 0.01f, KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.B);
        Assert.Equal(10, train.m_regulator);
        Assert.Equal(-10, train.m_reverser);
        Assert.Equal(10, train.m_brake);
        Viewer.run(12, 0.01f, KeyCode.DownArrow, KeyCode.N);
        Assert.Equal(0, train.m_regulator);
        Assert.Equal(0, train.m_brake);
    }
}
