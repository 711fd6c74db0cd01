/*
 * Checks how ScenarioLoader reads scenario XML: the two sample scenarios with their keyframe,
 * weather and model-count data, a scenario written inline, a train whose component count does not
 * match, and the run-length form of a keyframe array. Node ids written in the XML come back as row
 * indices of the node table, and the asserts pin both those rows and the values read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

public class LoaderTests
{
    /// <summary>
    /// The scenario comes first and its keyframes after, as a separate 3-D array. One KeyFrame is
    /// made for each index of the first dimension and appended to m_keyframes. Each sample below
    /// gets its own loader.
    /// </summary>
    static Scenario load(ScenarioLoader loader, string name)
    {
        Scenario scenario = loader.loadScenarioFromLocal(Viewer.Samples + "/", Path.Combine(Viewer.Samples, name));
        double[,,] doubles = loader.loadKeyFrameDoubles();
        for (int i = 0; i < doubles.GetLength(0); i++)
        {
            scenario.m_keyframes.Add(loader.createKeyFrame(doubles, i));
        }
        return scenario;
    }

    [Fact]
    public void OpensTheSampleScenarioFiles()
    {
        ScenarioLoader loader = new ScenarioLoader();
        Scenario harbour = load(loader, "harbour.scenario");
        double[,] weather = loader.loadStateWeatherDoublesFromLocal();
        List<StringIntPair> counts = loader.loadMultipleModelsFileFromLocal();

        Assert.Equal(47, harbour.m_nodetable.m_noderecords.Count);
        List<Thing> things = harbour.m_thingtable.m_things;
        ThingScenarioSceneViewer scene = Assert.IsType<ThingScenarioSceneViewer>(things[0]);
        Assert.Same(scene, harbour.m_scenarioscenething);
        Assert.True(scene.m_dockareas[0].m_ishalftide);
        // Changing the attribute text in the XML changes m_ishalftide, so the flag is read from
        // the file and not left at a default.
        Scenario open = new ScenarioLoader().loadScenarioFromXML(File.ReadAllText(Path.Combine(Viewer.Samples, "harbour.scenario"))
            .Replace("ishalftide=\"true\"", "ishalftide=\"false\""));
        Assert.False(open.m_scenarioscenething.m_dockareas[0].m_ishalftide);
        Assert.Equal(3, Assert.IsType<ThingSeastateViewer>(things[1]).m_tide.m_hightideheight);
        ThingSideWheelerPaddleSteamerViewer comet = Assert.IsType<ThingSideWheelerPaddleSteamerViewer>(things[2]);
        Assert.True(comet.m_ismanualcontrol);
        Assert.Same(harbour, comet.m_scenario);
        Assert.Equal(2, comet.m_shipattributes.m_draught);
        Assert.Equal(50, comet.m_viewpointdynamics[0].m_fov);
        Assert.IsType<ThingSternWheelerPaddleSteamerViewer>(things[3]);
        Assert.IsType<ThingSailshipViewer>(things[4]);
        Assert.Equal(2, scene.m_viewpointstatics.Count);

        // Keyframe values are indexed by node row and by a column constant such as KeyFrame.TX or
        // KeyFrame.HEADING.
        Assert.Equal(61, harbour.m_keyframes.Count);
        Assert.Equal(530110, harbour.m_keyframes[1].m_nodes[37, KeyFrame.TX]);
        Assert.Equal(350, harbour.m_keyframes[0].m_nodes[43, KeyFrame.HEADING]);
        Assert.Equal(30, weather.GetLength(0));
        Assert.Equal(0, weather[19, Thing.WEATHER_RAIN_VALUE]);
        Assert.Equal(1, weather[20, Thing.WEATHER_RAIN_VALUE]);
        Assert.Contains(counts, c => c.s0 == "comet/hull" && c.i1 == 2);

        Scenario railway = load(new ScenarioLoader(), "railway.scenario");
        // Driven and codriver lists hold node rows, not the ids written in the XML. Record 10's
        // parameters come back as four values, the last two 0.
        NodeRecordNew wheels = railway.m_nodetable.m_noderecords[6];
        Assert.Equal(new int[] { 8, 10, 11, 12 }, wheels.m_drivennodes);
        NodeRecordNew valvegear = railway.m_nodetable.m_noderecords[11];
        Assert.Equal("walschaerts", valvegear.m_drivenfunctiontype);
        Assert.Equal(new int[] { 13 }, valvegear.m_codrivernodes);
        Assert.Equal(new double[] { 0.4, 2.5, 0, 0 }, railway.m_nodetable.m_noderecords[10].m_drivenparameters);

        ThingTrainViewer train = railway.m_manualtrain;
        Assert.Same(railway, train.m_scenario);
        Assert.Equal(3, train.m_trainroute.m_arcs.Count);
        // The route holds three arcs, but only one of them is in the list kept for the train.
        Assert.Single(train.m_trainroute.m_arcsfortrain);
        Assert.Equal(540088, train.m_trainstatevmanual[1, 0]);
        ThingLocomotiveViewer rocket = Assert.IsType<ThingLocomotiveViewer>(train.m_thingcomponents[0].m_thing);
        Assert.Equal(-3, rocket.m_leadingwheelsbogiespositionmin);
        Assert.Equal(3, rocket.m_leadingwheelsbogiespositionmax);
        Assert.Equal("Carriage", train.m_thingcomponents[1].m_thing.m_name);
        Assert.Equal(3, railway.m_walschaertsreversertables[0].m_tablelength0);
        Assert.Equal(-12, railway.m_walschaertsreversertables[0].m_walschaertsreversertable[2, 0, 0]);
        Assert.Equal(45, railway.m_keyframes[3].m_nodes[24, KeyFrame.ROT]);
    }

    /// <summary>
    /// Node ids 30, 10 and 20 stand out of order, and parents, driven nodes and codrivers refer to
    /// ids, so the loader has to map each id to the row where its record stands. Each keyframe node
    /// carries five doubles.
    /// </summary>
    const string Inline = @"<scenario title=""Inline"" startsecondsfrommidnight=""100"">
  <nodetable><noderecords numrecords=""3"">
    <noderec id=""30"" type=""RX"" thingname=""a"" parent=""-1"" isdriver=""true"" drivennodes=""10""/>
    <noderec id=""10"" type=""T"" thingname=""a"" parent=""30"" isdriven=""true"" drivenfunction=""linear, 2 1""
        hascodrivers=""true"" codrivernodes=""20""/>
    <noderec id=""20"" type=""RZ"" thingname=""a"" parent=""10""/>
  </noderecords></nodetable>
  <thingtable/>
  <keyframes numkeyframes=""2"">
    <kf id=""0""><node id=""30"" type=""RX"" doubles=""0 0 0 10 0""/><node id=""10"" type=""T"" doubles=""1 2 3 0 0""/></kf>
    <kf id=""1""><node id=""30"" type=""RX"" doubles=""0 0 0 20 0""/><node id=""10"" type=""T"" doubles=""4 5 6 0 0""/></kf>
  </keyframes>
</scenario>";

    [Fact]
    public void ReadsInlineKeyframesAndTurnsNodeIdsIntoRows()
    {
        Scenario scenario = new ScenarioLoader().loadScenarioFromXML(Inline);

        Assert.Equal(2, scenario.m_keyframes.Count);
        // Keyframe 1 gives node 30 (row 0) the doubles 0 0 0 20 0 and node 10 (row 1) the doubles
        // 4 5 6 0 0, so ROT reads 20 and TY reads 5.
        Assert.Equal(20, scenario.m_keyframes[1].m_nodes[0, KeyFrame.ROT]);
        Assert.Equal(5, scenario.m_keyframes[1].m_nodes[1, KeyFrame.TY]);
        List<NodeRecordNew> records = scenario.m_nodetable.m_noderecords;
        // Rows follow the order of the records: id 30 is row 0, 10 is row 1 and 20 is row 2. So
        // parent 30 becomes 0 and parent 10 becomes 1, while the root's -1 stays.
        Assert.Equal(-1, records[0].m_parent);
        Assert.Equal(0, records[1].m_parent);
        Assert.Equal(1, records[2].m_parent);
        Assert.Equal(new int[] { 1 }, records[0].m_drivennodes);
        Assert.Equal(new int[] { 2 }, records[1].m_codrivernodes);
        // Beside the row list, m_drivennodeids keeps the raw id 10.
        Assert.Equal(new List<int> { 10 }, records[0].m_drivennodeids);

        // decimal points whatever the culture, and values apart by several spaces
        CultureInfo culture = CultureInfo.CurrentCulture;
        // This culture has a comma decimal separator and a dot group separator. A parse bound to
        // the current culture would not read 5.5 or 0.5 as those values, so the expected results
        // show that numbers are read independently of the culture.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try
        {
            scenario = new ScenarioLoader().loadScenarioFromXML(Inline.Replace("\"100\"", "\"100\" keyframespersecond=\"0.5\"")
                .Replace("\"4 5 6 0 0\"", "\"4  5.5 6 0 0\""));
        }
        finally
        {
            // The culture is restored in finally, so a failing load cannot leave the comma culture
            // set for later code on this thread.
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(0.5, scenario.m_keyframespersecond);
        // The double space in "4  5.5" must not give an empty value that would shift TY and TZ
        // along by one.
        Assert.Equal(new double[] { 4, 5.5, 6 }, new[] { KeyFrame.TX, KeyFrame.TY, KeyFrame.TZ }.Select(k => scenario.m_keyframes[1].m_nodes[1, k]));
    }

    [Fact]
    public void LeavesOutATrainWhoseComponentsDoNotMatchItsCount()
    {
        // Raising numcomponents from 2 to 3 leaves the train with fewer components than it
        // declares.
        string xml = File.ReadAllText(Path.Combine(Viewer.Samples, "railway.scenario"))
            .Replace("length=\"20\" numcomponents=\"2\"", "length=\"20\" numcomponents=\"3\"");
        StringWriter log = new StringWriter();
        TextWriter stderr = Console.Error;
        // The loader's message goes to standard error. It is captured here and the old writer is
        // restored in finally.
        Console.SetError(log);
        Scenario scenario;
        try
        {
            scenario = new ScenarioLoader().loadScenarioFromXML(xml);
        }
        finally
        {
            Console.SetError(stderr);
        }

        // The whole train is dropped: there is no manual train, and the thing table ends with
        // three things.
        Assert.Null(scenario.m_manualtrain);
        Assert.Equal(3, scenario.m_thingtable.m_things.Count);
        Assert.Contains("Mismatched number of components in train", log.ToString());
    }

    [Fact]
    public void ExpandsTheZeroCountedRunsOfAKeyframeArray()
    {
        // The header asks for 2 x 2 x 3 = 12 values, and "nZ" stands for n zeros. The input 1, 4Z,
        // 2, 3Z, 5, 2Z expands to 1 0 0 0 0 2 0 0 0 5 0 0, which is filled in row-major order.
        double[,,] doubles = Utilities.loadArray3DFromString("2 2 3\n1 4Z 2 3Z 5 2Z");

        Assert.Equal(new double[,,] { { { 1, 0, 0 }, { 0, 0, 2 } }, { { 0, 0, 0 }, { 5, 0, 0 } } }, doubles);
    }
}
