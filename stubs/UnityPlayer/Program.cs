// Plays Unity's part for the Scenario Viewer (Unity is not rebuilt): creates a GameObject
// with ScenarioControlScript, gives the script its settings from the arguments, runs the
// stand-in's frame loop, and prints what the GUI drew and, at the end, the scene (each
// GameObject's world position and rotation, whether it is active, and its camera).
//   UnityPlayer [--frames N] [--dt S] [--every N] [--api URL --files URL --days MASK
//               --from S --until S --utm X Y R] <scenario file or URL>
// Standard input, when given, holds one line a frame: the KeyCode names of the keys
// pressed in that frame, and "click X Y" for a mouse click at a GUI point.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 100, every = 10;
        float dt = 0.1f;
        GameObject viewer = new GameObject("ScenarioViewer");
        ScenarioControlScript script = viewer.AddComponent<ScenarioControlScript>();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--frames": frames = int.Parse(args[++i]); break;
                case "--dt": dt = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                case "--every": every = int.Parse(args[++i]); break;
                case "--api": script.m_apiurl = args[++i]; break;
                case "--files": script.m_fileshosturl = args[++i]; break;
                case "--days": script.m_daysmask = args[++i]; break;
                case "--from": script.m_fromsecs = int.Parse(args[++i]); break;
                case "--until": script.m_untilsecs = int.Parse(args[++i]); break;
                case "--utm":
                    script.m_UTMx = int.Parse(args[++i]);
                    script.m_UTMy = int.Parse(args[++i]);
                    script.m_range = int.Parse(args[++i]);
                    break;
                default: ScenarioControlScript.m_filepath = args[i]; break;
            }
        }
        if (ScenarioControlScript.m_filepath == null && script.m_apiurl == null)
        {
            Console.Error.WriteLine("usage: UnityPlayer [--frames N] [--dt S] [--every N] [--api URL --files URL --days MASK --from S --until S --utm X Y R] <scenario file or URL>");
            return 2;
        }

        for (int f = 1; f <= frames; f++)
        {
            List<KeyCode> keys = new List<KeyCode>();
            float[] click = null;
            string line = Console.IsInputRedirected ? Console.In.ReadLine() : null;
            string[] words = (line ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int w = 0; w < words.Length; w++)
            {
                KeyCode key;
                if (words[w] == "click" && w + 2 < words.Length)
                {
                    click = new float[] { float.Parse(words[w + 1], CultureInfo.InvariantCulture), float.Parse(words[w + 2], CultureInfo.InvariantCulture) };
                    w += 2;
                }
                else if (Enum.TryParse(words[w], out key))
                {
                    keys.Add(key);
                }
            }
            FrameLoop.step(dt, keys, click);
            if (f % every == 0 || f == frames)
            {
                Console.WriteLine("--- frame " + f + " ---");
                foreach (GUIDrawing drawing in FrameLoop.drawings)
                {
                    Console.WriteLine(drawing);
                }
            }
        }

        Console.WriteLine("--- scene ---");
        foreach (GameObject go in FrameLoop.gameObjects)
        {
            if (go.transform.parent == null)
            {
                print(go.transform, "");
            }
        }
        return 0;
    }

    static void print(Transform t, string indent)
    {
        Camera camera = t.gameObject.GetComponent<Camera>();
        Console.WriteLine(indent + t.gameObject.name + " position " + t.position + " rotation " + t.eulerAngles
            + (t.gameObject.activeSelf ? "" : " inactive") + (camera == null ? "" : camera.enabled ? " camera on" : " camera off"));
        for (int i = 0; i < t.childCount; i++)
        {
            print(t.GetChild(i), indent + "  ");
        }
    }
}
