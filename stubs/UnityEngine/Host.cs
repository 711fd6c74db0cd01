// Stands in for Unity (UnityEngine): Unity is not rebuilt here. The host's part: the
// log, the frame clock, the keys and mouse, the immediate-mode GUI "screen", and the
// frame loop that Unity runs over every script. The player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int height = 768;
    }

    public enum KeyCode
    {
        B, N, V, UpArrow, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_keysdown = new HashSet<KeyCode>();

        // true in the frame in which the key is pressed
        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysdown.Contains(key);
        }
    }

    // what the GUI drew in a frame: a window, label or button, its screen rect and text
    public class GUIDrawing
    {
        public string kind;
        public Rect rect;
        public string text;

        public override string ToString()
        {
            return kind + " " + rect + " " + text;
        }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static float s_originx, s_originy;

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            record("Window", clientRect, text);
            s_originx = clientRect.x;
            s_originy = clientRect.y;
            func(id);
            s_originx = 0;
            s_originy = 0;
            return clientRect;
        }

        public static void Label(Rect position, string text)
        {
            record("Label", position, text);
        }

        // true in the frame in which a mouse click falls inside the button
        public static bool Button(Rect position, string text)
        {
            Rect screen = record("Button", position, text);
            return FrameLoop.s_click != null && screen.Contains(FrameLoop.s_click[0], FrameLoop.s_click[1]);
        }

        static Rect record(string kind, Rect position, string text)
        {
            Rect screen = new Rect(position.x + s_originx, position.y + s_originy, position.width, position.height);
            FrameLoop.drawings.Add(new GUIDrawing { kind = kind, rect = screen, text = text });
            return screen;
        }
    }

    // Unity's frame loop: Awake, Start (before the first Update; an IEnumerator Start runs
    // as a coroutine, one step a frame), Update and OnGUI, found by name on every script.
    public static class FrameLoop
    {
        public static readonly List<GameObject> gameObjects = new List<GameObject>();
        public static readonly List<GUIDrawing> drawings = new List<GUIDrawing>();
        internal static float[] s_click;

        public static void clear()
        {
            gameObjects.Clear();
            drawings.Clear();
        }

        // one frame of dt seconds, with the keys pressed in it and a mouse click at a GUI point
        public static void step(float dt, IEnumerable<KeyCode> keys = null, float[] click = null)
        {
            Time.deltaTime = dt;
            Input.s_keysdown.Clear();
            if (keys != null) Input.s_keysdown.UnionWith(keys);
            s_click = click;
            drawings.Clear();

            for (List<MonoBehaviour> starting = scripts(false); starting.Count > 0; starting = scripts(false))
            {
                foreach (MonoBehaviour script in starting)
                {
                    script.m_started = true;
                    call(script, "Awake");
                    script.m_coroutine = call(script, "Start") as IEnumerator;
                }
            }
            foreach (MonoBehaviour script in scripts(true)) call(script, "Update");
            foreach (MonoBehaviour script in scripts(true))
            {
                if (script.m_coroutine != null && !script.m_coroutine.MoveNext()) script.m_coroutine = null;
            }
            foreach (MonoBehaviour script in scripts(true)) call(script, "OnGUI");
        }

        // the scripts of the active GameObjects, started or not yet started
        static List<MonoBehaviour> scripts(bool started)
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject go in gameObjects.ToArray())
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour script = c as MonoBehaviour;
                    if (go.activeSelf && script != null && script.m_started == started) scripts.Add(script);
                }
            }
            return scripts;
        }

        static object call(MonoBehaviour script, string name)
        {
            for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        return m.Invoke(script, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            return null;
        }
    }
}
