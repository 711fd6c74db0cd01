using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// Viewer for a stern wheel paddle steamer. It holds one stern wheel wake besides the shared bow
/// wave and boundary layer nodes.
/// </summary>
public class ThingSternWheelerPaddleSteamerViewer : ThingNavalViewer {
	// boat specific row numbers
	public int m_nnode_sternwheelwakenode_T_RY = -1;
	public int m_nnode_sternwheelwakenode_S = -1;
	public int m_nnode_sternwheelwakereversenode_S = -1;
    public int m_nnode_model_sternwheelwake = -1;
	public int m_nnode_model_sternwheelwakereverse = -1;

	/**
	 * Create an AbstractThingView3D
	 */
	public ThingSternWheelerPaddleSteamerViewer(int thingID, String name, string type, bool ismanualcontrol,
		int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S, Scenario scenario)
		: base(thingID, name, type, ismanualcontrol, nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, scenario) {
		// Six wake slots are allocated for this ship type.
		m_gameobjectwake = new GameObject[6];
	}

	// ********************************************
	// public methods
	// ********************************************


	/**
	 * Get the NODEROW and NODE numbers in the NODETABLE
	 * If a DYNAMIC set of subnodes are necessary, set them too
	 * 
	 * 
	 */
	public void getNodeRowNumbers(XmlElement nrnEl) {
		// A missing attribute becomes -1, which the identifyInactiveNodes check treats as absent.
		m_nnode_shipsmokeoffset = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_shipsmokeoffset", -1);
		m_nnode_shipwakeoffset = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_shipwakeoffset", -1);
		m_nnode_bowwavefrontnode_T = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_bowwavefrontnode_T", -1);
		m_nnode_bowwavefrontnode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_bowwavefrontnode_S", -1);
		m_nnode_bowwavefrontnode_MODEL = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_bowwavefrontnode_MODEL", -1);
		m_nnode_bowwavePORTnode_T_RY = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_bowwavePORTnode_T_RY", -1);
		m_nnode_bowwaveSTARnode_T_RY = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_bowwaveSTARnode_T_RY", -1);
		m_nnode_bowwavePORTnode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_bowwavePORTnode_S", -1);
		m_nnode_bowwaveSTARnode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_bowwaveSTARnode_S", -1);
		m_nnode_bowwavePORTnode_MODEL = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_bowwavePORTnode_MODEL", -1);
		m_nnode_bowwaveSTARnode_MODEL = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_bowwaveSTARnode_MODEL", -1);
		m_nnode_boundarylayernode_T = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_boundarylayernode_T", -1);
		m_nnode_boundarylayernode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_boundarylayernode_S", -1);
		m_nnode_boundarylayernode_MODEL = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_boundarylayernode_MODEL", -1);
		m_nnode_sternwheelwakenode_T_RY = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_sternwheelwakenode_T_RY", -1);
		m_nnode_sternwheelwakenode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_sternwheelwakenode_S", -1);
		m_nnode_sternwheelwakereversenode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_sternwheelwakereversenode_S", -1);
		// The attribute names end in _MODEL, while the fields put model first. Keep both sides in
		// step when renaming.
		m_nnode_model_sternwheelwake = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_sternwheelwake_MODEL", -1);
		m_nnode_model_sternwheelwakereverse = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_sternwheelwakereverse_MODEL", -1);
	}


	/**
	 * A type of ship has been set up (i.e. a ship technology has been created) 
	 * that has 
	 * <br>
	 * 1) AN ARRAY of identifying features WHICH ARE NOT ALWAYS USED,
	 * <br>
	 * e.g. a bow wave, boundary layer features, etc.
	 * <br>
	 * 2) METHODS for updating the ARRAY of features in the xml file 
	 * and in memory.
	 * <br>
	 * If this is a subclass AND if there is a case where the array of 
	 * identifying features is not to be present, then the object's m_nnode_bowwavefrontnode_T
	 * will have less than 0 as a value.
	 * <br>
	 * The subclass will override this method and if the object's m_nnode_bowwavefrontnode_T
	 * value is less than 0 then there are no inactive features
	 */
	public override void identifyInactiveNodes(Scenario scenario) {
		ScenarioControlScript.DebugPrintLn("Identifying inactive nodes for sternwheelerpaddlesteamer");
		// Without a bow wave front node nothing is deactivated, including the stern wheel wake
		// nodes, even if they were given.
		if (m_nnode_bowwavefrontnode_T < 0) {
			return;
		}
		NodeTable nt = scenario.m_nodetable;
		// Only scale and model rows are listed, so m_nnode_sternwheelwakenode_T_RY stays active.
		// Once the front node is set, every listed row must be a valid index into m_noderecords.
		int[] nodesheld = new int[] { m_nnode_bowwavefrontnode_S, m_nnode_bowwavefrontnode_MODEL,
							m_nnode_bowwavePORTnode_S, m_nnode_bowwaveSTARnode_S,
							m_nnode_bowwavePORTnode_MODEL, m_nnode_bowwaveSTARnode_MODEL,
							m_nnode_boundarylayernode_S, m_nnode_boundarylayernode_MODEL,
							m_nnode_sternwheelwakenode_S, m_nnode_sternwheelwakereversenode_S,
							m_nnode_model_sternwheelwake, m_nnode_model_sternwheelwakereverse
						};

		for (int i = 0; i < nodesheld.Length; i++) {
			NodeRecordNew nr = nt.m_noderecords[nodesheld[i]];
			nr.m_isactive = false;
		}
	}

}
