using UnityEngine;
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads scenario, weather and model-count files into the runtime object graph. It keeps per-load
/// state, the last scenario, its file name, directory and node-record count, which later calls on
/// the same instance depend on.
/// </summary>
public class ScenarioLoader
{
	private string m_filename = String.Empty;

	private string m_scenariodirectory = String.Empty;

	private int m_numnoderecords = 0;
	
	Scenario m_scenario = null;
	
	public int m_numkeyframes = 0;
	
	Weather m_weather = null;
	
	public ScenarioLoader()
	{
	}
	
	/// <summary>
	/// Loads the scenario file at path. scenariodirectory is kept as the prefix for sibling files
	/// such as modelcounts.txt and weather.xml, and path is kept for loadKeyFrameDoubles.
	/// </summary>
	public Scenario loadScenarioFromLocal (string scenariodirectory, string path)
	{
		Scenario scenario = null;
		
		m_filename = path;
		
		m_scenariodirectory = scenariodirectory;
		
		string doc = String.Empty;
		
		try
		{
			StreamReader streamReader = new StreamReader (path);
			
			doc = streamReader.ReadToEnd ();
			
			streamReader.Close ();
		}
		catch (Exception ex)
		{
			ScenarioControlScript.DebugNodePrintLn ("Error in reading scenario file: " + ex.Message);
		}
		
		// If the read failed, doc is still empty and the next call returns null.
		scenario = loadScenarioFromXML (doc);
		
		return scenario;
	}
	
	public Scenario loadScenarioOld (string fpath)
	{
		Scenario scenario = null;
		
		StreamReader fp      = null;
		XmlTextReader textReader = null;
		
		try
		{
			// The file is read as Windows-1252 unless a byte order mark says otherwise; the third
			// argument enables that detection.
			fp         = new StreamReader (fpath, Encoding.GetEncoding ("Windows-1252"), true);
			textReader = new XmlTextReader (fp);
		}
		catch (XmlException xmle)
		{
			ScenarioControlScript.DebugFilePrintLn ("XmlException " + xmle.Message + " - " + fpath);
			return scenario;
		}
		catch (Exception e)
		{
			ScenarioControlScript.DebugFilePrintLn ("Exception " + e.Message + " - " + fpath);
			return scenario;
		}

		XmlDocument xmldoc = new XmlDocument ();
		// With no resolver, Load does not fetch external DTDs or entities referenced by the file.
		xmldoc.XmlResolver = null;
		xmldoc.Load (fp);
		fp.Close ();
		XmlNodeList xmlnodelistScenario = xmldoc.GetElementsByTagName ("scenario");
		
		for (int i = 0; i < xmlnodelistScenario.Count; i++)
		{
			XmlNode scenarioNode = xmlnodelistScenario.Item (i);
			scenario = getScenario (scenarioNode);
		}
		
		return scenario;
	}
	
	public Scenario loadScenarioFromXML (string xmltext)
	{
		// Empty text returns null without any parsing.
		if (xmltext.Length == 0)
		{
			return null;
		}
		
		XmlReader xmlReader = XmlReader.Create (new StringReader (xmltext));

		XmlDocument xmldoc = new XmlDocument ();
		xmldoc.Load (xmlReader);
		XmlNodeList xmlnodelistScenario = xmldoc.GetElementsByTagName ("scenario");
		
		for (int i = 0; i < xmlnodelistScenario.Count; i++)
		{
			XmlNode scenarioNode = xmlnodelistScenario.Item (i);
			
			// With several scenario elements, the last one wins. getScenario also sets m_scenario
			// itself before reading things.
			m_scenario = getScenario (scenarioNode);
		}
	
		return m_scenario;
	}
	
	private Scenario getScenario (XmlNode scenarioNode)
	{
		XmlElement scenarioEl = scenarioNode as XmlElement;
		
		string title            = getAttribString (scenarioEl, "title");
		bool   showshipwakes    = getDefaultOrAttribBoolean(scenarioEl, "showshipwakes", false);
		bool   showfunnelsmoke  = getDefaultOrAttribBoolean(scenarioEl, "showfunnelsmoke", false);
		string timedisplay      = getAttribString (scenarioEl, "timedisplay");
		string simtimestart     = getAttribString (scenarioEl, "simulationstartTime");
		string simtimestop      = getAttribString (scenarioEl, "simulationstopTime");
		string daysofweekstart  = getAttribString (scenarioEl, "daysofweekstartmonday");
		int    startsecs        = getAttribInt (scenarioEl, "startsecondsfrommidnight");
		int    endsecs          = getAttribInt (scenarioEl, "endsecondsfrommidnight");
		double keyframesPerSec  = getAttribDouble (scenarioEl, "keyframespersecond");
		string timestepunit     = getAttribString (scenarioEl, "timestepunitclick");
		int    timestepnum      = getAttribInt (scenarioEl, "timestepnumclick");
		
		bool defaultterrain     = getDefaultOrAttribBoolean(scenarioEl, "useddefaultterrain", false);
		
		double hightideheight  = getAttribDouble (scenarioEl, "hightideheight");
		double lowtideheight   = getAttribDouble (scenarioEl, "lowtideheight");
		int    nhightides      = getAttribInt (scenarioEl, "nhightidesecs");
		int    nlowtides       = getAttribInt (scenarioEl, "nlowtidesecs");
		int    tideperiod      = getAttribInt (scenarioEl, "tideperiod");
		
		string scenariotype   = getAttribString (scenarioEl, "scenariotype");
		
		double minutmx         = getAttribDouble (scenarioEl, "minUTMx");
		double minutmy         = getAttribDouble (scenarioEl, "minUTMy");
		double maxutmx         = getAttribDouble (scenarioEl, "maxUTMx");
		double maxutmy         = getAttribDouble (scenarioEl, "maxUTMy");
		
		int    startoffset     = getAttribInt (scenarioEl, "startoffset");
		int    pagelengthsecs     = getAttribInt (scenarioEl, "pagelengthsecs");
		
		Scenario scenario = new Scenario (title);
		// Stored here, before the thing table is read, because getThing passes m_scenario to every
		// viewer constructor and the scenario-scene branch writes into it. If this assignment
		// moved below the thing table, those objects would get the previous scenario, or null on
		// the first load.
		m_scenario = scenario;
		
		scenario.setTimeDisplay (timedisplay);
		scenario.m_simulationstartTime = simtimestart;
		scenario.m_simulationstopTime  = simtimestop;
		scenario.m_keyframespersecond  = keyframesPerSec;
		scenario.m_stimestepunitclick  = timestepunit;
		scenario.m_timestepnumclick    = timestepnum;
		
		scenario.m_useddefaultterrain  = defaultterrain;
		
		scenario.m_showshipwakes       = showshipwakes;
		scenario.m_showfunnelsmoke     = showfunnelsmoke;
		
		scenario.m_daysofweekstartmonday = daysofweekstart;
		scenario.m_startsecondsfrommidnight = startsecs;
		scenario.m_endsecondsfrommidnight   = endsecs;
		
		scenario.m_hightideheight  = hightideheight;
		scenario.m_lowtideheight   = lowtideheight;
		scenario.m_nhightidesecs   = nhightides;
		scenario.m_nlowtidesecs    = nlowtides;
		scenario.m_tideperiod      = tideperiod;

		scenario.m_minUTM_x = minutmx;
		scenario.m_minUTM_y = minutmy;
		scenario.m_maxUTM_x = maxutmx;
		scenario.m_maxUTM_y = maxutmy;
		
		scenario.m_scenariotype = scenariotype;
		
		scenario.m_startoffset = startoffset;
		scenario.m_pagelengthsecs = pagelengthsecs;
		
		XmlNodeList nodelist;
		
		// GetElementsByTagName searches all descendants, not only direct children. Each loop here
		// keeps the last match, so with several nodetable elements only the last one is kept.
		nodelist = scenarioEl.GetElementsByTagName ("nodetable");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode nodetableNode = nodelist.Item (i);
			NodeTable nodetable   =	getNodeTable (nodetableNode);
			scenario.m_nodetable  = nodetable;
			
			// One row of six doubles per node record. The row count comes from the parsed list,
			// not from the numrecords attribute.
			scenario.m_nodedoubles = new double[nodetable.m_noderecords.Count, 6];
		}
		
		// preProcess runs once, on the table finally kept, and before things are read, so things
		// see a prepared node table.
		scenario.m_nodetable.preProcess();
		
