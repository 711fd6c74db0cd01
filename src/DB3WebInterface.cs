using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// the database web interface; each request waits for its WWW to finish before going on
/// </summary>
public class DB3WebInterface
{
    static readonly string prototypeURL = "http://localhost:3000/api";

    static readonly string fileHostModelsUrl = "http://localhost:8080/uploads/models/";

    // class to represent a scenario as returned from the webserver
    // the webserver returns an array of these
    [Serializable]
    public class LookupInfoQueryObject
    {
        public string name;
        public string nodeString;
        public string keyframeString;

        public static LookupInfoQueryObject CreateFromJSON(string jsonString)
        {
            return JsonUtility.FromJson<LookupInfoQueryObject>(jsonString);
        }
    }

    // class to represent part of a scenario as returned from the webserver
    // the webserver returns an array of these
    [Serializable]
    public class KeyframePageObject
    {
        public string name;
        public int i;
        public string frames;

        public static KeyframePageObject CreateFromJSON(string jsonString)
        {
            return JsonUtility.FromJson<KeyframePageObject>(jsonString);
        }
    }

    private static string BuildLookupInfoQueryString(string apiUrl, string dayofweekmask, int from, int until)
    {
        string daysQuery = "days=" + dayofweekmask;
        string fromQuery = "from=" + from;
        string untilQuery = "until=" + until;
        string queryOp = "&";

        // the days mask and the from and until seconds go into the query as given, e.g.
        // days=1111111&from=0&until=86400
        string url = apiUrl + "/lookupinfo?"
                  + daysQuery
                  + queryOp
                  + fromQuery
                  + queryOp
                  + untilQuery;

        Debug.Log(url);

        return url;
    }

    private static string BuildKeyframePageQueryString(string apiUrl, string scenarioname, int i)
    {
        string url = apiUrl + "/keyframepages"
                  + "?name=" + scenarioname + "&i=" + i;
        Debug.Log(url);
        return url;
    }

    // top-level function to do everything
    // gets an array of scenarios from the database webinterface then
    // for each scenario creates a scenario
    public static List<Scenario> GetScenarios(string dayofweekmask, int istarttimesecs, int iendtimesecs)
    {
        // a failed request throws here, out of GetScenarios, to the caller
        LookupInfoQueryObject[] scenarioQueryObjects = QueryLookupInfoAPI(BuildLookupInfoQueryString(prototypeURL, dayofweekmask, istarttimesecs, iendtimesecs));
        List<Scenario> scenarios = new List<Scenario>();
        for (int i = 0; i < scenarioQueryObjects.Length; i++)
        {
            string scenarioname = scenarioQueryObjects[i].name;

            // create a scenario from the scenario xml string (without the keyframes)
            ScenarioLoader sl = new ScenarioLoader();
            Scenario s = sl.loadScenarioFromXML(scenarioQueryObjects[i].nodeString);

            // round the time down to the page it starts on, currently 10 mins
            // could go into a variable so it can be changed. page time must correlate
            // with the database
            int pagetimesecs = 600;
            int scenariotimesecs = s.m_startsecondsfrommidnight;
            int relativetimesecs = istarttimesecs - scenariotimesecs;
            int startpage = relativetimesecs / pagetimesecs;
            s.m_startsecondsfrommidnight += startpage * pagetimesecs;

            // ok, lets setup the keyframes
            // first we need to ask the database for which pages we should load
            Debug.Log("Getting kfpos");
            // two consecutive pages are fetched, so keyframes cover up to 1200 s from the shifted
            // start, in page order
            KeyframePageObject[] scenariokeyframes = QueryKeyframePageAPI(BuildKeyframePageQueryString(prototypeURL, scenarioname, startpage));
            KeyframePageObject[] scenariokeyframes2 = QueryKeyframePageAPI(BuildKeyframePageQueryString(prototypeURL, scenarioname, startpage + 1));
            KeyframePageObject[] scenariokeyframes3 = new KeyframePageObject[scenariokeyframes.Length + scenariokeyframes2.Length];
            scenariokeyframes.CopyTo(scenariokeyframes3, 0);
            scenariokeyframes2.CopyTo(scenariokeyframes3, scenariokeyframes.Length);

            for (int j = 0; j < scenariokeyframes3.Length; j++)
            {
                // each page holds its own header and values, and its frames are appended after
                // those of the pages before
                double[,,] framesThisScenario = loadArray3DFromString(scenariokeyframes3[j].frames);
                int numframes = framesThisScenario.GetLength(0);
                for (int f = 0; f < numframes; ++f)
                {
                    KeyFrame k = sl.createKeyFrame(framesThisScenario, f);
                    s.m_keyframes.Add(k);
                }
            }
            scenarios.Add(s);
        }

        return scenarios;
    }

