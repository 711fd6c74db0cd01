/*
 * Drives the scenario viewer for the tests the way the player would, stepping a frame loop over a
 * GameObject that holds the script. It also finds the samples folder, writes altered copies of the
 * harbour scenario, and reads the nodes and the drawn GUI texts. The script's file path is static,
 * and the frame loop's drawings are shared, so tests in parallel would disturb each other.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// runs the viewer as the player does: a GameObject with the script, driven by the frame loop
static class Viewer
{
    public static readonly string Samples = findSamples();

    /// <summary>
    /// Walks up from the build output folder to the nearest ancestor that has a samples folder.
    /// </summary>
    static string findSamples()
    {
        DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(d.FullName, "samples")))
        {
            d = d.Parent;
        }
        return Path.Combine(d.FullName, "samples");
    }

    public static ScenarioControlScript start(string path, Action<ScenarioControlScript> settings = null)
    {
        FrameLoop.clear();
        // The path is set before the component is added. Null leaves the script to use its own
        // settings, as the server tests do.
        ScenarioControlScript.m_filepath = path;
        ScenarioControlScript script = new GameObject("ScenarioViewer").AddComponent<ScenarioControlScript>();
        if (settings != null)
        {
            settings(script);
        }
        // One 0.1 s step runs the first frame, so callers find the scenario already loaded and its
        // GUI drawn.
        FrameLoop.step(0.1f);
        return script;
    }

    public static void run(int frames, float dt, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            FrameLoop.step(dt, keys);
        }
    }

    // a copy of the harbour scenario with one text replaced, beside its keyframes
    public static string harbourWith(string from, string to)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // Replace changes every occurrence of the text. The keyframes file is copied into the same
        // folder.
        File.WriteAllText(Path.Combine(folder, "harbour.scenario"), File.ReadAllText(Path.Combine(Samples, "harbour.scenario")).Replace(from, to));
        File.Copy(Path.Combine(Samples, "harbour_floats_array.txt"), Path.Combine(folder, "harbour_floats_array.txt"));
        return Path.Combine(folder, "harbour.scenario");
    }

    public static Transform node(ScenarioControlScript script, int scenario, int n)
    {
        return script.m_scenarios[scenario].m_p3Dnodes[n].transform;
    }

    public static string[] texts(string kind)
    {
        // The drawings come back in drawing order, so [0] is the first of that kind.
        return FrameLoop.drawings.Where(d => d.kind == kind).Select(d => d.text).ToArray();
    }
}
