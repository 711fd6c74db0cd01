using UnityEngine;

public class ErrorReporter : MonoBehaviour {
   
    /// <summary>
    /// Static, so it can be called without an ErrorReporter in the scene.
    /// </summary>
    public static void report (string str)
    {
        ScenarioControlScript.DebugPrintLn("Scenario Viewer Error: " + str);
    }

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {       
    }
}