    // get a single model
    public static List<GameObject> GetOBJModels(ScenarioControlScript scs, string thingname, string modelname)
    {
        List<GameObject> results = new List<GameObject>();
        // the first URL is always the plain model file
        List<string> modelUrls = GetModelFNames(thingname, modelname);
        for(int i = 0; i < modelUrls.Count; i++)
        {
            GameObject om = scs.loadModelOBJ(modelUrls[i]);
            // one file that cannot be loaded makes the whole result null
            if (om == null)
            {
                Debug.Log("Failed to add MODEL to scenegraph: " + modelUrls[i]);
                return null;
            }

            results.Add(om);
        }

        return results;
    }

    public static List<string> GetModelFNames(string thingname, string modelname)
    {
        List<string> results = new List<string>();
        string modelUrl = fileHostModelsUrl + thingname + "/" + modelname + ".obj";
        Debug.Log("model name on server: " + modelUrl);
        results.Add(modelUrl);

        // load the counts file if it exists
        string model_info_url = fileHostModelsUrl + thingname + "/__modelcounts.txt";
        List<StringIntPair> multiModelInfo = null; // entries are like: CLASS43/aspectaB 7
        string model_info_file = string.Empty;
        try
        {
            var miWww = new WWW(model_info_url);
            // blocks the calling thread until the request finishes
            while (!miWww.isDone) { }
            // any error reading the counts file, a missing one included, leaves just the single
            // model
            if (!string.IsNullOrEmpty(miWww.error))
            {
                return results;
            }
            model_info_file = miWww.text;
        }
        catch(Exception e)
        {
            Debug.Log("Error in reading multiple model file: " + e.Message);
            Debug.Log("No multiple models file so returning the single model");
            return results;
        }
        try
        {
            // a counts file that cannot be parsed counts as none
            multiModelInfo = Utilities.getValuesFromStringStringIntPairs(model_info_file, string.Empty);
        }
        catch (Exception e)
        {
            Debug.Log(e);
            multiModelInfo = null;
        }

        // multiple files are looked for only when the counts list is non-null and non-empty
        bool domultiple = false;
        if (multiModelInfo == null)
        {
            domultiple = false;
        }
        else if (multiModelInfo.Count == 0)
        {
            domultiple = false;
        }
        else
        {
            domultiple = true;
        }

        if (domultiple)
        {
            string thingandmodel = thingname + "/" + modelname;
            for (int i = 0; i < multiModelInfo.Count; ++i)
            {
                // every matching entry adds its files, so a duplicate entry adds them twice
                if (thingandmodel.Equals(multiModelInfo[i].s0))
                {
                    int num = multiModelInfo[i].i1;
                    for (int which = 2; which <= num; which++)
                    {
                        modelUrl = fileHostModelsUrl + thingname + "/" + modelname + "__" + which + ".obj";
                        results.Add(modelUrl);
                    }
                }
            }
        }
        return results;
    }
    
    /// <summary>
    /// Explodes a string with three integers followed by keyframe array
    /// </summary>
    /// <param name="str"></param>
    /// <returns>double[,,] representing keyframes array</returns>
    private static double[,,] loadArray3DFromString(string str)
    {
        // the first three values are the frame count, the node count and the doubles per node
        double[] result = getDoublesFromStringSpacesSeparatedZeroCounted(str);
        int numframes = (int)result[0];
        int numnodes = (int)result[1];
        int numdoublesperframepernode = (int)result[2];
        // data begins after the three header values, ordered frame, then node, then double
        int doublepd = 3;
        double[,,] doublearray = new double[numframes, numnodes, numdoublesperframepernode];

        for (int fi = 0; fi < numframes; fi++)
        {
            for (int ni = 0; ni < numnodes; ni++)
            {
                for (int i = 0; i < numdoublesperframepernode; i++)
                {
                    doublearray[fi, ni, i] = result[doublepd];
                    doublepd++;
                }
            }
        }

        return doublearray;
    }

