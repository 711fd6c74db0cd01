/// <summary>
/// Plain data holder for one component of a thing. It holds wheel factors, chimney geometry and
/// smoke coordinates, bogie count and offsets, and the owning thing's ID and reference. It also
/// holds node indices, where the per-part wheel, bogie, tender and shaft indices default to -1 for
/// unassigned. It has no behaviour, and the constructor leaves every array and reference null.
/// </summary>
public class ThingComponentViewer {
    
    public double m_Kdrivingwheels;
    public double m_Kleadingwheels;
    public double m_Ktrailingwheels;
    public double[] m_centre;
    public double[] m_chimneydiameters;
    public double[] m_chimneyrakeangles;
    public DoubleTriplet[] m_chimneysmokeposcoords;
    public double m_distancefromfront;
    public double m_f;
    public int m_id;
    public double m_leadingbogieX;
    public double m_leadingbogieY;
    public int m_nnode_RX_S;
    public int m_nnode_RZ;
    public int m_nnode_T_UTM_RY_HEADING;
    public int[] m_nnode_drivennodes; // used when the function has wheels e.g. shaft linkages
    public int m_nnode_locosmokeoffset;
    public double m_tenderdistancefromfront;

    public int m_nbogies;
    public double m_bogieoffset0;
    public double m_bogieoffset1;

    public int m_thingid;
    public Thing m_thing;

    public int m_nnode_drivingwheels = -1;
    public int m_nnode_leadingbogie = -1;
    public int m_nnode_leadingwheels = -1;
    public int m_nnode_tenderrotation = -1;
    public int m_nnode_trailingwheels = -1;
    public int m_nnode_reversingshaftassemblyRZ = -1;

    public int m_nnode_bogie1 = -1;
    public int m_nnode_bogie2 = -1;
    public string m_type;

    public ThingComponentViewer() {
    }
}
