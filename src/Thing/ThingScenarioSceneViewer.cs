using System;
using System.Collections.Generic;
using UnityEngine;

/** class to hold scenario scene data specific to visualisation */
public class ThingScenarioSceneViewer : Thing {

	/** sea given by m_nnode_T_UTM_RY_HEADING to set the height and rotation */
	public ScenarioSceneSeaViewer m_sea;

	/** a list of dockareas individual areas that need to be checked */
	public List<ScenarioSceneDockAreaViewer> m_dockareas = new List<ScenarioSceneDockAreaViewer>();

	// ********************************************
	// constructors
	// ********************************************
	public ThingScenarioSceneViewer(int thingID, String name, string type, int nnode_T_UTM_RY_HEADING, bool ismanualcontrol, Scenario scenario)
	: base(thingID, name, type, ismanualcontrol, nnode_T_UTM_RY_HEADING, -1, -1, scenario) {
	}

	// ********************************************
	// public methods
	// ********************************************

	/** can add more than one dock area as some cities have lots of docks */
	public void addDockArea(ScenarioSceneDockAreaViewer da) {
		// Areas are appended in call order with no duplicate check, so the same area added twice
		// is held twice.
		m_dockareas.Add(da);
	}

}