    /// <summary>
    /// Converts a string with a number of double values separated by spaces into a double array.
    /// </summary>
    /// <param name="strin"></param>
    /// <returns></returns>
    private static double[] getDoublesFromStringSpacesSeparatedZeroCounted(string strin)
    {
        string str = strin.Trim();
        string[] tokens = Regex.Split(str, @"\s+");
        int numframes = 0;
        int numnodes = 0;
        int numdoubles = 0;
        // fewer than three tokens throws IndexOutOfRangeException here
        UtilitiesNumber.TryToParseInt(tokens[0], out numframes);
        UtilitiesNumber.TryToParseInt(tokens[1], out numnodes);
        UtilitiesNumber.TryToParseInt(tokens[2], out numdoubles);

        int ntokens = tokens.Length;
        // three header slots plus the data: 2 frames, 3 nodes and 4 doubles give 27
        int arraylength = numframes * numnodes * numdoubles + 3;
        double[] doubles = new double[arraylength];
        
        for (int ii = 0; ii < arraylength; ii++)
        {
            // slots the tokens never reach keep -99
            doubles[ii] = -99;
        }
        doubles[0] = numframes; 
        doubles[1] = numnodes;
        doubles[2] = numdoubles;
        ScenarioControlScript.DebugPrintLn("numframes = " + numframes + " numnodes = " + numnodes + " numdoubles = " + numdoubles);

        int pd = 3;
        for (int i = 3; i < ntokens; i++)
        {
            string thistoken = tokens[i];
            // a token holding Z stands for that many zeros, so "Z5" writes five 0s
            if (thistoken.Contains("Z"))
            {
                string n = thistoken.Replace("Z", string.Empty);
                int ncopies = 0;
                UtilitiesNumber.TryToParseInt(n, out ncopies);
                for (int j = 0; j < ncopies; j++)
                {
                    if (pd < 0)
                    {
                        ScenarioControlScript.DebugPrintLn("Error - pd is negative: " + pd);
                    }
                    // this only logs; more values than the header counts still end in
                    // IndexOutOfRangeException on the write below
                    if (pd > arraylength - 1)
                    {
                        ScenarioControlScript.DebugPrintLn("Error - array size = " + arraylength + " but pd = " + pd);
                        ScenarioControlScript.DebugPrintLn("ntokens = " + ntokens + " and i = " + i + " token = " + thistoken);
                        for (int ii = arraylength - 20; ii < arraylength; ii++)
                        {
                            ScenarioControlScript.DebugPrintLn("doubles[" + ii + "] = " + doubles[ii]);
                        }
                    }

                    doubles[pd] = 0;
                    pd++;
                }
            }
            else
            {
                double thisdouble = 0.0;

                // only the first values are logged, to keep the log short
                if (pd < 25)
                {
                    ScenarioControlScript.DebugPrintLn("Parsing " + thistoken);
                }
                UtilitiesNumber.TryToParseDouble(thistoken, out thisdouble);
                if (pd < 25)
                {
                    ScenarioControlScript.DebugPrintLn("   got " + thisdouble);
                }

                doubles[pd] = thisdouble;
                pd++;
            }
        }
        return doubles;
    }

    /// <summary>
    /// Get an array of QueryObjects from the webserver api 
    /// </summary>
    /// <param name="url"></param>
    /// <returns>array of LookupInfoQueryObjects from url json</returns>
    public static LookupInfoQueryObject[] QueryLookupInfoAPI(string url)
    {
        // this is a Unity web query
        WWW www = new WWW(url);

        // blocks the calling thread until the request finishes
        while (!www.isDone) { } // wait until the request is filled

        if (!string.IsNullOrEmpty(www.error))
        {
            // Request failed
            Debug.Log(www.error);
            throw new System.Exception(www.error);
        }

        // debug print the received string
        Debug.Log("LookupInfoAPI reply:\n" + www.text);

        LookupInfoQueryObject[] queryobjects = JsonHelper.getJsonArray<LookupInfoQueryObject>(www.text);

        return queryobjects;
    }

    /// <summary>
    /// Get an array of QueryObjects from the webserver api 
    /// </summary>
    /// <param name="url"></param>
    /// <returns>array of KeyframePageObjects from url json</returns>
    public static KeyframePageObject[] QueryKeyframePageAPI(string url)
    {
        // this is a Unity web query
        WWW www = new WWW(url);

        while (!www.isDone) { } // wait until the request is filled

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            throw new System.Exception(www.error);
        }

        // debug print the received string
        Debug.Log("KeyframePageAPI reply:\n" + www.text);

        KeyframePageObject[] queryobjects = JsonHelper.getJsonArray<KeyframePageObject>(www.text);

        return queryobjects;
    }

    // class to extract a json array of objects
    // as defined here
    // http://forum.unity3d.com/threads/how-to-load-an-array-with-jsonutility.375735/#post-2529737s
    public class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            // JsonUtility cannot read a bare top-level array, so the reply is wrapped in an object
            // whose field name must match Wrapper.array
            string newJson = "{ \"array\": " + json + "}";
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
            return wrapper.array;
        }

        /// <summary>
        /// JsonUtility needs the wrapper to be serializable to fill it
        /// </summary>
        [Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }
    }
}
