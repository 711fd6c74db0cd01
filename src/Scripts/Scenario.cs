using System;
using System.Collections.Generic;
using UnityEngine;

public class Scenario
{
	public string m_title = string.Empty;
	public string m_simulationstartTime = string.Empty;
	public string m_simulationstopTime = string.Empty;
	public string m_daysofweekstartmonday = "1111111";
	public int m_startsecondsfrommidnight = -1;
	public int m_endsecondsfrommidnight = -1;
	public int m_pagelengthsecs = 600;
	public int m_keyframepagestartsecs = -1;
	
	public string m_scenariotype = string.Empty;
	
	public string m_stimedisplay;	//time scale used to display the scenario
	public int m_timedisplay;
	
	public int m_startoffset;	//starting offset from time0 in the simulator
	
	public string m_stimestepunitclick;		//ClickableTime: offset click is in time steps. When an offset
    public int m_timestepunitclick;
	public int m_timestepnumclick;		//clock is clicked, it changes starting offset by number of time steps
    
    public double m_keyframespersecond;
    
	//extent of scenario
	public double m_minUTM_x;
	public double m_minUTM_y;
	public double[] m_doubles3 = new double[3];
    
    public double m_maxUTM_x;
    public double m_maxUTM_y;
	
	 public ThingScenarioSceneViewer m_scenarioscenething; //view data for scene
	 public NodeTable m_nodetable;
     public ThingTrainViewer m_manualtrain;
     public ThingTable m_thingtable;
     public List<KeyFrame> m_keyframes;
     public double[,] m_stateweather;
     public List<StringIntPair> m_multiplemodels;
     public bool m_hasMultiplemodels;
     public bool m_useddefaultterrain;
     public double m_lowtideheight, m_hightideheight;
     public int m_nhightidesecs, m_tideperiod, m_nlowtidesecs;
     public bool m_showshipwakes, m_showfunnelsmoke;
     public double[,] m_nodedoubles;
     public WalschaertsTableNamed[] m_walschaertsreversertables;
     public string m_pagedname;

     //node transform arrays (substitute for node gameObjects)
     public GameObject[] m_p3Dnodes; //this is the 3D prefab node (contains the thing instance)
     public Vector3[] m_v3dnode_T;
     public Vector3[] m_v3dnode_S;
     public int[] m_intnodetypes;

    public Scenario(string title)
    {
        m_title = title; //identify this scenario
        m_nodetable = new NodeTable();
        m_keyframes = new List<KeyFrame>();
        m_multiplemodels = new List<StringIntPair>();

    }

	private void Start()
	{
	}

    private void Update()
    {
	}
	
	public void setTimeDisplay(string str)
	{
		m_stimedisplay = str;
		m_timedisplay = TimeServer.GetTDCode(str);
	}

    //precedence: if low and high tide are equal, no offset calc at all,
    //show direct tideheight. If one of the tide times is not set,
    //the other tide height is used.
    //In a half-tide dock the height never drops below the average tide.

    public double getTideheight(int i, bool isinhalftidedock)
    {
        double tideheight = 0.0;   //default

        // Checked first, so equal heights never reach the period division even when the tide times
        // are unset.
        if (m_lowtideheight == m_hightideheight)
        {
            return m_lowtideheight;
        }
        // A negative tide time counts as unset; only the high-tide time enters the cosine, the
        // low-tide time only gates it.
        if (m_nlowtidesecs < 0)
        {
            return m_hightideheight;
        }
        if (m_nhightidesecs < 0)
        {
            return m_lowtideheight;
        }


        //calculate the offset from the high tide time
        int totalperioddelaysecs = (Math.Abs(i - m_nhightidesecs));

        double avetide = (m_hightideheight + m_lowtideheight) / 2;
        double ampltide = (m_hightideheight - m_lowtideheight) / 2;
        // Cosine peaks at zero delay, so i at the high-tide time gives the high height. Example:
        // high 4, low 2, period 43200, delay 10800 gives 3 + 1*cos(pi/2) = 3. A zero m_tideperiod
        // yields NaN.
        tideheight = avetide + ampltide * Math.Cos((2 * Math.PI / m_tideperiod) * totalperioddelaysecs);

        if (isinhalftidedock)
        {
            // Clamps only the lower half of the wave; heights above the average pass unchanged.
            if (tideheight < avetide) tideheight = avetide;
        }


        return tideheight;
    }

    public string printString() {
        string result = "<scenario title=\"" + m_title + "\" startsecondsfrommidnight=\"" 
            + m_startsecondsfrommidnight + "\" endsecondsfrommidnight=\"" + m_endsecondsfrommidnight + "\">\n";
        
        //print the nodes
        result += m_nodetable.printString();
        // m_thingtable is not created by the constructor and must be assigned before this is
        // called.
        result += m_thingtable.printString();
        
        //print the keyframes
        int nkeyframes = m_keyframes.Count;
        result += "\t<keyframes numkeyframes=\"" + nkeyframes + "\">\n";
        for (int i = 0; i < nkeyframes; i++){
            result += m_keyframes[i].printString();
        }
        result += "\t</keyframes>\n";

        result += "</scenario>";
        return result;
    }
}
