/*
 * Locomotive form of rolling stock that collects chimney smoke positions in a list. It reads the
 * leading wheel and bogie position limits from an XML element, with 0 when an attribute is absent.
 * Its identifyInactiveNodes does nothing, so the base class's log line is not printed for
 * locomotives.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


public class ThingLocomotiveViewer : ThingRollingStockViewer {
    public List<FunnelSmokePos> m_chimneysmokepos = new List<FunnelSmokePos>();
    public double[] m_centre;
    public double m_leadingwheelsbogiespositionmin;
    public double m_leadingwheelsbogiespositionmax;
    public int m_nchimneys;
    public int m_nsmokepuffs;
    public string m_smokecolour;

    public GameObject[] m_gameobjectchimneysmoke;

    public ThingLocomotiveViewer(int thingID, string name, string type, bool ismanualcontrol, 
        int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S, Scenario scenario) 
        : base(thingID, name, type, ismanualcontrol, nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, scenario) {
    }

    /// <summary>
    /// Both limits come from attributes of nrnEl, defaulting to 0.
    /// </summary>
    public void getNodeRowNumbers(XmlElement nrnEl) {
        m_leadingwheelsbogiespositionmin = Utilities.getDefaultOrAttributeDouble(nrnEl, "leadingwheelsbogiespositionmin", 0);
        m_leadingwheelsbogiespositionmax = Utilities.getDefaultOrAttributeDouble(nrnEl, "leadingwheelsbogiespositionmax", 0);
    }


    public override void identifyInactiveNodes(Scenario scenario) {
    }

    public void addChimneySmokePos(FunnelSmokePos fsp) {
        m_chimneysmokepos.Add(fsp);
    }
}
