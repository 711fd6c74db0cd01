/*
 * Start picks one source: the web database when m_apiurl is set, a URLFileLoader when m_filepath
 * is an http(s) URL, or a local file. The loader's text is handed to openFromURL later, from
 * Update. Every successful open ends in startScenarios. It registers the Walschaerts tables, turns
 * each scenario's node table into a GameObject hierarchy under a root named after its title, and
 * sets m_started, which gates Update and OnGUI. Each frame, Update advances the shared m_time and,
 * for each scenario in turn, makes it current, blends its keyframes onto the nodes and applies the
 * keys to its manual ship and train. The instant_node and driven_node setters write through
 * node(), which uses that current scenario, so they rely on setCurrentScenario having run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

// ------------------------------------------------------
//
// ScenarioControlScript - the viewer's main script: opens the scenarios,
// builds their scene graph, plays their keyframes against the clock and
// lets the user steer the manual ship and drive the manual train
//
// ------------------------------------------------------
public class ScenarioControlScript : MonoBehaviour
{
    public static string m_filepath;
    public static Color m_backgroundColor = new Color(0.6f, 0.75f, 0.9f);

    // the web database: when m_apiurl is set, the scenarios come from it
    public string m_apiurl;
    /// <summary>
    /// Passed to DB4WebInterface.GetOBJModels, so it matters only when models come from the
    /// database.
    /// </summary>
    public string m_fileshosturl;
    /// <summary>
    /// These query values go to DB4WebInterface.GetScenarios. The default of 86400 seconds for
    /// m_untilsecs covers a whole day, and after a database open m_fromsecs also becomes the
    /// starting m_time.
    /// </summary>
    public string m_daysmask = "1111111";
    public int m_fromsecs;
    public int m_untilsecs = 86400;
    public int m_UTMx, m_UTMy, m_range;

    // node type codes; ThingTrainViewer switches on those of the nodes that the wheels drive
    public const int NODE_MODEL = 0;
    public const int NODE_T_UTM_RY_HEADING = 1;
    public const int NODE_T_RY = 2;
    public const int NODE_T_RZ = 3;
    public const int NODE_RX_U3D_REVERSE = 4;
    public const int NODE_RY_U3D_REVERSE = 5;
    public const int NODE_RZ = 6;
    public const int NODE_T_RY_U3D_REVERSE = 7;
    public const int NODE_T = 12;
    public const int NODE_RX = 20;
    public const int NODE_S = 21;
    public const int NODE_RX_S = 22;
    public const int NODE_LOCO_COMMON_16_PJ_RX = 25;

    /// <summary>
    /// Refers to the current scenario's array; setCurrentScenario assigns it for each scenario in
    /// every frame.
    /// </summary>
    public int[] m_intnodetypes;
    public List<Scenario> m_scenarios = new List<Scenario>();
    /// <summary>
    /// startScenarios sets it to the earliest scenario start, and a database open then resets it to
    /// m_fromsecs.
    /// </summary>
    public double m_time; // the viewer's time, seconds from midnight
    public List<Viewpoint> m_viewpoints = new List<Viewpoint>();
    /// <summary>
    /// Index into m_viewpoints of the only viewpoint whose camera is enabled.
    /// </summary>
    public int m_currentviewpoint;

    /// <summary>
    /// node() writes into this scenario's m_nodedoubles, and walschaerts() reads its node table.
    /// </summary>
    Scenario m_scenario; // the scenario whose nodes are being set
    /// <summary>
    /// Non-null only while a remote scenario file is awaited; Update clears it before opening the
    /// text, so openFromURL runs once.
    /// </summary>
    URLFileLoader m_urlfileloader;
    /// <summary>
    /// URL prefix ending in a slash, to which model paths are appended; it is not set on a database
    /// open, where models come from the database.
    /// </summary>
    string m_modelbaseurl;
    /// <summary>
    /// Stays false after any failed open, so nothing plays and no GUI is drawn.
    /// </summary>
    bool m_started = false;

    public static void DebugPrintLn(string str)
    {
        Debug.Log(str);
    }

    public static void DebugNodePrintLn(string str)
    {
        Debug.Log(str);
    }

    /// <summary>
    /// The relative file name resolves against the working directory, and every call appends to the
    /// file, creating it if it is missing.
    /// </summary>
    public static void DebugFilePrintLn(string str)
    {
        File.AppendAllText("ScenarioViewerDebug.txt", str + "\n");
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(m_apiurl))
        {
            openFromDatabase();
        }
        else if (m_filepath.StartsWith("http://") || m_filepath.StartsWith("https://"))
        {
            // Only the loader is added here; the scenario opens in a later Update once the loader
            // has text.
            m_urlfileloader = gameObject.AddComponent<URLFileLoader>();
        }
        else
        {
            openFromLocal();
        }
    }

    void openFromLocal()
    {
        ScenarioLoader loader = new ScenarioLoader();
        // The file's absolute directory with a trailing slash, used both by the loader and, as a
        // file URI, for model paths.
        string folder = Path.GetDirectoryName(Path.GetFullPath(m_filepath)) + "/";
        Scenario scenario = loader.loadScenarioFromLocal(folder, m_filepath);
        if (scenario == null)
        {
            fail("Cannot open scenario " + m_filepath);
            return;
        }
        // Keyframes come from the separate doubles file only when the scenario file itself held
        // none; a null result leaves the list empty.
        if (scenario.m_keyframes.Count == 0)
        {
            addKeyFrames(loader, scenario, loader.loadKeyFrameDoubles());
        }
        // Without a weather file, a 1×4 array of zeros is used, so updateManual clamps every
        // weather row to 0.
        scenario.m_stateweather = loader.loadStateWeatherDoublesFromLocal() ?? new double[1, 4];
        scenario.m_multiplemodels = loader.loadMultipleModelsFileFromLocal();
        scenario.m_hasMultiplemodels = scenario.m_multiplemodels != null;
        m_modelbaseurl = new Uri(folder).AbsoluteUri;
        startScenarios(new List<Scenario> { scenario });
    }

    void openFromURL(string xmltext)
    {
        ScenarioLoader loader = new ScenarioLoader();
        Scenario scenario = loader.loadScenarioFromXML(xmltext);
        if (scenario == null)
        {
            fail("Cannot open scenario " + m_filepath);
            return;
        }
        m_modelbaseurl = m_filepath.Substring(0, m_filepath.LastIndexOf('/') + 1);
        if (scenario.m_keyframes.Count == 0)
        {
            string name = m_filepath.Substring(m_modelbaseurl.Length).Replace(".scenario", string.Empty);
            WWW www = new WWW(m_modelbaseurl + name + "_floats_array.txt");
            if (string.IsNullOrEmpty(www.error))
            {
                addKeyFrames(loader, scenario, Utilities.loadArray3DFromString(www.text));
            }
            else
            {
                DebugPrintLn("No keyframes for " + m_filepath + ": " + www.error);
            }
        }
        // A URL open never reads weather, so updateManual always uses weather row 0 here.
        scenario.m_stateweather = new double[1, 4];
        startScenarios(new List<Scenario> { scenario });
    }

    void openFromDatabase()
    {
        List<Scenario> scenarios;
        try
        {
            // Any exception here, like an empty result below, ends in a dialog, with nothing
            // started.
            scenarios = DB4WebInterface.GetScenarios(m_daysmask, m_fromsecs, m_untilsecs, m_UTMx, m_UTMy, m_range, m_apiurl);
        }
        catch (Exception e)
        {
            fail("Cannot get scenarios from " + m_apiurl + ": " + e.Message);
            return;
        }
        if (scenarios.Count == 0)
        {
            fail("No scenario at " + m_apiurl + " for this time and place");
            return;
        }
        foreach (Scenario scenario in scenarios)
        {
            scenario.m_stateweather = new double[1, 4];
        }
        startScenarios(scenarios);
        // Set after startScenarios so that it overrides the earliest start computed there, and
        // playback begins at the query's from-time.
        m_time = m_fromsecs;
    }

    static void addKeyFrames(ScenarioLoader loader, Scenario scenario, double[,,] doubles)
    {
        if (doubles == null)
        {
            return;
        }
        // One keyframe is made for each index of the first dimension.
        for (int i = 0; i < doubles.GetLength(0); i++)
        {
            scenario.m_keyframes.Add(loader.createKeyFrame(doubles, i));
        }
    }

    void fail(string reason)
    {
        ErrorReporter.report(reason);
        // The caller returns right after this, so m_started stays false.
        gameObject.AddComponent<MessageDialog>().Open("Scenario Viewer", reason);
    }

    void startScenarios(List<Scenario> scenarios)
    {
        m_scenarios = scenarios;
        // Tables are registered under their names in UtilitiesScenarioViewer, where walschaerts()
        // later looks them up by the node's thing name.
        UtilitiesScenarioViewer.clearWalschaertsReverserT_RZ();
        List<SGNode> sgnodes = new List<SGNode>();
        // Starting from MaxValue lets Math.Min find the earliest start: starts of 3600 and 1800
        // give 1800.
        m_time = double.MaxValue;
        foreach (Scenario scenario in scenarios)
        {
            if (scenario.m_walschaertsreversertables != null)
            {
                foreach (WalschaertsTableNamed w in scenario.m_walschaertsreversertables)
                {
                    UtilitiesScenarioViewer.addWalschaertsReverserT_RZ(w.m_name, w.m_walschaertsreversertable,
                        w.m_tablelength0, w.m_tablelength1, w.m_tablelength2, w.m_reverserangles);
                }
            }
            DebugFilePrintLn(scenario.printString());
            buildSceneGraph(scenario, sgnodes);
            m_time = Math.Min(m_time, scenario.m_startsecondsfrommidnight);
        }
        // Prints the nodes of all scenarios together.
        SGNode.printTable(sgnodes);
        // Enables only the first viewpoint's camera; with no viewpoints the loop does nothing.
        setViewpoint(0);
        m_started = true;
    }

    void buildSceneGraph(Scenario scenario, List<SGNode> sgnodes)
    {
        List<NodeRecordNew> records = scenario.m_nodetable.m_noderecords;
        int n = records.Count;
        GameObject root = new GameObject(scenario.m_title);
        scenario.m_p3Dnodes = new GameObject[n];
        scenario.m_v3dnode_T = new Vector3[n];
        scenario.m_v3dnode_S = new Vector3[n];
        scenario.m_intnodetypes = new int[n];
        // Every GameObject is created before any is parented, so a node may name a parent that
        // comes later in the table.
        for (int i = 0; i < n; i++)
        {
            scenario.m_p3Dnodes[i] = new GameObject("node" + i + "_" + records[i].m_nodetype);
            // Scale starts at 1,1,1, while m_v3dnode_T stays at zero.
            scenario.m_v3dnode_S[i] = new Vector3(1, 1, 1);
            scenario.m_intnodetypes[i] = getIntNodeType(records[i].m_nodetype);
        }
        for (int i = 0; i < n; i++)
        {
            NodeRecordNew nr = records[i];
            // m_parent is read as a row index. A value out of range, such as -1, attaches the node
            // to the scenario's root.
            GameObject parent = nr.m_parent >= 0 && nr.m_parent < n ? scenario.m_p3Dnodes[nr.m_parent] : root;
            scenario.m_p3Dnodes[i].transform.parent = parent.transform;
            sgnodes.Add(new SGNode(i, nr.m_nodetype, nr.m_parent, scenario.m_p3Dnodes[i]));
            // Unknown type strings also count as NODE_MODEL, so any such node with a model name
            // loads models.
            if (scenario.m_intnodetypes[i] == NODE_MODEL && !string.IsNullOrEmpty(nr.m_modelname))
            {
                addModels(scenario, nr, scenario.m_p3Dnodes[i]);
            }
        }

        if (!scenario.m_showshipwakes)
        {
            foreach (Thing thing in scenario.m_thingtable.m_things)
            {
                // Runs before the loop below copies each record's m_isactive onto its GameObject.
                thing.identifyInactiveNodes(scenario);
            }
        }
        for (int i = 0; i < n; i++)
        {
            scenario.m_p3Dnodes[i].SetActive(records[i].m_isactive);
        }

        foreach (Thing thing in scenario.m_thingtable.m_things)
        {
            // Viewpoints from all scenarios go into one shared list, in scenario and then thing
            // order, which the V key cycles through.
            for (int v = 0; v < thing.m_viewpointset.size(); v++)
            {
                Viewpoint vp = thing.getViewpoint(v);
                if (vp is ViewpointStatic)
                {
                    thing.addViewpointToScenegraph((ViewpointStatic)vp, scenario.m_p3Dnodes, scenario);
                }
                else
                {
                    // Any viewpoint that is not ViewpointStatic is cast to ViewpointDynamic;
                    // another type would throw InvalidCastException.
                    thing.addViewpointToScenegraph((ViewpointDynamic)vp, scenario.m_p3Dnodes, scenario);
                }
                m_viewpoints.Add(vp);
            }
        }

        Thing manualthing = scenario.m_thingtable.getManuallyControlledThing();
        if (manualthing != null)
        {
            // The manual ship's state starts from the scenario's keyframes and node table.
            manualthing.initialiseStateManual(scenario.m_keyframes, scenario.m_nodetable);
        }
        if (scenario.m_manualtrain != null)
        {
            // Gives the manual train a reference to this viewer.
            scenario.m_manualtrain.m_scenarioviewer = this;
        }
    }

    static int getIntNodeType(string type)
    {
        switch (type)
        {
            case "T_UTM_RY_HEADING": return NODE_T_UTM_RY_HEADING;
            case "T_RY": return NODE_T_RY;
            case "T_RZ": return NODE_T_RZ;
            case "RX_U3D_REVERSE": return NODE_RX_U3D_REVERSE;
            case "RY_U3D_REVERSE": return NODE_RY_U3D_REVERSE;
            case "RZ": return NODE_RZ;
            case "T_RY_U3D_REVERSE": return NODE_T_RY_U3D_REVERSE;
            case "T": return NODE_T;
            case "RX": return NODE_RX;
            case "S": return NODE_S;
            case "RX_S": return NODE_RX_S;
            case "LOCO_COMMON_16_PJ_RX": return NODE_LOCO_COMMON_16_PJ_RX;
            // Covers "MODEL" and any unknown string: "FOO" gives 0.
            default: return NODE_MODEL;
        }
    }

    void addModels(Scenario scenario, NodeRecordNew nr, GameObject node)
    {
        List<GameObject> models = new List<GameObject>();
        if (!string.IsNullOrEmpty(m_apiurl))
        {
            // A null result leaves the empty list, so the node gets no model.
            models = DB4WebInterface.GetOBJModels(this, nr.m_thingname, nr.m_modelname, m_fileshosturl) ?? models;
        }
        else
        {
            // Local and URL opens read models from models/<thing>/<model>.obj under
            // m_modelbaseurl.
            string modelurl = m_modelbaseurl + "models/" + nr.m_thingname + "/" + nr.m_modelname;
            List<string> urls = new List<string> { modelurl + ".obj" };
            if (scenario.m_hasMultiplemodels)
            {
                foreach (StringIntPair counted in scenario.m_multiplemodels)
                {
                    // The loop condition checks the name on every pass, so only a matching entry
                    // adds files. The entry ("ship/hull", 3) adds hull__2.obj and hull__3.obj
                    // after hull.obj.
                    for (int which = 2; counted.s0.Equals(nr.m_thingname + "/" + nr.m_modelname) && which <= counted.i1; which++)
                    {
                        urls.Add(modelurl + "__" + which + ".obj");
                    }
                }
            }
            foreach (string url in urls)
            {
                GameObject model = loadModelOBJ(url);
                // A model that failed to load is skipped, so the remaining ones still attach.
                if (model != null)
                {
                    models.Add(model);
                }
            }
        }
        foreach (GameObject model in models)
        {
            model.transform.parent = node.transform;
        }
    }

    // an OBJ model: its vertices, and its faces as triangles
    public GameObject loadModelOBJ(string url)
    {
        WWW www = new WWW(url);
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugPrintLn("Cannot read model " + url + ": " + www.error);
            return null;
        }
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        foreach (string line in www.text.Split('\n'))
        {
            // Splitting on '\r' as well lets CRLF files parse, and RemoveEmptyEntries absorbs
            // repeated spaces.
            string[] t = line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            // A vertex line needs three coordinates and a face line at least three vertices, which
            // is why both test t.Length >= 4.
            if (t.Length >= 4 && t[0] == "v")
            {
                vertices.Add(new Vector3(float.Parse(t[1], CultureInfo.InvariantCulture),
                    float.Parse(t[2], CultureInfo.InvariantCulture), float.Parse(t[3], CultureInfo.InvariantCulture)));
            }
            else if (t.Length >= 4 && t[0] == "f")
            {
                for (int k = 2; k + 1 < t.Length; k++)
                {
                    triangles.AddRange(new int[] { objIndex(t[1]), objIndex(t[k]), objIndex(t[k + 1]) });
                }
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        // Named after the file without its extension: .../ship/hull__2.obj gives "hull__2".
        GameObject go = new GameObject(Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath));
        go.AddComponent<MeshFilter>().mesh = mesh;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    static int objIndex(string token)
    {
        // OBJ indices start at 1 and may carry texture and normal parts, so "12/5/7" gives 11.
        return int.Parse(token.Split('/')[0], CultureInfo.InvariantCulture) - 1;
    }

    void setViewpoint(int i)
    {
        m_currentviewpoint = i;
        for (int v = 0; v < m_viewpoints.Count; v++)
        {
            m_viewpoints[v].m_camera.enabled = v == i;
        }
    }

    void setCurrentScenario(Scenario scenario)
    {
        m_scenario = scenario;
        // Must run before node() or walschaerts() is used for this scenario.
        m_intnodetypes = scenario.m_intnodetypes;
    }

    void Update()
    {
        if (m_urlfileloader != null && m_urlfileloader.m_filetext != null)
        {
            string xmltext = m_urlfileloader.m_filetext;
            // Cleared before the open, so a failing openFromURL is not retried on every frame.
            m_urlfileloader = null;
            openFromURL(xmltext);
        }
        if (!m_started)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.V) && m_viewpoints.Count > 0)
        {
            // Wraps around: with 3 viewpoints, index 2 steps to 0.
            setViewpoint((m_currentviewpoint + 1) % m_viewpoints.Count);
        }
        // Every scenario shares this clock, which advances by real frame time.
        m_time += Time.deltaTime;
        foreach (Scenario scenario in m_scenarios)
        {
            setCurrentScenario(scenario);
            playKeyFrames(scenario);
            updateManual(scenario);
        }
    }

    // interpolate the keyframes around the time and apply them to the nodes
    void playKeyFrames(Scenario scenario)
    {
        int nkeyframes = scenario.m_keyframes.Count;
        if (nkeyframes == 0)
        {
            return;
        }
        // Start 3600, 2 keyframes per second and m_time 3610.25 give position 20.5, so frames 20
        // and 21 are blended half and half. The clamp holds frame 0 before the start and the last
        // frame after the end, where both frames are the same.
        double position = (m_time - scenario.m_startsecondsfrommidnight) * scenario.m_keyframespersecond;
        position = Math.Max(0, Math.Min(nkeyframes - 1, position));
        int k0 = (int)position;
        double f = position - k0;
        double[,] nodes0 = scenario.m_keyframes[k0].m_nodes;
        double[,] nodes1 = scenario.m_keyframes[Math.Min(k0 + 1, nkeyframes - 1)].m_nodes;
        List<NodeRecordNew> records = scenario.m_nodetable.m_noderecords;
        double[] d = new double[KeyFrame.NUMDOUBLES];
        // Only nodes present both in the table and in the keyframe are played.
        for (int n = 0; n < Math.Min(records.Count, nodes0.GetLength(0)); n++)
        {
            // Manual nodes are left to updateManual.
            if (!records[n].m_isactive || records[n].m_ismanualnode)
            {
                continue;
            }
            for (int j = 0; j < KeyFrame.NUMDOUBLES; j++)
            {
                d[j] = nodes0[n, j] + f * (nodes1[n, j] - nodes0[n, j]);
            }
            int rot = KeyFrame.ROT;
            // Unlike the other values, the ROT value is blended by the difference
            // getSignedShortestAngleBetweenHeadings returns rather than by the plain difference.
            d[rot] = nodes0[n, rot] + f * Utilities.getSignedShortestAngleBetweenHeadings(nodes0[n, rot], nodes1[n, rot]);
            applyKeyFrameNode(scenario, n, d);
        }
    }

    void applyKeyFrameNode(Scenario scenario, int n, double[] d)
    {
        Transform t = scenario.m_p3Dnodes[n].transform;
        int TX = KeyFrame.TX, TY = KeyFrame.TY, TZ = KeyFrame.TZ, ROT = KeyFrame.ROT;
        int SX = KeyFrame.SX, SY = KeyFrame.SY, SZ = KeyFrame.SZ;
        // NODE_MODEL has no case, so model nodes are never moved here. The T, S, T_RZ and
        // RX_U3D_REVERSE cases set the transform directly, so they do not update m_nodedoubles.
        switch (scenario.m_intnodetypes[n])
        {
            case NODE_T_UTM_RY_HEADING:
                // UTM values are offset by the scenario's minimum: TX 500300 with minUTM_x 500000
                // gives x 300. The keyframe's TY goes to Unity z and TZ to Unity y, and a heading
                // of 90 becomes a Y rotation of 0.
                instant_node_t_utm_ry_heading(n, d[TX] - scenario.m_minUTM_x, d[TZ], d[TY] - scenario.m_minUTM_y, d[KeyFrame.HEADING] - 90);
                break;
            case NODE_RZ:
                instant_node_rz(n, d[ROT]);
                break;
            case NODE_RX_S:
                instant_node_rx_s(n, d[ROT], d[SX], d[SY], d[SZ]);
                break;
            case NODE_RX:
            case NODE_LOCO_COMMON_16_PJ_RX:
                instant_node_rx(n, d[ROT]);
                break;
            case NODE_T:
                t.localPosition = vector(d[TX], d[TY], d[TZ]);
                break;
            case NODE_S:
                t.localScale = vector(d[SX], d[SY], d[SZ]);
                break;
            case NODE_T_RY:
                // Passes ry before z, matching the parameter order of instant_node_t_ry.
                instant_node_t_ry(n, d[TX], d[TY], d[ROT], d[TZ]);
                break;
            case NODE_T_RZ:
                t.localPosition = vector(d[TX], d[TY], d[TZ]);
                t.localRotation = Quaternion.Euler(0, 0, (float)d[ROT]);
                break;
            case NODE_RX_U3D_REVERSE:
                t.localRotation = Quaternion.Euler(-(float)d[ROT], 0, 0);
                break;
            case NODE_RY_U3D_REVERSE:
                instant_node_ry_u3d_reverse(n, d[ROT]);
                break;
            case NODE_T_RY_U3D_REVERSE:
                instant_node_t_ry_u3d_reverse(n, d[TX], d[TY], d[TZ], d[ROT]);
                break;
        }
    }

    // the keys work the controls a step a press, within their limits; then the manual ship and train move
    void updateManual(Scenario scenario)
    {
        // Clamped to 0 before the start, then split into whole seconds and a fraction: 12.75 gives
        // 12 and 0.75.
        double secs = Math.Max(0, m_time - scenario.m_startsecondsfrommidnight);
        long nsecs = (long)secs;
        double f = secs - nsecs;
        Thing ship = scenario.m_thingtable.getManuallyControlledThing();
        if (ship != null)
        {
            // The ship and train share the arrow keys, so if a scenario has both, one press moves
            // both sets of controls.
            ship.m_throttle = keyStep(ship.m_throttle, KeyCode.UpArrow, KeyCode.DownArrow, ship.m_throttlemin, ship.m_throttlemax);
            ship.m_rudder = keyStep(ship.m_rudder, KeyCode.RightArrow, KeyCode.LeftArrow, ship.m_ruddermin, ship.m_ruddermax);
            ship.updateManualNodes(scenario.m_nodetable, scenario.m_p3Dnodes, scenario.m_v3dnode_T, scenario.m_v3dnode_S, Time.deltaTime, nsecs, f);
        }
        ThingTrainViewer train = scenario.m_manualtrain;
        if (train != null)
        {
            train.m_regulator = keyStep(train.m_regulator, KeyCode.UpArrow, KeyCode.DownArrow, train.m_regulatormin, train.m_regulatormax);
            train.m_reverser = keyStep(train.m_reverser, KeyCode.RightArrow, KeyCode.LeftArrow, train.m_reversermin, train.m_reversermax);
            train.m_brake = keyStep(train.m_brake, KeyCode.B, KeyCode.N, train.m_brakemin, train.m_brakemax);
            // Clamped to the last row of m_stateweather, while the ship gets nsecs unclamped.
            long weathersecs = Math.Min(nsecs, scenario.m_stateweather.GetLength(0) - 1);
            train.updateManualNodes(scenario.m_nodetable, scenario.m_p3Dnodes, scenario.m_v3dnode_T, scenario.m_v3dnode_S, Time.deltaTime, weathersecs, f);
        }
    }

    static double keyStep(double value, KeyCode up, KeyCode down, double min, double max)
    {
        // GetKeyDown is true only in the frame the key goes down, so a held key counts as one
        // step, and up and down pressed together cancel out.
        if (Input.GetKeyDown(up))
        {
            value += 1;
        }
        if (Input.GetKeyDown(down))
        {
            value -= 1;
        }
        // At max 5, value 5 plus one press of the up key stays 5.
        return Math.Max(min, Math.Min(max, value));
    }

    // the clock: the day of the scenario's start plus the viewer's seconds
    DTime getClock()
    {
        // Uses the first scenario's start day and needs at least one scenario.
        DTime day = new DTime(new TimeStamp(m_scenarios[0].m_simulationstartTime).getTime().jd, 0);
        return TimeServer.AddSeconds(day, m_time);
    }

    void OnGUI()
    {
        if (!m_started)
        {
            return;
        }
        Scenario scenario = m_scenarios[0];
        DTime clock = getClock();
        string clocktext = TimeServer.JdToYmdStr(clock.jd, scenario.m_timedisplay) + " " + TimeServer.JdToHmsCStr(clock.h24, scenario.m_timedisplay);
        if (GUI.Button(new Rect(10, 10, 300, 25), clocktext))
        {
            // ClickableTime: a click moves the time on by timestepnumclick units of timestepunitclick
            DTime next = TimeServer.AdjustedTimeC(clock, scenario.m_timestepnumclick, TimeServer.GetTIUCode(scenario.m_stimestepunitclick));
            // The step is turned back into seconds and added to m_time, so the keyframe playback
            // jumps with it.
            m_time += TimeServer.DurationInDSeconds(clock, next);
        }
        if (m_viewpoints.Count > 0)
        {
            GUI.Label(new Rect(10, 40, 300, 20), "Viewpoint: " + m_viewpoints[m_currentviewpoint].m_name);
        }
        float y = 70;
        foreach (Scenario s in m_scenarios)
        {
            Thing ship = s.m_thingtable.getManuallyControlledThing();
            if (ship != null)
            {
                label(ref y, ship.m_name + ": throttle " + ship.m_throttle + ", rudder " + ship.m_rudder);
                label(ref y, string.Format(CultureInfo.InvariantCulture, "speed {0:0.00} kn, heading {1:0.0}",
                    ship.m_statevmanual[Thing.MANUAL_SPEED] / Utilities.METRES_PER_SECOND_PER_KNOT, (Math.Round(ship.m_statevmanual[Thing.MANUAL_RY], 1) % 360 + 360) % 360));
            }
            ThingTrainViewer train = s.m_manualtrain;
            if (train != null)
            {
                label(ref y, train.m_name + ": regulator " + train.m_regulator + ", reverser " + train.m_reverser + ", brake " + train.m_brake);
                label(ref y, string.Format(CultureInfo.InvariantCulture, "speed {0:0.00} mph, distance {1:0.0} m, water {2:0.0} lb/min",
                    train.m_trainstatevmanual[0, Thing.MANUAL_SPEED] / Utilities.METRES_PER_SECOND_PER_MPH, train.m_trainstatevmanual[0, Thing.MANUAL_DISTANCE], train.m_waterrate_lbspermin));
                if (train.m_manual_wheelslipping)
                {
                    label(ref y, "WHEEL SLIP");
                }
            }
        }
    }

    static void label(ref float y, string text)
    {
        GUI.Label(new Rect(10, y, 400, 20), text);
        // Stacks the labels 20 pixels apart through the shared y.
        y += 20;
    }

    static Vector3 vector(double x, double y, double z)
    {
        return new Vector3((float)x, (float)y, (float)z);
    }

    // the node's transform, its values kept in the scenario's m_nodedoubles
    Transform node(int nnode, params double[] values)
    {
        // Values fill columns 0 onward in argument order, so a column's meaning depends on the
        // caller: t_ry stores x, y, ry, z, while t_ry_u3d_reverse stores x, y, z, ry.
        for (int i = 0; i < values.Length; i++)
        {
            m_scenario.m_nodedoubles[nnode, i] = values[i];
        }
        return m_scenario.m_p3Dnodes[nnode].transform;
    }

    public void instant_node_t_utm_ry_heading(int nnode, double x, double y, double z, double ry)
    {
        Transform t = node(nnode, x, y, z, ry);
        t.localPosition = vector(x, y, z);
        t.localRotation = Quaternion.Euler(0, (float)ry, 0);
    }

    public void instant_node_rz(int nnode, double rz)
    {
        node(nnode, rz).localRotation = Quaternion.Euler(0, 0, (float)rz);
    }

    public void instant_node_rx(int nnode, double rx)
    {
        node(nnode, rx).localRotation = Quaternion.Euler((float)rx, 0, 0);
    }

    public void instant_node_rx_s(int nnode, double rx, double sx, double sy, double sz)
    {
        Transform t = node(nnode, rx, sx, sy, sz);
        // Negates rx, unlike instant_node_rx.
        t.localRotation = Quaternion.Euler(-(float)rx, 0, 0);
        t.localScale = vector(sx, sy, sz);
    }

    public void instant_node_t_ry(int nnode, double x, double y, double ry, double z)
    {
        Transform t = node(nnode, x, y, ry, z);
        t.localPosition = vector(x, y, z);
        t.localRotation = Quaternion.Euler(0, (float)ry, 0);
    }

    public void instant_node_ry_u3d_reverse(int nnode, double ry)
    {
        // The u3d_reverse setters negate the angle.
        node(nnode, ry).localRotation = Quaternion.Euler(0, -(float)ry, 0);
    }

    public void instant_node_t_ry_u3d_reverse(int nnode, double x, double y, double z, double ry)
    {
        Transform t = node(nnode, x, y, z, ry);
        t.localPosition = vector(x, y, z);
        t.localRotation = Quaternion.Euler(0, -(float)ry, 0);
    }

    // the value a node driven by the wheels takes: values[0] is the wheels' angle in degrees,
    // values[1...] the co-driver nodes' values; null for an unknown function type
    double? drivenValue(int nnode, double[] values, string functiontype, double[] parameters)
    {
        double v = values[0];
        switch (functiontype)
        {
            case "linear":
                // With parameters (0.5, 10) and v = 90, this gives 55.
                return parameters[0] * v + parameters[1];
            case "crank":
                // Degrees are converted to radians, and element 2 of the result is taken.
                return Utilities3DLoco.getCrankAlphaBetaRot(parameters[0], parameters[1], (int)parameters[2],
                    parameters[3] * Utilities.PIOVER180, v * Utilities.PIOVER180)[2];
            case "walschaerts":
                return walschaerts(nnode, values, (int)parameters[0]);
        }
        // Callers treat null as leaving the node unchanged.
        DebugPrintLn("Unknown driven function type " + functiontype + " of node " + nnode);
        return null;
    }

    // the Walschaerts table of the node's locomotive: its layer is the reverser angle nearest
    // values[1], its row the wheels' angle as a share of a turn
    double walschaerts(int nnode, double[] values, int column)
    {
        WalschaertsReverserT_RZ w = UtilitiesScenarioViewer.getWalschaertsReverserT_RZ(m_scenario.m_nodetable.m_noderecords[nnode].m_thingname);
        double reverser = values.Length > 1 ? values[1] : 0;
        int layer = 0;
        // Ties keep the earlier layer. With only one value in values, the reverser counts as 0.
        for (int i = 1; i < w.m_revangles.Length; i++)
        {
            if (Math.Abs(w.m_revangles[i] - reverser) < Math.Abs(w.m_revangles[layer] - reverser))
            {
                layer = i;
            }
        }
        // Wraps into 0 to 360: -30 gives 330.
        double angle = (values[0] % 360 + 360) % 360;
        // With 36 rows, 95 degrees gives row 9. The Min keeps an angle just under 360 inside the
        // table.
        int row = Math.Min(w.m_tablelength1 - 1, (int)(angle / 360 * w.m_tablelength1));
        return w.m_table[layer, row, column];
    }

    public void driven_node_rx(int nnode, double value, string functiontype, double[] parameters)
    {
        // A single value means walschaerts() uses reverser 0.
        double? rx = drivenValue(nnode, new double[] { value }, functiontype, parameters);
        if (rx != null)
        {
            node(nnode, rx.Value).localRotation = Quaternion.Euler((float)rx.Value, 0, 0);
        }
    }

    public void driven_node_rz(int nnode, double[] values, string functiontype, double[] parameters)
    {
        double? rz = drivenValue(nnode, values, functiontype, parameters);
        if (rz != null)
        {
            node(nnode, rz.Value).localRotation = Quaternion.Euler(0, 0, (float)rz.Value);
        }
    }

    public void driven_node_sx(int nnode, double value, string functiontype, double[] parameters)
    {
        double? sx = drivenValue(nnode, new double[] { value }, functiontype, parameters);
        if (sx != null)
        {
            Transform t = node(nnode, sx.Value);
            // Only the x scale changes; y and z are kept.
            t.localScale = new Vector3((float)sx.Value, t.localScale.y, t.localScale.z);
        }
    }

    public void driven_node_s(int nnode, double value, string functiontype, double[] parameters)
    {
        double? s = drivenValue(nnode, new double[] { value }, functiontype, parameters);
        if (s != null)
        {
            node(nnode, s.Value).localScale = vector(s.Value, s.Value, s.Value);
        }
    }

    public void driven_node_t(int nnode, double[] values, string functiontype, double[] parameters)
    {
        // Starts from the current position, so axes no function sets keep their values.
        Vector3 p = m_scenario.m_p3Dnodes[nnode].transform.localPosition;
        double x = p.x, y = p.y, z = p.z;
        switch (functiontype)
        {
            case "linear":
                x = parameters[0] * values[0] + parameters[1];
                break;
            case "crank":
                // A point on a circle of radius parameters[0] at angle values[0]+parameters[2]
                // degrees: radius 2, offset 90 and angle 0 give about (0, 2, 0).
                double angle = (values[0] + parameters[2]) * Utilities.PIOVER180;
                x = parameters[0] * Math.Cos(angle);
                y = parameters[0] * Math.Sin(angle);
                z = 0;
                break;
            case "walschaerts":
                x = walschaerts(nnode, values, (int)parameters[0]);
                y = walschaerts(nnode, values, (int)parameters[1]);
                break;
            default:
                DebugPrintLn("Unknown driven function type " + functiontype + " of node " + nnode);
                return;
        }
        node(nnode, x, y, z).localPosition = vector(x, y, z);
    }
}
