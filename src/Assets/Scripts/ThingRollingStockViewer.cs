/// <summary>
/// Rail-vehicle form of Thing that adds chimney smoke coordinates, diameters, rake angles and
/// colours, all left null by the constructor.
/// </summary>
public class ThingRollingStockViewer : Thing {
    public DoubleTriplet[] m_chimneysmokeposcoords;
    public double[] m_chimneydiameter;
    public double[] m_chimneyrakeangle;
    public string[] m_chimneycolour;


    public ThingRollingStockViewer(int thingID, string name, string type, bool ismanualcontrol,
                            int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S,
                            Scenario scenario) : base(thingID, name, type, ismanualcontrol,
                        nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, scenario) {
    }
}
