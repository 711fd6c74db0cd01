/*
 * Plays the harbour sample in the viewer and checks the behaviour seen through the frame loop.
 * That covers ship positions against the clock, a heading that crosses north, the dialog for a
 * missing file, cycling viewpoints with V, clicking the clock, and hiding wakes. Each test starts
 * the viewer afresh, and the start clears the frame loop. Times count 0.1 s for the step inside
 * start plus 0.1 s for each further step.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ViewerTests
{
    static readonly string Harbour = Path.Combine(Viewer.Samples, "harbour.scenario");

    [Fact]
    public void PlaysTheKeyframesOfAShipAgainstTheClock()
    {
        ScenarioControlScript script = Viewer.start(Harbour);
        // 99 steps plus the first one make 100 × 0.1 s = 10 s past the start at 36000.
        Viewer.run(99, 0.1f);

        // Belle steams east from 530100 at 0.5 m/s; the scene's origin is at minUTMx 530000
        Assert.Equal(36010, script.m_time, 3);
        Transform belle = Viewer.node(script, 0, 37);
        Assert.Equal(105, belle.localPosition.x, 2);
        Assert.Equal(600, belle.localPosition.z, 2);
        Assert.Equal("15 Jun 1885 10:00:10 hrs", Viewer.texts("Button")[0]);
        Assert.Equal(new[] { "hull", "hull__2" }, Enumerable.Range(0, 2).Select(i => Viewer.node(script, 0, 5).GetChild(i).gameObject.name));
        // The mesh has 12 triangle indices, which is four triangles.
        Assert.Equal(12, Viewer.node(script, 0, 5).GetChild(0).gameObject.GetComponent<MeshFilter>().mesh.triangles.Length);
        Assert.NotNull(Viewer.node(script, 0, 5).GetChild(0).gameObject.GetComponent<MeshRenderer>());
    }

    [Fact]
    public void TurnsAHeadingTheShortWayAcrossNorth()
    {
        ScenarioControlScript script = Viewer.start(Harbour);
        Viewer.run(99, 0.1f);

        // Ariel's heading goes from 350 to 10 degrees between the first two keyframes: north halfway,
        // not south, and the node turns by the heading less 90
        Assert.Equal(270, script.m_scenarios[0].m_nodedoubles[43, 3], 1);
        Assert.Equal(270, Viewer.node(script, 0, 43).localRotation.eulerAngles.y, 1);
    }

    [Fact]
    public void AMissingScenarioOpensTheDialogAndNothingElse()
    {
        ScenarioControlScript script = Viewer.start(Path.Combine(Viewer.Samples, "nosuch.scenario"));

        Assert.Empty(script.m_scenarios);
        Assert.Equal(new[] { "Scenario Viewer" }, Viewer.texts("Window"));
        Assert.Contains("nosuch.scenario", Viewer.texts("Label")[0]);
        GUIDrawing ok = FrameLoop.drawings.Single(d => d.kind == "Button");
        Assert.Equal("OK", ok.text);

        // The click falls one pixel inside the OK button. The next step then draws nothing.
        FrameLoop.step(0.1f, null, new float[] { ok.rect.x + 1, ok.rect.y + 1 });
        FrameLoop.step(0.1f);
        Assert.Empty(FrameLoop.drawings);
    }

    [Fact]
    public void VMovesTheCameraToTheNextViewpointAndRound()
    {
        ScenarioControlScript script = Viewer.start(Harbour);
        Assert.Equal(4, script.m_viewpoints.Count);
        // Only the first viewpoint's camera is on at the start.
        Assert.Equal(new[] { true, false, false, false }, script.m_viewpoints.Select(v => v.m_camera.enabled));

        Viewer.run(1, 0.1f, KeyCode.V);
        Assert.Equal(new[] { false, true, false, false }, script.m_viewpoints.Select(v => v.m_camera.enabled));
        Assert.Equal("Viewpoint: Lighthouse", Viewer.texts("Label")[0]);

        // Three more presses go 1 → 2 → 3 → 0.
        Viewer.run(3, 0.1f, KeyCode.V);
        Assert.Equal(0, script.m_currentviewpoint);
        Assert.True(script.m_viewpoints[0].m_camera.enabled);
    }

    [Fact]
    public void AClickOnTheClockMovesTheTimeOnByItsStep()
    {
        ScenarioControlScript script = Viewer.start(Harbour);
        double before = script.m_time;
        GUIDrawing clock = FrameLoop.drawings.First(d => d.kind == "Button");

        FrameLoop.step(0.1f, null, new float[] { clock.rect.x + 5, clock.rect.y + 5 });
        FrameLoop.step(0.1f);

        // Two steps add 0.2 s and the click adds one 60 s step. From 36000.1 that gives 36060.3,
        // shown as 10:01:00.
        Assert.Equal(before + 0.2 + 60, script.m_time, 1);
        Assert.Equal("15 Jun 1885 10:01:00 hrs", Viewer.texts("Button")[0]);
    }

    [Fact]
    public void HidesTheWakesUnlessTheScenarioShowsThem()
    {
        ScenarioControlScript script = Viewer.start(Harbour);
        // Nodes 16 and 36 start hidden while node 15 is shown.
        Assert.False(Viewer.node(script, 0, 16).gameObject.activeSelf);
        Assert.False(Viewer.node(script, 0, 36).gameObject.activeSelf);
        Assert.True(Viewer.node(script, 0, 15).gameObject.activeSelf);

        script = Viewer.start(Viewer.harbourWith("showshipwakes=\"false\"", "showshipwakes=\"true\""));
        Assert.True(Viewer.node(script, 0, 16).gameObject.activeSelf);
        // Once wakes are shown, no node record stays inactive.
        Assert.True(script.m_scenarios[0].m_nodetable.m_noderecords.All(r => r.m_isactive));
    }
}