		nodelist = scenarioEl.GetElementsByTagName ("thingtable");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode thingtableNode = nodelist.Item (i);
			ThingTable thingtable  = getThingTable (thingtableNode);
			scenario.m_thingtable  = thingtable;
		}
	
		//gets walschaerts tables from scenario file
		nodelist = scenarioEl.GetElementsByTagName ("walschaertstables");
		
		if(nodelist != null && nodelist.Count > 0)
		{
			// Only the first walschaertstables element is used.
			XmlNode walschaertsnode = nodelist.Item (0);
			
			scenario.m_walschaertsreversertables = getScenarioWalschaertsTables(walschaertsnode);
		}
		
		//gets the manual train from the scenario file
		nodelist = scenarioEl.GetElementsByTagName ("manualtrain");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode manualnode		 = nodelist.Item (i);
			ThingTrainViewer manualtrain = getScenarioTrain(manualnode);
			// getScenarioTrain returns null when its component count disagrees. Such a train is
			// skipped, and any manual train read earlier stays in place.
			if(manualtrain == null) continue;
			// The type is set here rather than read from the file.
			manualtrain.m_itype = Thing.TYPE_TRAIN;
			
			scenario.m_manualtrain = manualtrain;
			manualtrain.m_scenario = scenario;
		}
		
		if(scenario.m_manualtrain != null)
		{
			// This runs after the thing table has been read so that each component's thingid can
			// be resolved against it. Each component is linked to the Thing whose id matches.
			for(int i = 0; i < scenario.m_manualtrain.m_thingcomponents.Length; i++)
			{
				ThingComponentViewer tcv = scenario.m_manualtrain.m_thingcomponents[i];
				int thingid              = tcv.m_thingid;
				tcv.m_thing              = scenario.m_thingtable.getThingWithID(thingid);
			}
		}
		
		
		
		nodelist = scenarioEl.GetElementsByTagName ("keyframes");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode kfsNode      = nodelist.Item (i);
			List<KeyFrame> kfs  =	getKeyFrames (kfsNode);
			scenario.m_keyframes = kfs;
		}
	
		return scenario;
	}
	
	private ThingTrainViewer getScenarioTrain(XmlNode tNode)
	{
		XmlElement tEl = tNode as XmlElement;

		string name         = getAttribString (tEl, "name");
		double weightlb     = getAttribDouble (tEl, "weightlb");
		double weighttons   = getAttribDouble (tEl, "weighttons");
		double manual_Pboiler = getAttribDouble (tEl, "manual_Pboiler");
		double manual_TE0   = getAttribDouble (tEl, "manual_TE0");
		double manual_maxTEbeforeslipping = getAttribDouble (tEl, "manual_maxTEbeforeslipping");
		double manual_WaterConsumed0 = getAttribDouble (tEl, "manual_WaterConsumed0");
		double length       = getAttribDouble (tEl, "length");
		int    numcomponents = getAttribInt (tEl, "numcomponents");

		ThingTrainViewer train = new ThingTrainViewer(name, weightlb, weighttons, manual_Pboiler, manual_TE0, manual_maxTEbeforeslipping, manual_WaterConsumed0, length, numcomponents);
		
		XmlNodeList nodelist = tEl.GetElementsByTagName ("trainroute");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode trainrouteNode = nodelist.Item (i);
			TrainRouteViewer trainroute  = getScenarioTrainRoute(trainrouteNode);
			train.m_trainroute           = trainroute;
		}
		
		
		nodelist = tEl.GetElementsByTagName ("initialstate");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode initialstateNode = nodelist.Item (i);
			XmlElement initialstateEl = initialstateNode as XmlElement;
			int numcs = getAttribInt (initialstateEl, "numcomponents");
			int numparams = getAttribInt (initialstateEl, "numparameters");
			string initvalues  = getAttribString (initialstateEl, "values");
			string initvaluesd = initvalues.Trim();
			
			double[] values = Utilities.getValuesArrayFromStringDoubles(initvaluesd, "values");
			
			int vi = 0;
			
			train.m_trainstatevmanual = new double[numcs, numparams];

			for(int j = 0; j < numcs; j++)
			{
				for(int k = 0; k < numparams; k++)
				{
					// Values are laid out row-major, one component after another. With numparams =
					// 3, values[4] lands in [1, 1]. The string must supply at least numcs *
					// numparams numbers.
					train.m_trainstatevmanual[j, k] = values[vi];
					vi++;
				}
			}
		}

		nodelist = tEl.GetElementsByTagName ("thingcomponents");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode tcsNode = nodelist.Item (i);
			List<ThingComponentViewer> tcs  = getScenarioThingComponents (tcsNode);
			
			// The numcomponents attribute must equal the number of thingcomponent elements. A
			// mismatch is reported and the whole train is discarded.
			if(train.m_numcomponents != tcs.Count)
			{
				ErrorReporter.report("Mismatched number of components in train");
				return null;
			}
			
			for(int ii = 0; ii < train.m_numcomponents; ii++)
			{
				// Components are stored in the document order of their thingcomponent elements.
				train.m_thingcomponents[ii] = tcs[ii];
			}
		}
		
		return train;
	}
	
	private TrainRouteViewer getScenarioTrainRoute(XmlNode trainrouteNode)
	{
		XmlElement trainrouteEl = trainrouteNode as XmlElement;
		
		TrainRouteViewer  trainroute = new TrainRouteViewer();
		
		trainroute.m_S = getAttribDouble (trainrouteEl, "length");
		trainroute.m_Strainspace = getAttribDouble (trainrouteEl, "trainspace");
		
		XmlNodeList nodelist = trainrouteEl.GetElementsByTagName ("arcs");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode arcsNode = nodelist.Item (i);
			List<TrainRouteArcViewer> trackarcs  = getScenarioTrainRouteArcs (arcsNode);
			trainroute.m_arcs          = trackarcs;
		}
		
		// "trainarcs" and "arcs" are matched as exact tag names, so neither search picks up the
		// other's elements.
		nodelist = trainrouteEl.GetElementsByTagName ("trainarcs");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode arcsNode = nodelist.Item (i);
			List<TrainRouteArcViewer> trainarcs  = getScenarioTrainRouteArcs (arcsNode);
			trainroute.m_arcsfortrain          = trainarcs;
		}
		
		return trainroute;
	}
	
	private List<ThingComponentViewer> getScenarioThingComponents(XmlNode thingcomponentsNode)
	{
		XmlElement tcsEl = thingcomponentsNode as XmlElement;
		
		List<ThingComponentViewer> tcs = new List<ThingComponentViewer>();
		
		XmlNodeList nodelist = tcsEl.GetElementsByTagName ("thingcomponent");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode tcNode = nodelist.Item (i);
			ThingComponentViewer tc  = getScenarioThingComponent (tcNode);
			
			tcs.Add(tc);
		}

		return tcs;
	}
	
	private ThingComponentViewer getScenarioThingComponent(XmlNode tcNode)
	{
		XmlElement tcEl = tcNode as XmlElement;
		
		ThingComponentViewer tc = new ThingComponentViewer();
		
		
		tc.m_Kdrivingwheels        = getAttribDouble (tcEl, "Kdrivingwheels");
		tc.m_Kleadingwheels        = getAttribDouble (tcEl, "Kleadingwheels");
		tc.m_Ktrailingwheels       = getAttribDouble (tcEl, "Ktrailingwheels");
		
		
		string centrestr       = getAttribString (tcEl, "centre");
				
		if(string.IsNullOrEmpty(centrestr) == false)
		{
			double[] centredoubles = Utilities.getValuesFromStringDoubleTriplet(centrestr, "centre");
			
			tc.m_centre       = new double[3];
			tc.m_centre[0]    = centredoubles[0];
			tc.m_centre[1]    = centredoubles[1];
			tc.m_centre[2]    = centredoubles[2];
		}
		
		string chimneydiametersstr    = getAttribString (tcEl, "chimneydiameters");
		
		if(string.IsNullOrEmpty(chimneydiametersstr) == false)
		{
			double[] chimneydiametersdoubles = Utilities.getValuesArrayFromStringDoubles(chimneydiametersstr, "chimneydiameters");
			
			tc.m_chimneydiameters = chimneydiametersdoubles;
		}
		
		string chimneyrakeanglesstr    = getAttribString (tcEl, "chimneyrakeangles");
		
		if(string.IsNullOrEmpty(chimneyrakeanglesstr) == false)
		{
			double[] chimneyrakeanglesdoubles = Utilities.getValuesArrayFromStringDoubles(chimneyrakeanglesstr, "chimneyrakeangles");
			
			tc.m_chimneyrakeangles = chimneyrakeanglesdoubles;
		}
		
		string chimneysmokeposcoordsstr    = getAttribString (tcEl, "chimneysmokeposcoords");
		
		if(string.IsNullOrEmpty(chimneysmokeposcoordsstr) == false)
		{
			List<DoubleTriplet> chimneysmokeposcoordslist = Utilities.getValuesFromStringDoubleTriplets (chimneysmokeposcoordsstr, "chimneysmokeposcoords");
			int numchimneysmokeposcoords = chimneysmokeposcoordslist.Count;
			tc.m_chimneysmokeposcoords = new DoubleTriplet[numchimneysmokeposcoords];
			
			for(int i = 0; i < numchimneysmokeposcoords; i++)
			{
				tc.m_chimneysmokeposcoords[i] = chimneysmokeposcoordslist[i];
			}
		}
		
		tc.m_distancefromfront     = getAttribDouble (tcEl, "distancefromfront");
		tc.m_f                     = getAttribDouble (tcEl, "f");
		
		tc.m_leadingbogieX         = getAttribDouble (tcEl, "leadingbogieX");
		tc.m_leadingbogieY         = getAttribDouble (tcEl, "leadingbogieY");
		
		tc.m_nnode_RX_S            = getAttribInt (tcEl, "nnode_RX_S");
		tc.m_nnode_RZ              = getAttribInt (tcEl, "nnode_RZ");
		tc.m_nnode_T_UTM_RY_HEADING = getAttribInt (tcEl, "nnode_T_UTM_RY_HEADING");
		tc.m_nnode_drivingwheels   = getAttribInt (tcEl, "nnode_drivingwheels");
		tc.m_nnode_reversingshaftassemblyRZ = getAttribInt (tcEl, "nnode_reversingshaftassemblyRZ");
		tc.m_nnode_leadingbogie    = getAttribInt (tcEl, "nnode_leadingbogie");
		tc.m_nnode_leadingwheels   = getAttribInt (tcEl, "nnode_leadingwheels");
		tc.m_nnode_locosmokeoffset = getAttribInt (tcEl, "nnode_locosmokeoffset");
		tc.m_nnode_tenderrotation  = getAttribInt (tcEl, "nnode_tenderrotation");
		tc.m_nnode_trailingwheels  = getAttribInt (tcEl, "nnode_trailingwheels");
		
		tc.m_tenderdistancefromfront = getAttribDouble (tcEl, "tenderdistancefromfront");
		
		tc.m_nbogies               = getAttribInt (tcEl, "nbogies");
		tc.m_bogieoffset0          = getAttribDouble (tcEl, "bogieoffset0");
		tc.m_bogieoffset1          = getAttribDouble (tcEl, "bogieoffset1");
		tc.m_nnode_bogie1          = getAttribInt (tcEl, "nnode_bogie1");
		tc.m_nnode_bogie2          = getAttribInt (tcEl, "nnode_bogie2");
		
		tc.m_thingid               = getAttribInt (tcEl, "thingid");
		
		string typestr             = getAttribString (tcEl, "type");
		
		tc.m_type                  = typestr;
		
		return tc;
	}
	
	private List<TrainRouteArcViewer> getScenarioTrainRouteArcs(XmlNode arcsNode)
	{
		XmlElement arcsEl = arcsNode as XmlElement;
		
		List<TrainRouteArcViewer> arcs = new List<TrainRouteArcViewer>();
		
		XmlNodeList nodelist = arcsEl.GetElementsByTagName ("trainroutearc");
		
		for (int i = 0; i < nodelist.Count; i++)
		{
			XmlNode arcNode = nodelist.Item (i);
			TrainRouteArcViewer arc  = getScenarioTrainRouteArc (arcNode);
			arcs.Add(arc);
		}

		return arcs;
	}
	
	private TrainRouteArcViewer getScenarioTrainRouteArc(XmlNode arcNode)
	{
		XmlElement arcEl = arcNode as XmlElement;
		
		TrainRouteArcViewer arc = new TrainRouteArcViewer();
		
		arc.m_xstart = getAttribDouble (arcEl, "xstart");
		arc.m_ystart = getAttribDouble (arcEl, "ystart");
		arc.m_zstart = getAttribDouble (arcEl, "zstart");
		arc.m_xend   = getAttribDouble (arcEl, "xend");
		arc.m_yend   = getAttribDouble (arcEl, "yend");
		arc.m_zend   = getAttribDouble (arcEl, "zend");
		
		arc.m_curvaturestart = getAttribDouble (arcEl, "curvaturestart");
		arc.m_curvatureend = getAttribDouble (arcEl, "curvatureend");
		
		arc.m_curvaturestartrange = getAttribDouble (arcEl, "curvaturestartrange");
		arc.m_curvatureendrange = getAttribDouble (arcEl, "curvatureendrange");
		
		arc.m_dx = getAttribDouble (arcEl, "dx");
		arc.m_dy = getAttribDouble (arcEl, "dy");
		arc.m_dz = getAttribDouble (arcEl, "dz");
		
		arc.m_pitch = getAttribDouble (arcEl, "pitch");
		arc.m_s      = getAttribDouble (arcEl, "s");
		arc.m_accum_s = getAttribDouble (arcEl, "accum_s");

		arc.m_heading = getAttribDouble (arcEl, "heading");
		arc.m_headingprev = getAttribDouble (arcEl, "headingprev");
		arc.m_headingnext = getAttribDouble (arcEl, "headingnext");

		arc.m_dheadingprev = getAttribDouble (arcEl, "dheadingprev");
		arc.m_dheadingnext = getAttribDouble (arcEl, "dheadingnext");
		
		arc.m_turnsignprev = getAttribDouble (arcEl, "turnsignprev");
		arc.m_turnsignnext = getAttribDouble (arcEl, "turnsignnext");

		return arc;
	}
	
	private List<KeyFrame> getKeyFrames (XmlNode keyframesNode)
	{
		XmlElement keyframesEl = keyframesNode as XmlElement;

		m_numkeyframes = getAttribInt (keyframesEl, "numkeyframes");
		
		float keyframeintervalsecs = getAttribFloat (keyframesEl, "keyframeintervalsecs");
		
		// numkeyframes only sets the list's initial capacity. The list length follows the number
		// of kf elements found, while m_numkeyframes keeps the attribute value.
		List<KeyFrame> kfs = new List<KeyFrame> (m_numkeyframes);
		
		XmlNodeList nodelist = keyframesEl.GetElementsByTagName ("kf");
		
		if (nodelist != null)
		{
			for (int i = 0; i < nodelist.Count; i++)
			{
				XmlNode kfNode = nodelist.Item (i);
				KeyFrame kf = getKeyFrame (kfNode);
				kfs.Add(kf);
			}
		}
		
		return kfs;
	}
	
	public double[,,] loadKeyFrameDoubles()
	{
		FileInfo fi = new FileInfo(m_filename);
		string directorypath = fi.DirectoryName;
		string fname = fi.Name;
		string fnamestub = fname.Replace(".scenario", String.Empty);
		
		// For example, a path ending in "harbour.scenario" gives "harbour_floats_array.txt" in the
		// same directory. Replace strips every occurrence of ".scenario" in the file name, not
		// only the extension.
		string keyframesfilename = directorypath + "/" + fnamestub + "_floats_array.txt";
		
		double[,,] doubles = Utilities.loadArrayFromText (keyframesfilename);
		
		return doubles;
	}
	
	public double[,,] loadKeyFrameDoubles(string directorypath, string fnamestub)
	{
		// fnamestub is the file name without its extension. The directory is joined to it with
		// "/".
		string keyframesfilename = directorypath + "/" + fnamestub + "_floats_array.txt";
		
		double[,,] doubles = Utilities.loadArrayFromText (keyframesfilename);
		
		return doubles;
	}

	public List<StringIntPair> loadMultipleModelsFileFromLocal ()
	{
		List<StringIntPair> multiplemodelfile = null;
		
		// The directory is concatenated directly, so it must end with a separator: "scen/" gives
		// "scen/modelcounts.txt".
		string multiplemodelsfilename = m_scenariodirectory + "modelcounts.txt";
		
		string amultiplemodelfilecontents = string.Empty;
		
		try
		{
			StreamReader streamReader = new StreamReader (multiplemodelsfilename);
			
			amultiplemodelfilecontents = streamReader.ReadToEnd ();
			
			amultiplemodelfilecontents = amultiplemodelfilecontents.Trim();
			
			streamReader.Close ();
		}
		catch (Exception ex)
		{
			ScenarioControlScript.DebugPrintLn ("Error in reading multiple model file: " + ex.Message);
			
			ScenarioControlScript.DebugPrintLn ("No multiple models file so returning null");
			
			// A missing or unreadable file is expected; null tells the caller there are no
			// multiple models.
			return null;
		}
		
		
		
		// The contents were trimmed above, so leading and trailing whitespace never reaches the
		// parser.
		multiplemodelfile = Utilities.getValuesFromStringStringIntPairs(amultiplemodelfilecontents, String.Empty);


		return multiplemodelfile;
	}
	
	public List<StringIntPair> loadMultipleModelsFileFromLocal (string directory)
	{
		List<StringIntPair> multiplemodelfile = null;
		
		// The same concatenation rule applies: directory must end with a separator.
		string multiplemodelsfilename = directory + "modelcounts.txt";
		
		string amultiplemodelfilecontents = string.Empty;
		
		try
		{
			StreamReader streamReader = new StreamReader (multiplemodelsfilename);
			
			amultiplemodelfilecontents = streamReader.ReadToEnd ();
			
			amultiplemodelfilecontents = amultiplemodelfilecontents.Trim();
			
			streamReader.Close ();
		}
		catch (Exception ex)
		{
			ScenarioControlScript.DebugPrintLn ("Error in reading multiple model file: " + ex.Message);
			
			ScenarioControlScript.DebugPrintLn ("No multiple models file so returning null");
			
			return null;
		}
		
		
		
		multiplemodelfile = Utilities.getValuesFromStringStringIntPairs(amultiplemodelfilecontents, String.Empty);


		return multiplemodelfile;
	}
	
	public double[,] loadStateWeatherDoublesFromLocal ()
	{
		ScenarioControlScript.DebugPrintLn("Inside ScenarioLoader::loadStateWeatherDoublesFromLocal");
		
		// Built from the directory stored by loadScenarioFromLocal, which must end with a
		// separator.
		string weatherfilename = m_scenariodirectory + "weather.xml";
		
		string weatherfilecontents = string.Empty;
		
		try
		{
			StreamReader streamReader = new StreamReader (weatherfilename);
			
			weatherfilecontents = streamReader.ReadToEnd ();
			
			streamReader.Close ();
		}
		catch (Exception ex)
		{
			ScenarioControlScript.DebugPrintLn ("Error in reading weather file: " + ex.Message);
			
			
			ScenarioControlScript.DebugPrintLn ("No doubles file so returning null");
			
			return null;
		}
		
		double[,] doubles = loadWeatherFromXML(weatherfilecontents);
		
		ScenarioControlScript.DebugPrintLn("First row = ");
		// Row 0 is logged unconditionally; row 1 only when the table has a second row.
		ScenarioControlScript.DebugPrintLn("" + doubles[0,0]);
		ScenarioControlScript.DebugPrintLn("" + doubles[0,1]);
		ScenarioControlScript.DebugPrintLn("" + doubles[0,2]);
		
		if (doubles.GetLength (0) > 1)
		{
			ScenarioControlScript.DebugPrintLn("Second row = ");
			ScenarioControlScript.DebugPrintLn("" + doubles[1,0]);
			ScenarioControlScript.DebugPrintLn("" + doubles[1,1]);
			ScenarioControlScript.DebugPrintLn("" + doubles[1,2]);
		}
		
		ScenarioControlScript.DebugPrintLn("Done ScenarioLoader::loadStateWeatherDoublesFromLocal");
		
		return doubles;
	}
	
	public double[,] loadWeatherFromXML (string xmltext)
	{
		XmlReader xmlReader = XmlReader.Create (new StringReader (xmltext));
		
		XmlDocument xmldoc = new XmlDocument ();
		xmldoc.Load (xmlReader);
		XmlNodeList xmlnodelistWeather = xmldoc.GetElementsByTagName ("weather");
		
		// With several weather elements, only the last one is kept in m_weather.
		for (int i = 0; i < xmlnodelistWeather.Count; i++)
		{
			XmlNode weatherNode = xmlnodelistWeather.Item (i);
			
			m_weather = getWeather (weatherNode);
		}
		
		int numkfs = m_weather.numKeyFrames();
		
		// One row per weather keyframe, four values per row.
		double[,] doubles = new double[numkfs, 4];
		
		//now load up the doubles from weather xml text
		
		for(int i = 0; i < numkfs; i++)
		{
			for(int j = 0 ; j < 4; j++)
			{
				doubles[i, j] = m_weather.m_keyframes[i].m_dvalues[j];
			}
		}
		
		return doubles;
	}
	
	private Weather getWeather (XmlNode weatherNode)
	{
		XmlElement weatherEl = weatherNode as XmlElement;
		
		Weather weather = new Weather();
		
		XmlNodeList ndsNodeList;
		
		ndsNodeList = weatherEl.GetElementsByTagName ("kf");
		
		for (int i = 0; i < ndsNodeList.Count; i++)
		{
			XmlNode weatherkeyframeNode = ndsNodeList.Item (i);
			WeatherKeyframe weatherkeyframe = getWeatherKeyframe (weatherkeyframeNode);
			
			weather.m_keyframes.Add(weatherkeyframe);
		}

		return weather;
	}
	
	private WeatherKeyframe getWeatherKeyframe (XmlNode weatherkeyframeNode)
	{
		XmlElement weatherkeyframeEl = weatherkeyframeNode as XmlElement;
				
		WeatherKeyframe weatherkeyframe = new WeatherKeyframe();
		
		// weatherstate is space-separated. The first four values are used and any further values
		// are ignored.
		double[] values = getAttribDoubles (weatherkeyframeEl, ' ', "weatherstate");
		
		for(int j = 0; j < 4; j++)
		{
			weatherkeyframe.m_dvalues[j] = values[j];
		}

		return weatherkeyframe;
	}
	
	
	/// <summary>
	/// Builds keyframe i from the bulk array returned by loadKeyFrameDoubles. i is both the first
	/// index into doubles and the id given to the keyframe.
	/// </summary>
	public KeyFrame createKeyFrame(double[,,] doubles, int i)
	{
		KeyFrame kf = new KeyFrame(i);
		
		// m_numnoderecords is set by getNodeRecords from the numrecords attribute, so a scenario
		// must already have been loaded on this instance. Until then both arrays have length zero
		// and the loop does nothing.
		kf.m_nodes = new double[m_numnoderecords, KeyFrame.NUMDOUBLES];
		kf.m_pactions = new int[m_numnoderecords];
		
		//go through the kf's nodes
		for (int j = 0; j < m_numnoderecords; j++)
		{
			//go through the doubles of the node
			for (int k = 0; k < KeyFrame.NUMDOUBLES; k++)
			{
				double doub = doubles[i, j, k];
				
				kf.m_nodes[j, k] = doub;
			}
			
			// The slot just past the node doubles holds the action code, so the third dimension of
			// doubles must be at least KeyFrame.NUMDOUBLES + 1. The cast truncates toward zero, so
			// 2.9 becomes 2.
			kf.m_pactions[j] = (int) doubles[i, j, KeyFrame.NUMDOUBLES];
		}
		
		return kf;
	}

	private KeyFrame getKeyFrame(XmlNode kfNode)
	{
		XmlElement kfEl = kfNode as XmlElement;

		int id        = getAttribInt (kfEl, "id");
		float visibility   = getAttribFloat (kfEl, "visibility");

		KeyFrame kf = new KeyFrame(id);
		
		kf.m_visibility = visibility;
		
		XmlNodeList nodesNodeList = kfEl.GetElementsByTagName ("node");
		if (nodesNodeList != null)
		{
			for (int i = 0, n = nodesNodeList.Count; i < n; i++)
			{
				XmlNode nodeNode = nodesNodeList.Item (i);
				KeyFrameNode kfn = getKeyFrameNode (nodeNode);

				kf.addNode (kfn);
			}
			
			// generateArrays runs once, after every node has been added, so the arrays reflect the
			// full node list.
			kf.generateArrays();
		}

		return kf;
	}
	
	private KeyFrameNode getKeyFrameNode (XmlNode nodeNode)
	{
		XmlElement nodeEl = nodeNode as XmlElement;
		
		int id = getAttribInt (nodeEl, "id");
		
		string type = getAttribString (nodeEl, "type");

		// The doubles attribute is space-separated and parsed with the invariant culture.
		double[] doubles = getAttribDoubles (nodeEl, ' ', "doubles");
		
		KeyFrameNode kfn = new KeyFrameNode();
		kfn.m_id = id;
		kfn.m_type = type;
		kfn.m_doubles = doubles;

		return kfn;
	}
	
	private NodeTable getNodeTable(XmlNode nodetableNode)
	{
		ScenarioControlScript.DebugPrintLn("Inside ScenarioLoader::getNodeTable");
		
		NodeTable nodetable = new NodeTable ();
		
		XmlElement nodetableEl = nodetableNode as XmlElement;
		
		XmlNodeList ndsNodeList;
		
		ndsNodeList = nodetableEl.GetElementsByTagName ("noderecords");
		if (ndsNodeList != null && ndsNodeList.Count > 0)
		{
			// Only the first noderecords element is read.
			XmlNode nodesNode = ndsNodeList.Item (0);
			XmlElement nodesEl = nodesNode as XmlElement;
			nodetable.m_noderecords = getNodeRecords (nodesEl);
		}

		ScenarioControlScript.DebugPrintLn("Done ScenarioLoader::getNodeTable");

		return nodetable;
	}
	
	private ThingTable getThingTable(XmlNode thingtableNode)
	{
		ScenarioControlScript.DebugPrintLn("Inside ScenarioLoader::getThingTable");
		
		ThingTable thingtable = new ThingTable ();
		
		XmlElement thingtableEl = thingtableNode as XmlElement;
		
		XmlNodeList ndsNodeList;
		
		ndsNodeList = thingtableEl.GetElementsByTagName ("thing");
		if(ndsNodeList != null && ndsNodeList.Count > 0)
		{
			for(int i = 0; i < ndsNodeList.Count; i++)
			{
				XmlNode thingNode = ndsNodeList.Item (i);
				XmlElement thingEl = thingNode as XmlElement;
				Thing thingi = getThing(thingEl);
				thingtable.addThing(thingi);
			}
		}

		ScenarioControlScript.DebugPrintLn("Done ScenarioLoader::getThingTable");

		return thingtable;
	}
	
	private Thing getThing(XmlElement tEl)
	{
		ScenarioControlScript.DebugPrintLn("Inside ScenarioLoader::getThing");
		
		int id = getAttribInt(tEl, "id");
		string name = getAttribString(tEl, "name");
		string type = getAttribString(tEl, "type");
		bool ismanualcontrol = getDefaultOrAttribBoolean(tEl, "ismanualcontrol", false);
		
		// -1 marks a node role that the nodes attribute does not name.
		int nnode_T_UTM_RY_HEADING = -1;
		int nnode_RZ = -1;
		int nnode_RX_S = -1;
		
		string nodesstr = getAttribString(tEl, "nodes");
		
		if(nodesstr.Length > 0)
		{
			// The nodes attribute is a list of name and index pairs. Only T_UTM_RY_HEADING, RZ and
			// RX_S are used and other names are ignored. If a name repeats, the last index wins.
			List<StringIntPair> nodes = Utilities.getValuesFromStringStringIntPairs(nodesstr, "nodes");
			
			for(int i = 0; i < nodes.Count; i++)
			{
				StringIntPair nodei = nodes[i];
				
				if(nodei.s0.Equals("T_UTM_RY_HEADING"))
				{
					nnode_T_UTM_RY_HEADING = nodei.i1;
				}
				else if(nodei.s0.Equals("RZ"))
				{
					nnode_RZ = nodei.i1;
				}
				else if(nodei.s0.Equals("RX_S"))
				{
					nnode_RX_S = nodei.i1;
				}
			}
		}
		
		Thing thing;
		
		if(type.Equals("sidewheelerpaddlesteamer") == true)
		{
			thing = new ThingSideWheelerPaddleSteamerViewer (id, name, type, ismanualcontrol, nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, m_scenario);
			ThingSideWheelerPaddleSteamerViewer steamer = (ThingSideWheelerPaddleSteamerViewer) thing;
			
			string centrestr           = getAttribString (tEl, "centre");
				
			if(string.IsNullOrEmpty(centrestr) == false)
			{
				double[] centredoubles    = Utilities.getValuesFromStringDoubleTriplet(centrestr, "centre");
				
				steamer.m_centre       = new double[3];
				steamer.m_centre[0]    = centredoubles[0];
				steamer.m_centre[1]    = centredoubles[1];
				steamer.m_centre[2]    = centredoubles[2];
			}
			
			// scalef defaults to 1.0, so an absent attribute leaves the scale unchanged. nfunnels
			// and npuffs default to 0, and beam to 0.0.
			double f = Utilities.getDefaultOrAttributeDouble (tEl, "scalef", 1.0);
			steamer.m_f                = f;
			
			int nfunnels = Utilities.getDefaultOrAttributeInt (tEl, "nfunnels", 0);
			steamer.m_nfunnels         = nfunnels;
			
			int npuffs = Utilities.getDefaultOrAttributeInt (tEl, "npuffs", 0);
			steamer.m_nsmokepuffs         = npuffs;
			
			double beam = Utilities.getDefaultOrAttributeDouble (tEl, "beam", 0.0);
			steamer.m_beam         = beam;
			
			XmlNodeList funnelsmokeposnodeslist = tEl.GetElementsByTagName ("funnelsmokepos");
			
			if(funnelsmokeposnodeslist != null && funnelsmokeposnodeslist.Count > 0)
			{
				int fscount = funnelsmokeposnodeslist.Count;
				
				steamer.m_funneldiameter = new double[fscount];
				steamer.m_funnelrakeangle = new double[fscount];
				
				steamer.m_funnelsmokeposcoords = new DoubleTriplet[fscount];
				
				for(int i = 0; i < fscount; i++)
				{
					XmlNode funnelsmokeposNode = funnelsmokeposnodeslist.Item (i);
					XmlElement funnelsmokeposEl = funnelsmokeposNode as XmlElement;
					FunnelSmokePos funnelsmokeposi = getScenarioFunnelSmokePos(funnelsmokeposEl);
					
					steamer.addFunnelSmokePos(funnelsmokeposi);
					
					string fsstr = funnelsmokeposi.m_value;
					
					// The value string carries five numbers: three smoke-position coordinates,
					// then the funnel diameter, then the rake angle. Indices 0 to 4 are read
					// below.
					double[] funnelsmokedoubles = Utilities.getValuesArrayFromStringDoubles(fsstr, "funnelsmokepos");
					
					steamer.m_funnelsmokeposcoords[i] = new DoubleTriplet (funnelsmokedoubles[0], funnelsmokedoubles[1], funnelsmokedoubles[2]);
					
					steamer.m_funneldiameter[i] = funnelsmokedoubles[3];
					steamer.m_funnelrakeangle[i] = funnelsmokedoubles[4];
				}
			}
			
			XmlNodeList noderownumsnodeslist = tEl.GetElementsByTagName ("noderownumbers");
			
			if(noderownumsnodeslist.Count > 0)
			{
				XmlNode noderownumsNode = noderownumsnodeslist.Item (0);
				
				XmlElement noderownumsEl = noderownumsNode as XmlElement;
				
				steamer.getNodeRowNumbers(noderownumsEl);
			}
			
		}
		else if(type.Equals("sternwheelerpaddlesteamer") == true)
		{
			thing = new ThingSternWheelerPaddleSteamerViewer (id, name, type, ismanualcontrol, nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, m_scenario);
			ThingSternWheelerPaddleSteamerViewer steamer = (ThingSternWheelerPaddleSteamerViewer) thing;

			
			string centrestr           = getAttribString (tEl, "centre");
				
			if(string.IsNullOrEmpty(centrestr) == false)
			{
				double[] centredoubles = Utilities.getValuesFromStringDoubleTriplet(centrestr, "centre");
				
				steamer.m_centre       = new double[3];
				steamer.m_centre[0]    = centredoubles[0];
				steamer.m_centre[1]    = centredoubles[1];
				steamer.m_centre[2]    = centredoubles[2];
			}
			
			double f = Utilities.getDefaultOrAttributeDouble (tEl, "scalef", 1.0);
			steamer.m_f                = f;
			
			int nfunnels = Utilities.getDefaultOrAttributeInt (tEl, "nfunnels", 0);
			steamer.m_nfunnels         = nfunnels;
			
			int npuffs = Utilities.getDefaultOrAttributeInt (tEl, "npuffs", 0);
			steamer.m_nsmokepuffs         = npuffs;
			
			double beam = Utilities.getDefaultOrAttributeDouble (tEl, "beam", 0.0);
			steamer.m_beam         = beam;
			
			XmlNodeList funnelsmokeposnodeslist = tEl.GetElementsByTagName ("funnelsmokepos");
			
			if(funnelsmokeposnodeslist != null && funnelsmokeposnodeslist.Count > 0)
			{
				int fscount = funnelsmokeposnodeslist.Count;
				
				steamer.m_funneldiameter = new double[fscount];
				steamer.m_funnelrakeangle = new double[fscount];
				
				steamer.m_funnelsmokeposcoords = new DoubleTriplet[fscount];
				
				for(int i = 0; i < fscount; i++)
				{
					XmlNode funnelsmokeposNode = funnelsmokeposnodeslist.Item (i);
					XmlElement funnelsmokeposEl = funnelsmokeposNode as XmlElement;
					FunnelSmokePos funnelsmokeposi = getScenarioFunnelSmokePos(funnelsmokeposEl);
					
					steamer.addFunnelSmokePos(funnelsmokeposi);
					
					string fsstr = funnelsmokeposi.m_value;
					
					// Same five-number layout as the side-wheeler: three coordinates, then the
					// diameter, then the rake angle.
					double[] funnelsmokedoubles = Utilities.getValuesArrayFromStringDoubles(fsstr, "funnelsmokepos");
					
					steamer.m_funnelsmokeposcoords[i] = new DoubleTriplet (funnelsmokedoubles[0], funnelsmokedoubles[1], funnelsmokedoubles[2]);
					
					steamer.m_funneldiameter[i] = funnelsmokedoubles[3];
					steamer.m_funnelrakeangle[i] = funnelsmokedoubles[4];
				}
			}
			
			XmlNodeList noderownumsnodeslist = tEl.GetElementsByTagName ("noderownumbers");
			
			if(noderownumsnodeslist.Count > 0)
			{
				XmlNode noderownumsNode = noderownumsnodeslist.Item (0);
				
				XmlElement noderownumsEl = noderownumsNode as XmlElement;
				
				steamer.getNodeRowNumbers(noderownumsEl);
			}
			
		}
		else if(type.Equals("sailship") == true)
		{
			thing = new ThingSailshipViewer (id, name, type, ismanualcontrol, nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, m_scenario);
			ThingSailshipViewer sailship = (ThingSailshipViewer) thing;

			
			string centrestr           = getAttribString (tEl, "centre");
				
			if(string.IsNullOrEmpty(centrestr) == false)
			{
				double[] centredoubles    = Utilities.getValuesFromStringDoubleTriplet(centrestr, "centre");
				
				sailship.m_centre       = new double[3];
				sailship.m_centre[0]    = centredoubles[0];
				sailship.m_centre[1]    = centredoubles[1];
				sailship.m_centre[2]    = centredoubles[2];
			}
			
			double f = Utilities.getDefaultOrAttributeDouble (tEl, "scalef", 1.0);
			sailship.m_f                = f;
			
			int nfunnels = Utilities.getDefaultOrAttributeInt (tEl, "nfunnels", 0);
			sailship.m_nfunnels         = nfunnels;
			
			int npuffs = Utilities.getDefaultOrAttributeInt (tEl, "npuffs", 0);
			sailship.m_nsmokepuffs     = npuffs;
			
			double beam = Utilities.getDefaultOrAttributeDouble (tEl, "beam", 0.0);
			sailship.m_beam         = beam;
			
			XmlNodeList funnelsmokeposnodeslist = tEl.GetElementsByTagName ("funnelsmokepos");
			
			if(funnelsmokeposnodeslist != null && funnelsmokeposnodeslist.Count > 0)
			{
				int fscount = funnelsmokeposnodeslist.Count;
				
				sailship.m_funneldiameter = new double[fscount];
				sailship.m_funnelrakeangle = new double[fscount];
				
				sailship.m_funnelsmokeposcoords = new DoubleTriplet[fscount];
				
				for(int i = 0; i < fscount; i++)
				{
					XmlNode funnelsmokeposNode = funnelsmokeposnodeslist.Item (i);
					XmlElement funnelsmokeposEl = funnelsmokeposNode as XmlElement;
					FunnelSmokePos funnelsmokeposi = getScenarioFunnelSmokePos(funnelsmokeposEl);
					
					sailship.addFunnelSmokePos(funnelsmokeposi);
					
					string fsstr = funnelsmokeposi.m_value;
					
					// Same five-number layout: three coordinates, then the diameter, then the rake
					// angle.
					double[] funnelsmokedoubles = Utilities.getValuesArrayFromStringDoubles(fsstr, "funnelsmokepos");
					
					sailship.m_funnelsmokeposcoords[i] = new DoubleTriplet (funnelsmokedoubles[0], funnelsmokedoubles[1], funnelsmokedoubles[2]);
					
					sailship.m_funneldiameter[i] = funnelsmokedoubles[3];
					sailship.m_funnelrakeangle[i] = funnelsmokedoubles[4];
				}
			}
			
			XmlNodeList noderownumsnodeslist = tEl.GetElementsByTagName ("noderownumbers");
			
			if(noderownumsnodeslist.Count > 0)
			{
				XmlNode noderownumsNode = noderownumsnodeslist.Item (0);
				
				XmlElement noderownumsEl = noderownumsNode as XmlElement;
				sailship.getNodeRowNumbers(noderownumsEl);
			}
			
		}
		else if(type.Equals("locomotive") == true)
		{
			thing = new ThingLocomotiveViewer (id, name, type, ismanualcontrol, nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, m_scenario);
			ThingLocomotiveViewer locomotive = (ThingLocomotiveViewer) thing;

			
			string centrestr           = getAttribString (tEl, "centre");
				
			if(string.IsNullOrEmpty(centrestr) == false)
			{
				double[] centredoubles = Utilities.getValuesFromStringDoubleTriplet(centrestr, "centre");
				
				locomotive.m_centre       = new double[3];
				locomotive.m_centre[0]    = centredoubles[0];
				locomotive.m_centre[1]    = centredoubles[1];
				locomotive.m_centre[2]    = centredoubles[2];
			}
			
			double f = Utilities.getDefaultOrAttributeDouble (tEl, "scalef", 1.0);
			locomotive.m_f                = f;
			
			// Locomotives read the nchimneys attribute rather than nfunnels.
			int nfunnels = Utilities.getDefaultOrAttributeInt (tEl, "nchimneys", 0);
			locomotive.m_nchimneys         = nfunnels;
			
			int npuffs = Utilities.getDefaultOrAttributeInt (tEl, "npuffs", 0);
			locomotive.m_nsmokepuffs         = npuffs;
			
			XmlNodeList chimneysmokeposnodeslist = tEl.GetElementsByTagName ("chimneysmokepos");
			
			if(chimneysmokeposnodeslist != null && chimneysmokeposnodeslist.Count > 0)
			{
				int fscount = chimneysmokeposnodeslist.Count;
				
				locomotive.m_chimneydiameter = new double[fscount];
				locomotive.m_chimneyrakeangle = new double[fscount];
				
				locomotive.m_chimneysmokeposcoords = new DoubleTriplet[fscount];
				
				for(int i = 0; i < fscount; i++)
				{
					XmlNode chimneysmokeposNode = chimneysmokeposnodeslist.Item (i);
					XmlElement chimneysmokeposEl = chimneysmokeposNode as XmlElement;
					FunnelSmokePos funnelsmokeposi = getScenarioFunnelSmokePos(chimneysmokeposEl);
					
					locomotive.addChimneySmokePos(funnelsmokeposi);
					
					string fsstr = funnelsmokeposi.m_value;
					
					// Chimney entries use the funnel layout: three coordinates, then the chimney
					// diameter, then the rake angle.
					double[] funnelsmokedoubles = Utilities.getValuesArrayFromStringDoubles(fsstr, "chimneysmokepos");
					
					locomotive.m_chimneysmokeposcoords[i] = new DoubleTriplet (funnelsmokedoubles[0], funnelsmokedoubles[1], funnelsmokedoubles[2]);
					
					locomotive.m_chimneydiameter[i] = funnelsmokedoubles[3];
					locomotive.m_chimneyrakeangle[i] = funnelsmokedoubles[4];
				}
			}
			
			XmlNodeList mainattribsnodeslist = tEl.GetElementsByTagName ("mainattributes");
			
			if(mainattribsnodeslist != null && mainattribsnodeslist.Count > 0)
			{
				XmlNode mainattribsNode = mainattribsnodeslist.Item (0);
				XmlElement mainattribsEl = mainattribsNode as XmlElement;
				
				string smokecolour = getAttribString (mainattribsEl, "smokecolour");
				
				locomotive.m_smokecolour = smokecolour;
			}
			
			
			
			XmlNodeList noderownumsnodeslist = tEl.GetElementsByTagName ("noderownumbers");
			
			if(noderownumsnodeslist.Count > 0)
			{
				XmlNode noderownumsNode = noderownumsnodeslist.Item (0);
				
				XmlElement noderownumsEl = noderownumsNode as XmlElement;
				
				locomotive.getNodeRowNumbers(noderownumsEl);
			}
			
		}
		else if(type.Equals("scenarioscene") == true)
		{
			thing = new ThingScenarioSceneViewer (id, name, type, nnode_T_UTM_RY_HEADING, ismanualcontrol, m_scenario);
			ThingScenarioSceneViewer scenarioscene = (ThingScenarioSceneViewer) thing;
			// The scenario keeps a direct reference to its scene thing. If several are present,
			// the last one read is kept.
			m_scenario.m_scenarioscenething = scenarioscene;
			
			XmlNodeList seanodeslist = tEl.GetElementsByTagName ("sea");
			
			// Only the first sea element is used; every dockarea element is added.
			if(seanodeslist.Count > 0)
			{
				XmlNode seaNode = seanodeslist.Item (0);
				XmlElement seaEl = seaNode as XmlElement;
						
				ScenarioSceneSeaViewer seaitem = getScenarioSceneSeaViewer(seaEl);

				scenarioscene.m_sea = seaitem;
			}
			
			XmlNodeList seadockareanodeslist = tEl.GetElementsByTagName ("dockarea");
			
			if(seadockareanodeslist != null)
			{
				int num = seadockareanodeslist.Count;
				
				for(int i = 0; i < num; i++)
				{
					XmlNode seadockareaNode = seadockareanodeslist.Item (i);
					XmlElement seadockareaEl = seadockareaNode as XmlElement;
							
					ScenarioSceneDockAreaViewer seadockitem = getScenarioSceneDockAreaViewer(seadockareaEl);
					
					scenarioscene.addDockArea (seadockitem);
				}
				
			}
		}
		else if(type.Equals("seastate") == true)
		{
			// The seastate constructor takes no node indices.
			thing = new ThingSeastateViewer (id, name, type, ismanualcontrol, m_scenario);
			ThingSeastateViewer seastate = (ThingSeastateViewer) thing;
			
			XmlNodeList tidenodeslist = tEl.GetElementsByTagName ("tide");
			
			// Only the first tide element is used.
			if(tidenodeslist != null && tidenodeslist.Count > 0)
			{
				XmlNode tideNode = tidenodeslist.Item (0);
				XmlElement tideEl = tideNode as XmlElement;
						
				SeastateTideViewer tideitem = getSeastateTideViewer(tideEl);
				
				seastate.m_tide = tideitem;
			}
			
		}
		else
		{
			thing = new Thing (id, name, type, ismanualcontrol, nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, m_scenario);
		}

		// This applies to every thing type. Only the first shipattributes element is read.
		XmlNodeList attribsnodeslist = tEl.GetElementsByTagName ("shipattributes");
		
		if(attribsnodeslist.Count > 0)
		{
			XmlNode attribsNode = attribsnodeslist.Item (0);
			XmlElement attribsEl = attribsNode as XmlElement;
					
			ShipAttributes saitem = getShipAttributes(attribsEl);
			
			thing.m_shipattributes = saitem;
		}
		
		XmlNodeList vpdnodeslist = tEl.GetElementsByTagName ("viewpointdynamic");
		
		if(vpdnodeslist != null)
		{
			int vpdscount = vpdnodeslist.Count;
			
			for(int i = 0; i < vpdscount; i++)
			{
				XmlNode vpdNode = vpdnodeslist.Item (i);
				
				XmlElement vpdEl = vpdNode as XmlElement;
						
				ViewpointDynamic viewpointdynamic = getScenarioViewpointDynamic(vpdEl);
				
				// The back-reference is set before the viewpoint is registered. Each viewpoint is
				// added to both the general list and the dynamic list.
				viewpointdynamic.m_thing = thing;
				
				thing.addViewpoint(viewpointdynamic);
				thing.addViewpointDynamic (viewpointdynamic);
			}
		}
		
		XmlNodeList vpsnodeslist = tEl.GetElementsByTagName ("viewpointstatic");
		
		if(vpsnodeslist != null)
		{
			int vpscount = vpsnodeslist.Count;
			
			for(int i = 0; i < vpscount; i++)
			{
				XmlNode vpsNode = vpsnodeslist.Item (i);
				
				XmlElement vpsEl = vpsNode as XmlElement;
						
				ViewpointStatic viewpointstatic = getScenarioViewpointStatic(vpsEl);
				
				// As with dynamic viewpoints, the back-reference is set first and the viewpoint
				// goes in both lists.
				viewpointstatic.m_thing = thing;
				
				thing.addViewpoint(viewpointstatic);
				
				thing.addViewpointStatic (viewpointstatic);
			}
		}
		
		XmlNodeList pssnodeslist = tEl.GetElementsByTagName ("pathsteps");
		if(pssnodeslist.Count > 0)
		{
			// Only the first pathsteps element is read.
			XmlNode pssNode = pssnodeslist.Item (0);
			
			XmlElement pssEl = pssNode as XmlElement;
			
			List<DoubleTriplet> coordtimes = getPathSteps(pssEl);
			
			for(int i = 0; i < coordtimes.Count; i++)
			{
				DoubleTriplet coordtimei = coordtimes[i];
				// Each triplet holds the time in seconds first, then the two coordinates.
				double tsec = coordtimei.d0;
				double[] coordi = new double[2];
				coordi[0] = coordtimei.d1;
				coordi[1] = coordtimei.d2;
				
				RollingStockPathStep pathsteptimei = new RollingStockPathStep(tsec, coordi);
				
				thing.m_pathsteps.Add (pathsteptimei);
			}
			
		}
		
		ScenarioControlScript.DebugPrintLn("Done ScenarioLoader::getThing");

		return thing;
	}
	
	private List<DoubleTriplet> getPathSteps(XmlElement pssEl)
	{
		// Values are read as consecutive triplets.
		string valuesstr = getAttribString (pssEl, "values");

		List<DoubleTriplet> pathsteps = Utilities.getValuesFromStringDoubleTriplets(valuesstr, "values");
		
		return pathsteps;
	}
	
	private FunnelSmokePos getScenarioFunnelSmokePos(XmlElement fspEl)
	{
		// The raw value string is kept on the object; the callers split it into numbers
		// themselves.
		string value = getAttribString (fspEl, "value");
		
		FunnelSmokePos funnelsmokepos = new FunnelSmokePos(value);
		
		return funnelsmokepos;
	}
	
	private ViewpointStatic getScenarioViewpointStatic(XmlElement vpEl)
	{
		string name  = getAttribString (vpEl, "name");
		double utm_x = getAttribDouble (vpEl, "UTM_x");
		double utm_y = getAttribDouble (vpEl, "UTM_y");
		double height = getAttribDouble (vpEl, "height");
		double initialheading = getAttribDouble (vpEl, "initialheading");
		
		
		ViewpointStatic vp = new ViewpointStatic(name, utm_x , utm_y, height, initialheading);
		
		return vp;
	}
	
	private ViewpointDynamic getScenarioViewpointDynamic(XmlElement vpEl)
	{
		string name          = getAttribString (vpEl, "name");
		double xoffset       = getAttribDouble (vpEl, "xoffset");
		double centreoffset  = getAttribDouble (vpEl, "centreoffset");
		double baseheight    = getAttribDouble (vpEl, "baseheight");
		double initialheading = getAttribDouble (vpEl, "initialheading");
		double initialfov     = getAttribDouble (vpEl, "initialfov");
		int nnode_T_UTM_RY_HEADING   = getAttribInt (vpEl, "nnode_T_UTM_RY_HEADING");
		int nnode_RZ          = getAttribInt (vpEl, "nnode_RZ");
		int nnode_RX_S        = getAttribInt (vpEl, "nnode_RX_S");
		
		ViewpointDynamic vp = new ViewpointDynamic(name, xoffset, centreoffset, baseheight, initialheading, initialfov);
		vp.m_nnode_T_UTM_RY_HEADING = nnode_T_UTM_RY_HEADING;
		vp.m_nnode_RZ = nnode_RZ;
		vp.m_nnode_RX_S = nnode_RX_S;
		
		return vp;
	}
	
	private WalschaertsTableNamed [] getScenarioWalschaertsTables(XmlNode nwtsnode)
	{
		XmlElement nwtsEl = nwtsnode as XmlElement;
		
		WalschaertsTableNamed [] wts = null;

		XmlNodeList nodelistwalschaertstables = nwtsEl.GetElementsByTagName ("walschaertstable");
		
		if (nodelistwalschaertstables != null)
		{
			int num = nodelistwalschaertstables.Count;
			
			// One slot per walschaertstable element, in document order.
			wts = new WalschaertsTableNamed[num];
			
			for(int i = 0; i < num; i++)
			{
				XmlElement wt = (XmlElement) nodelistwalschaertstables.Item (i);
				WalschaertsTableNamed nwt = getScenarioWalschaertsTable(wt);
				
				if(nwt != null)
				{
					wts[i] = nwt;
				}
			
			}
			
		}
		
		return wts;
	}
	
	private WalschaertsTableNamed getScenarioWalschaertsTable(XmlElement nwtEl)
	{
		WalschaertsTableNamed nwt = new WalschaertsTableNamed();
		
		string nlayersstr = nwtEl.GetAttribute ("nlayers");
		string nrowsstr = nwtEl.GetAttribute ("nrows");
		string ncolsstr = nwtEl.GetAttribute ("ncols");
		
		string locomotivenamestr = nwtEl.GetAttribute ("locomotivename");
		
		string reverseranglesstr = nwtEl.GetAttribute ("reverserangles");
		
		nwt.m_name = locomotivenamestr;
		
		int nlayers = 0;
		
		UtilitiesNumber.TryToParseInt (nlayersstr, out nlayers) ;
		
		int nrows = 0;
		
		UtilitiesNumber.TryToParseInt (nrowsstr, out nrows) ;
		
		int ncols = 0;
		
		UtilitiesNumber.TryToParseInt (ncolsstr, out ncols) ;
		
		// Dimensions come from the nlayers, nrows and ncols attributes. The three lengths are
		// stored alongside the table for callers.
		nwt.m_walschaertsreversertable = new double[nlayers, nrows, ncols];
		nwt.m_tablelength0 = nlayers;
		nwt.m_tablelength1 = nrows;
		nwt.m_tablelength2 = ncols;
		
		string nwtvaluesstr = nwtEl.GetAttribute ("values");
		
		List<double> nwtvalues = Utilities.getValuesFromStringDoublesSpaceSeparated (nwtvaluesstr, "values");

		int l = 0;
		
		for(int i = 0; i < nlayers; i++)
		{
			for(int j = 0; j < nrows; j++)
			{
				for(int k = 0; k < ncols; k++)
				{
					// Values are consumed row-major. With nrows = 3 and ncols = 4, cell [1, 2, 3]
					// takes values[1*12 + 2*4 + 3] = values[23]. If values run out, the remaining
					// cells keep their default of zero; surplus values are ignored.
					if(l < nwtvalues.Count)
					{
						nwt.m_walschaertsreversertable[i, j, k] = nwtvalues[l];
					}
					
					l++;
				}
			}
		}
		
		// Reverser angles are space-separated and kept in file order.
		List<double> reverserangles = Utilities.getValuesFromStringDoublesSpaceSeparated (reverseranglesstr, "reverserangles");
		
		int numreverserangles = reverserangles.Count;
		
		nwt.m_reverserangles = new double[numreverserangles];
		
		for(int i = 0; i < numreverserangles; i++)
		{
			nwt.m_reverserangles[i] = reverserangles[i];
		}
		
		return nwt;
	}
	
	private ShipAttributes getShipAttributes(XmlElement saEl)
	{
		double centreheight = getAttribDouble (saEl, "centreheight");
		
		double acc = getAttribDouble (saEl, "acc");
		
		double dec = getAttribDouble (saEl, "dec");
		
		double aR = getAttribDouble (saEl, "aR");
		
		double bR = getAttribDouble (saEl, "bR");
		
		double cR = getAttribDouble (saEl, "cR");
		
		double length_metres = getAttribDouble (saEl, "length_metres");
		
		double wheelrotationspeedfactor = getAttribDouble (saEl, "wheelrotationspeedfactor");
		
		string lengthunits = getAttribString (saEl, "lengthunits");
		
		string smokecolour = getAttribString (saEl, "smokecolour");
		
		ShipAttributes sa = new ShipAttributes();
		
		// Only centreheight is converted. Every other length is stored as given. The unit test is
		// an exact, case-sensitive match on "feet".
		if(lengthunits.Equals("feet"))
		{
			centreheight  *= Utilities.METRES_PER_FOOT;
		}
		
		double bowwavemaxheight = getAttribDouble (saEl, "bowwavemaxheight");
		double bowwaveoffset = getAttribDouble (saEl, "bowwaveoffset");
		double distancefrombow_bowwave = getAttribDouble (saEl, "distancefrombow_bowwave");
		double halfwidth = getAttribDouble (saEl, "halfwidth");
		
		double boundarylayeroffset = getAttribDouble (saEl, "boundarylayeroffset");
		double boundarylayerminwidth = getAttribDouble (saEl, "boundarylayerminwidth");
		double boundarylayermaxwidth = getAttribDouble (saEl, "boundarylayermaxwidth");
		double boundarylayerbaselength = getAttribDouble (saEl, "boundarylayerbaselength");
		
		double draught         = getAttribDouble (saEl, "draught");
		
		sa.m_centreheight = centreheight;
		sa.m_acc = acc;
		sa.m_dec = dec;
		sa.m_aR  = aR;
		sa.m_bR  = bR;
		sa.m_cR = cR;
		sa.m_length_metres = length_metres;
		sa.m_wheelrotationspeedfactor = wheelrotationspeedfactor;
		sa.m_smokecolour   = smokecolour;
		
		sa.m_bowwavemaxheight = bowwavemaxheight;
		sa.m_bowwaveoffset = bowwaveoffset;
		sa.m_distancefrombow_bowwave = distancefrombow_bowwave;
		sa.m_halfwidth = halfwidth;

		sa.m_boundarylayeroffset = boundarylayeroffset;
		sa.m_boundarylayerminwidth = boundarylayerminwidth;
		sa.m_boundarylayermaxwidth = boundarylayermaxwidth;
		sa.m_boundarylayerbaselength = boundarylayerbaselength;
		
		sa.m_sidewheelcentrex_offset = getAttribDouble (saEl, "sidewheelcentrex_offset");
		sa.m_portwheelcentrez_offset = getAttribDouble (saEl, "portwheelcentrez_offset");
		sa.m_starboardwheelcentrez_offset = getAttribDouble (saEl, "starboardwheelcentrez_offset");
		sa.m_bladewidth = getAttribDouble (saEl, "bladewidth");
		sa.m_wheelradius = getAttribDouble (saEl, "wheelradius");
		sa.m_wakeheightmax = getAttribDouble (saEl, "wakeheightmax");
		
		sa.m_draught = draught;
		
		return sa;
	}
	
	private SeastateTideViewer getSeastateTideViewer(XmlElement ssEl)
	{
		SeastateTideViewer seastatetide = new SeastateTideViewer();
		
		double hightideheight  = getAttribDouble (ssEl, "hightideheight");
		double lowtideheight   = getAttribDouble (ssEl, "lowtideheight");
		int nhighsecs  = getAttribInt (ssEl, "nhighsecs");
		int nlowsecs   = getAttribInt (ssEl, "nlowsecs");
		
		seastatetide.m_hightideheight = hightideheight;
		seastatetide.m_lowtideheight = lowtideheight;
		
		seastatetide.m_nhighsecs = nhighsecs;
		seastatetide.m_nlowsecs = nlowsecs;
		
		return seastatetide;
	}
	
	private ScenarioSceneDockAreaViewer getScenarioSceneDockAreaViewer(XmlElement daEl)
	{
		ScenarioSceneDockAreaViewer scenariosceneitem = new ScenarioSceneDockAreaViewer();

		// A dock area counts as half-tide unless the attribute says "false".
		bool ishalftide         = getDefaultOrAttribBoolean (daEl, "ishalftide", true);
		double minx         = getAttribDouble (daEl, "minx");
		double maxx         = getAttribDouble (daEl, "maxx");
		double miny         = getAttribDouble (daEl, "miny");
		double maxy         = getAttribDouble (daEl, "maxy");
		
		string vertxstr      = getAttribString (daEl, "vertx");
		double[] vertx       = Utilities.getDoublesFromStringSpacesSeparated (vertxstr);
		
		string vertystr      = getAttribString (daEl, "verty");
		double[] verty       = Utilities.getDoublesFromStringSpacesSeparated (vertystr);

		scenariosceneitem.m_ishalftide = ishalftide;
		scenariosceneitem.m_minx = minx;
		scenariosceneitem.m_maxx = maxx;
		scenariosceneitem.m_miny = miny;
		scenariosceneitem.m_maxy = maxy;
		scenariosceneitem.m_vertx = vertx;
		scenariosceneitem.m_verty = verty;
		// The vertex count comes from vertx, so verty must hold at least as many entries.
		scenariosceneitem.m_nvert = vertx.Length;
		
		return scenariosceneitem;
	}
	
	private ScenarioSceneSeaViewer getScenarioSceneSeaViewer(XmlElement seaEl)
	{
		ScenarioSceneSeaViewer scenariosceneitem = new ScenarioSceneSeaViewer();

		
		double minx         = getAttribDouble (seaEl, "minx");
		double maxx         = getAttribDouble (seaEl, "maxx");
		double miny         = getAttribDouble (seaEl, "miny");
		double maxy         = getAttribDouble (seaEl, "maxy");
		
		string vertxstr      = getAttribString (seaEl, "vertx");
		double[] vertx       = Utilities.getDoublesFromStringSpacesSeparated (vertxstr);
		
		string vertystr      = getAttribString (seaEl, "verty");
		double[] verty       = Utilities.getDoublesFromStringSpacesSeparated (vertystr);
		
		scenariosceneitem.m_minx = minx;
		scenariosceneitem.m_maxx = maxx;
		scenariosceneitem.m_miny = miny;
		scenariosceneitem.m_maxy = maxy;
		scenariosceneitem.m_vertx = vertx;
		scenariosceneitem.m_verty = verty;
		// The vertex count comes from vertx, so verty must hold at least as many entries.
		scenariosceneitem.m_nvert = vertx.Length;
		
		return scenariosceneitem;
	}
	
	private List <NodeRecordNew> getNodeRecords(XmlElement noderecordsEl)
	{
		// numrecords only sets the initial capacity of the list and m_numnoderecords; the list
		// holds one entry per noderec element read.
		int numrecords = getAttribInt (noderecordsEl, "numrecords");
		
		// The count in the numrecords attribute, not the number of noderec elements actually read,
		// becomes m_numnoderecords. That count sizes every array built in createKeyFrame.
		m_numnoderecords = numrecords;
		
		ScenarioControlScript.DebugPrintLn("numrecords = " + numrecords);

		List <NodeRecordNew> noderecords = new List<NodeRecordNew>(numrecords);

		XmlNodeList noderecordsNodeList = noderecordsEl.GetElementsByTagName ("noderec");
		
		if (noderecordsNodeList != null)
		{
			for (int i = 0; i < noderecordsNodeList.Count; i++)
			{
				XmlNode noderecNode  = noderecordsNodeList.Item (i);
				XmlElement noderecEl = noderecNode as XmlElement;
				
				// The element's position in the list is passed along with it.
				NodeRecordNew noderec = getNodeRec (noderecEl, i);
				
				if(noderec != null)
				{
					noderecords.Add (noderec);
				}
				
			}
		}

		return noderecords;
	}
	
	private NodeRecordNew getNodeRec(XmlElement noderecEl, int nnode)
	{
		int id = getAttribInt (noderecEl, "id");
		string type = getAttribString (noderecEl, "type");
		string thingname = getAttribString (noderecEl, "thingname");
		string modelname = getAttribString (noderecEl, "modelname");
		
		// An absent parent attribute is handled like an empty value.
		int parent = getAttribInt (noderecEl, "parent");
		
		string isdriverstr = getAttribString (noderecEl, "isdriver");
		string isdrivenstr = getAttribString (noderecEl, "isdriven");
		
		string drivennodesstr = getAttribString (noderecEl, "drivennodes");
		string drivenfunctionstr = getAttribString (noderecEl, "drivenfunction");
		
		string ismanualnodestr = getAttribString (noderecEl, "ismanualnode");
		
		string haspathstepsstr = getAttribString (noderecEl, "haspathsteps");
		
		string hascodriversstr = getAttribString (noderecEl, "hascodrivers");
		string codrivernodesstr = getAttribString (noderecEl, "codrivernodes");
		
		bool ismanualnode = false;
		bool isdriver = false;
		bool isdriven = false;
		bool haspathsteps = false;
		bool hascodrivers = false;
		
		// A flag is set only by the exact lowercase text "true". Anything else, including "True"
		// or a missing attribute, leaves it false.
		if(ismanualnodestr.Equals("true"))
		{
			ismanualnode = true;
		}
		
		if(isdriverstr.Equals("true"))
		{
			isdriver = true;
		}
		
		if(isdrivenstr.Equals("true"))
		{
			isdriven = true;
		}
		
		if(haspathstepsstr.Equals("true"))
		{
			haspathsteps = true;
		}
		
		if(hascodriversstr.Equals("true"))
		{
			hascodrivers = true;
		}
		
		NodeRecordNew noderecordnewi = new NodeRecordNew(id, type, thingname, modelname, ismanualnode, parent);
		noderecordnewi.m_haspathsteps = haspathsteps;
		
		noderecordnewi.m_isdriver = isdriver;
		
		noderecordnewi.m_isdriven = isdriven;
		
		if(isdriver == true)
		{
			// drivennodes is a comma-separated id list such as "4, 7, 9". Each entry is trimmed
			// and parsed on its own, and the ids keep their order.
			string[] drivennodesstringarray = drivennodesstr.Trim().Split(new char[1] {','});
			
			for(int i = 0; i < drivennodesstringarray.Length; i++)
			{
				int did = 0;
				
				UtilitiesNumber.TryToParseInt ( drivennodesstringarray[i].Trim(), out did) ;
				
				noderecordnewi.m_drivennodeids.Add (did);
			}
			
			int numdrivennodes = noderecordnewi.m_drivennodeids.Count;
			
			// The id list is copied into an array only when none exists yet, so an array already
			// present on the record is kept.
			if(numdrivennodes > 0 && noderecordnewi.m_drivennodes == null)
			{
				noderecordnewi.m_drivennodes = new int[numdrivennodes];
				
				for(int i = 0; i < numdrivennodes; i++)
				{
					noderecordnewi.m_drivennodes[i] = noderecordnewi.m_drivennodeids[i];
				}
			}
		}
		
		noderecordnewi.m_hascodrivers = hascodrivers;
		
		if(hascodrivers == true)
		{
			// codrivernodes uses the same comma-separated id format as drivennodes.
			string[] codrivernodesstringarray = codrivernodesstr.Trim().Split(new char[1] {','});
			
			for(int i = 0; i < codrivernodesstringarray.Length; i++)
			{
				int cid = 0;
				
				UtilitiesNumber.TryToParseInt ( codrivernodesstringarray[i].Trim(), out cid) ;
				
				noderecordnewi.m_codrivernodeids.Add (cid);
			}
			
			int numcodrivernodes = noderecordnewi.m_codrivernodeids.Count;
			
			if(numcodrivernodes > 0 && noderecordnewi.m_codrivernodes == null)
			{
				noderecordnewi.m_codrivernodes = new int[numcodrivernodes];
				
				for(int i = 0; i < numcodrivernodes; i++)
				{
					noderecordnewi.m_codrivernodes[i] = noderecordnewi.m_codrivernodeids[i];
				}
			}
		}
			
		
		if(isdriven == true)
		{
			// drivenfunction has the form "name, p1 p2 ...". The part before the first comma is
			// the function type. The part after it is a space-separated parameter list, so "f, 1
			// 0.5" gives type "f" and parameters [1, 0.5]. Text after a second comma is dropped.
			string [] udf = drivenfunctionstr.Trim().Split(new char[1]{','});
			noderecordnewi.m_drivenfunctiontype = udf[0].Trim();			
			noderecordnewi.m_drivenparameters = Utilities.getDoublesFromStringSpacesSeparated(udf[1].Trim());
		}
		
		return noderecordnewi;
	}

	/// <summary>
	/// Returns the empty string, never null, when the attribute is absent. Callers rely on this
	/// when they call Equals, Length or Trim on the result.
	/// </summary>
	public static string getAttribString (XmlElement el, string attribname)
	{
		string s = string.Empty;

		XmlAttribute attnode = el.Attributes [attribname];

		if (attnode != null)
		{
			s = attnode.Value;
		}

		return s;
	}

	/// <summary>
	/// An absent attribute is passed to the parser as the empty string.
	/// </summary>
	public static int getAttribInt (XmlElement el, string attribname)
	{
		int i = 0;
		string s = string.Empty;

		XmlAttribute attnode = el.Attributes [attribname];

		if (attnode != null)
		{
			s = attnode.Value;
		}
		
		UtilitiesNumber.TryToParseInt (s, out i) ;
		
		return i;
	}

	/// <summary>
	/// An absent attribute is passed to the parser as the empty string.
	/// </summary>
	public static float getAttribFloat (XmlElement el, string attribname)
	{
		float d = 0.0f;
		string s = string.Empty;

		XmlAttribute attnode = el.Attributes [attribname];

		if (attnode != null)
		{
			s = attnode.Value;
		}
		
		UtilitiesNumber.TryToParseFloat (s, out d) ;
			
		return d;
	}

	/// <summary>
	/// An absent attribute is passed to the parser as the empty string.
	/// </summary>
	public static double getAttribDouble (XmlElement el, string attribname)
	{
		double d = 0.0;
		string s = string.Empty;

		XmlAttribute attnode = el.Attributes [attribname];

		if (attnode != null)
		{
			s = attnode.Value;
		}
		
		UtilitiesNumber.TryToParseDouble (s, out d) ;
			
		return d;
	}
	
	private static double[] getAttribDoubles (XmlElement el, char delimiter, string attribname)
	{
		string s = string.Empty;

		XmlAttribute attnode = el.Attributes [attribname];

		if (attnode != null)
		{
			s = attnode.Value;
		}

		s = s.Trim ();

		// Empty entries are removed, so repeated delimiters such as "1  2" still give two values.
		// An empty or absent attribute gives an empty array.
		string[] sl = s.Split (new char[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
		int n = sl.Length;

		double[] ds = new double [n];
		
		for(int i = 0; i < n; i++)
		{
			double d; 
			
			// Parsing uses the invariant culture, so "." is always the decimal separator, whatever
			// the device locale. A token that does not parse becomes 0.0 in its own position, so
			// indices are preserved: "1.5 x 2" gives [1.5, 0, 2].
			bool bc = double.TryParse (sl [i], NumberStyles.Float, CultureInfo.InvariantCulture, out d);
								
				if (bc)
				{
					ds [i] = d;
				}
				else
				{
					ds [i] = 0.0;
				}
		}
		

		return ds;
	}
	
	private static bool getDefaultOrAttribBoolean (XmlElement el, string attribname, bool bdefault)
	{
		string s = string.Empty;
		
		bool b = bdefault;
		
		XmlAttribute attnode = el.Attributes [attribname];

		if (attnode != null)
		{
			s = attnode.Value;
			
			// Only the exact texts "true" and "false" change the result. Any other text, such as
			// "True" or "1", keeps the default, as does an absent attribute.
			if(s.Equals("true"))
			{
				b = true;
			}
			else if(s.Equals("false"))
			{
				b = false;
			}
		}
		
		return b;

	}
	
	private static int getDefaultOrAttribInt (XmlElement el, string attribname, int idefault)
	{
		int i = idefault;

		XmlAttribute attnode = el.Attributes [attribname];

		if (attnode != null)
		{
			int idd;
			
			// int.TryParse here uses the current culture. A value that does not parse falls back
			// to the default.
			bool bc = int.TryParse (attnode.Value, out idd);
								
				if (bc == true)
				{
					i = idd;
				}
				else
				{
					i = idefault;
				}
			
		}
		
		return i;
	}
}
