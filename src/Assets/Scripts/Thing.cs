/*
 * Base class for every simulated object, such as ships, rolling stock and the scenario scene. It
 * records the scene-graph node indices the object drives, a manual-control state vector, and its
 * viewpoints. It builds camera hierarchies for viewpoints: static ones hang off the root node and
 * dynamic ones off the object's moving node. It tracks which sea or half-tide dock polygon the
 * object last occupied, so repeated position checks usually test one polygon. Subclasses override
 * the manual-update, initialisation and inactive-node hooks, which do nothing here. The
 * parameterised constructor creates the viewpoint containers, and the default constructor leaves
 * them null.
 */
using System.Collections.Generic;
using UnityEngine;

public class Thing {
    public int m_thingID;
    public string m_name;
    public string m_type;
    public bool m_ismanualcontrol;
    private string m_smokecolour;

    public string m_thingtype = string.Empty;
    /// <summary>
    /// Stays -1 until getIntegerType matches the type string, and an unrecognised type leaves it at
    /// -1.
    /// </summary>
    public int m_itype = -1;

    public static int WEATHER_WIND_DIRECTION = 1;
    public static int WEATHER_WIND_SPEED = 0;
    public static int WEATHER_VISIBILITY_VALUE = 2;
    public static int WEATHER_RAIN_VALUE = 3;

    /// <summary>
    /// Column indices into a keyframe node row, copied from KeyFrame so that subclasses can read
    /// getnoderow results by name.
    /// </summary>
    public int TX = KeyFrame.TX;
    public int TY = KeyFrame.TY;
    public int TZ = KeyFrame.TZ;
    public int ROT = KeyFrame.ROT;
    public int SX = KeyFrame.SX;
    public int SY = KeyFrame.SY;
    public int SZ = KeyFrame.SZ;
    public int SPEED = KeyFrame.SPEED;
    public int HEADING = KeyFrame.HEADING;

    public ViewpointSet m_viewpointset;
    public List<ViewpointDynamic> m_viewpointdynamics;
    public List<ViewpointStatic> m_viewpointstatics;

    /// <summary>
    /// A value of -1 means the node has not been assigned.
    /// </summary>
    public int m_nnode_T_UTM_RY_HEADING = -1; // these are used for moving objects
    public int m_nnode_RZ = -1;
    public int m_nnode_RX_S = -1;
    public int m_nnode; // count of all the nodes
    
    /// <summary>
    /// Slot indices into m_statevmanual for rail vehicles.
    /// </summary>
    public const int MANUAL_TX = 0;
    public const int MANUAL_TY = 1;
    public const int MANUAL_TZ = 2;
    public const int MANUAL_RY = 3;
    public const int MANUAL_RX = 4;
    public const int MANUAL_SX = 5;
    public const int MANUAL_SY = 6;
    public const int MANUAL_SZ = 7;
    public const int MANUAL_RZ = 8;
    public const int MANUAL_SPEED = 9;
    public const int MANUAL_DRIVINGWHEEL = 10;
    public const int MANUAL_TRAILINGWHEEL = 11;
    public const int MANUAL_LEADINGWHEEL = 12;
    public const int MANUAL_LEADINGBOGIE = 13;
    public const int MANUAL_TENDER_TX = 14;
    public const int MANUAL_TENDER_TY = 15;
    public const int MANUAL_TENDER_TZ = 16;
    public const int MANUAL_TENDER_HEADING = 17;
    public const int MANUAL_WATER_CONSUMED = 18;

    public const int MANUAL_BOGIE1_ANGLE = 19;
    public const int MANUAL_BOGIE2_ANGLE = 20;

    public const int MANUAL_PITCH = 21;
    public const int MANUAL_DISTANCE = 22;

    public const int MANUAL_REVERSER_RZ = 23;

    /// <summary>
    /// Ship slot indices from here on reuse values 10 to 30, which the rail set also uses. What a
    /// slot of 10 or above means therefore depends on which set a thing's code uses.
    /// </summary>
    public const int MANUAL_STARBOARD_RX = 10;
    public const int MANUAL_PORT_RX = 11;

    public const int MANUAL_T_RY_PORT_TX = 12;
    public const int MANUAL_T_RY_PORT_TY = 13;
    public const int MANUAL_T_RY_PORT_TZ = 14;
    public const int MANUAL_T_RY_PORT_RY = 15;

    public const int MANUAL_T_RY_STARBOARD_TX = 16;
    public const int MANUAL_T_RY_STARBOARD_TY = 17;
    public const int MANUAL_T_RY_STARBOARD_TZ = 18;
    public const int MANUAL_T_RY_STARBOARD_RY = 19;

    public const int MANUAL_RUDDER_TX = 20;
    public const int MANUAL_RUDDER_TY = 21;
    public const int MANUAL_RUDDER_TZ = 22;
    public const int MANUAL_RUDDER_RZ = 23;
    public const int MANUAL_RUDDER_RX = 24;

    public const int MANUAL_BOWWAVEFRONT_TX = 25;
    public const int MANUAL_BOWWAVEFRONT_TY = 26;
    public const int MANUAL_BOWWAVEFRONT_TZ = 27;
    public const int MANUAL_BOWWAVEFRONT_SX = 28;
    public const int MANUAL_BOWWAVEFRONT_SY = 29;
    public const int MANUAL_BOWWAVEFRONT_SZ = 30;


    /// <summary>
    /// Thirty-two slots cover the highest manual index, 30.
    /// </summary>
    public double[] m_statevmanual = new double[32];
    public double[,] m_trainstatevmanual;

    public bool m_manual_wheelslipping = false;

    public double m_throttlemax = 10.0;
    public double m_throttlemin = -10.0;
    public double m_ruddermax = 10.0;
    public double m_ruddermin = -10.0;
    public double m_regulatormax = 10.0;
    public double m_reversermax = 10.0;
    public double m_reversermin = -10.0;
    public double m_brake = 10.0;
    public double m_brakemax = 10.0;
    public double m_brakemin;
    public double m_f = 1.0;

    public double m_throttle;
    public double m_rudder;
    public double m_regulator;
    public double m_regulatormin;
    public double m_reverser;
    public double m_waterrate_lbspermin;

    public int m_nnode_bowwavefrontnode_T = -1;
    public int m_nnode_bowwavefrontnode_S = -1;
    public int m_nnode_bowwavefrontnode_MODEL = -1;

    public int m_nnode_bowwavePORTnode_T_RY = -1;
    public int m_nnode_bowwaveSTARnode_T_RY = -1;

    public int m_nnode_bowwavePORTnode_S = -1;
    public int m_nnode_bowwaveSTARnode_S = -1;

    public int m_nnode_bowwavePORTnode_MODEL = -1;
    public int m_nnode_bowwaveSTARnode_MODEL = -1;

    public int m_nnode_boundarylayernode_T = -1;
    public int m_nnode_boundarylayernode_S = -1;
    public int m_nnode_boundarylayernode_MODEL = -1;

    public int m_nnode_shipwakeoffset = -1;
    public int m_nnode_shipsmokeoffset = -1;

    public ShipAttributes m_shipattributes;

    public Scenario m_scenario;

    public int[] m_nnode_smokenode_T;
    public int[] m_nnode_smokenode_RZ;
    public int[] m_nnode_smokenode_RX;
    public int[] m_nnode_smokenode_RY;
    public int[] m_nnode_smokenode_horizontal_T_RZ;
    public int[] m_nnode_smokenode_horizontal_RZ_S;
    public int[] m_nnode_smokenode_horizontal_T;

    public int[][] m_nnode_smokepuffnode_T_UTM;
    public int[][] m_nnode_smokepuffnode_S;

    public GameObject[] m_gameobjectfunnelsmoke;

    /// <summary>
    /// Wake indices; WAKE_PADDLEWAKE and WAKE_PADDLEWAKEPORT both equal 5.
    /// </summary>
    public int WAKE_BOWWAVEPORT = 2;
    public int WAKE_BOWWAVESTAR = 3;
    public int WAKE_BOUNDARYLAYER = 4;
    public int WAKE_BOWWAVEFRONT1;

    public int WAKE_PADDLEWAKEPORT = 5;
    public int WAKE_PADDLEWAKESTAR = 6;
    public int WAKE_PADDLEWAKE = 5;

    public const int TYPE_SAILSHIP = 0;
    public const int TYPE_SIDEWHEELERPADDLESTEAMER = 1;
    public const int TYPE_STERNWHEELERPADDLESTEAMER = 2;
    public const int TYPE_LOCOMOTIVE = 3;
    public const int TYPE_WAGON = 4;
    public const int TYPE_SCENARIOSCENE = 5;
    public const int TYPE_TRAIN = 6;


    public List<RollingStockPathStep> m_pathsteps = new List<RollingStockPathStep>();
    public GameObject[] m_gameobjectwake;

    /// <summary>
    /// Shared buffer that getnoderow fills and returns. Each call overwrites it, so callers must
    /// copy the values they need before calling again.
    /// </summary>
    private double[] m_nr = new double[KeyFrame.NUMDOUBLES];
    /// <summary>
    /// Region found by the last successful getIsInHalfTideDock scan; at most one of these two
    /// fields is set by a scan hit.
    /// </summary>
    private ScenarioSceneSeaViewer m_currentsea;
    private ScenarioSceneDockAreaViewer m_currentdockarea;

    /// <summary>
    /// Counter appended to camera object names so each added viewpoint gets distinct names.
    /// </summary>
    private int m_pcam;

    public Thing() {
    }

    /// <summary>
    /// Copies the identity and node indices, derives m_itype from the type string, and creates
    /// empty viewpoint containers. The type must be non-null because getIntegerType calls Equals on
    /// it.
    /// </summary>
    public Thing(int thingID, string name, string type, bool ismanualcontrol, 
        int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S, Scenario scenario) {
        ScenarioControlScript.DebugPrintLn("Creating thing " + name + " nnode_T_UTM_RY_HEADING = " + nnode_T_UTM_RY_HEADING);
        m_thingID = thingID;
        m_name = name;
        m_type = type;
        // Must run after m_type is assigned.
        getIntegerType();
        m_ismanualcontrol = ismanualcontrol;
        m_nnode_T_UTM_RY_HEADING = nnode_T_UTM_RY_HEADING;
        m_nnode_RZ = nnode_RZ;
        m_nnode_RX_S = nnode_RX_S;
        m_scenario = scenario;
        if (scenario == null) {
            ScenarioControlScript.DebugPrintLn("In Thing constructor scenario == null");
        }
        m_viewpointset = new ViewpointSet(name);
        m_viewpointdynamics = new List<ViewpointDynamic>();
        m_viewpointstatics = new List<ViewpointStatic>();
    }

    /// <summary>
    /// Exact, case-sensitive match of m_type onto the TYPE_ constants; a non-matching string leaves
    /// m_itype as it was.
    /// </summary>
    public void getIntegerType() {
        if (m_type.Equals("sailship")) {
            m_itype = TYPE_SAILSHIP;
        } else if (m_type.Equals("sternwheelerpaddlesteamer")) {
            m_itype = TYPE_STERNWHEELERPADDLESTEAMER;
        } else if (m_type.Equals("sidewheelerpaddlesteamer")) {
            m_itype = TYPE_SIDEWHEELERPADDLESTEAMER;
        } else if (m_type.Equals("locomotive")) {
            m_itype = TYPE_LOCOMOTIVE; 
        } else if (m_type.Equals("wagon")) {
            m_itype = TYPE_WAGON;
        } else if (m_type.Equals("scenarioscene")) {
            m_itype = TYPE_SCENARIOSCENE;
        } else if (m_type.Equals("train")) {
            m_itype = TYPE_TRAIN;
        }

    }

    public void addViewpoint(Viewpoint vp) {
        m_viewpointset.addViewpoint(vp);
    }

    public void addViewpointDynamic(ViewpointDynamic vpd) {
        m_viewpointdynamics.Add(vpd);
    }


    public void addViewpointStatic(ViewpointStatic vps) {
        m_viewpointstatics.Add(vps);
    }


    public Viewpoint getViewpoint(int i) {
        return m_viewpointset.get(i);
    }

    /// <summary>
    /// Per-frame hook for manually controlled things; the base version changes nothing.
    /// </summary>
    public virtual void updateManualNodes(NodeTable nodetable, GameObject[] p3Dnodes, Vector3[] v3d_T, Vector3[] v3d_S, double dt, long nsecs, double ft) {
    }

    /// <summary>
    /// Base version reports success without reading the keyframes.
    /// </summary>
    public virtual bool initialiseStateManual(List<KeyFrame> keyframes, NodeTable nodetable) {
        return true;
    }

    /// <summary>
    /// Produces the three node-index attributes that printString embeds in the thing element.
    /// </summary>
    public string getNodeString() {
        string str = string.Empty;
        str = "nnode_T_UTM_RY_HEADING=\"" + m_nnode_T_UTM_RY_HEADING + "\" nnode_RZ=\"" + m_nnode_RZ + "\" nnode_RX_S=\"" + m_nnode_RX_S + "\"";
        return str;
    }

    /// <summary>
    /// Answers whether the point lies in a half-tide dock. The cached region is checked first, and
    /// if the point is still inside it, its answer is reused without scanning. Otherwise the
    /// scene's sea polygon is tried before the dock areas, so a point in both counts as sea, giving
    /// false. A hit replaces the cache. For example, a first call inside the harbour sets
    /// m_currentsea, and the next nearby call tests only that polygon.
    /// </summary>
    public bool getIsInHalfTideDock(double UTMx, double UTMy) {
        bool ishalftidedock = false;
        bool donetest = false;

        // assume that current state variables contain valid readings for any dock we are currently inside or a navigatable bay
        if(m_currentsea != null) {
            if (m_currentsea.isInside(UTMx, UTMy)) {
                ishalftidedock = false;
                donetest = true;
            }
        } else if (m_currentdockarea != null) {
            if(m_currentdockarea.isInside(UTMx, UTMy)) {
                ishalftidedock = m_currentdockarea.m_ishalftide;
                donetest = true;
            }
        }
        
        if (!donetest) {
            // With no scenario scene there is nothing to test; this returns false and leaves the
            // cache unchanged.
            if(m_scenario.m_scenarioscenething == null) { return false; }

            // we need to check somehow which dock we are in or move into or the harbour proper
            ScenarioSceneSeaViewer sea = m_scenario.m_scenarioscenething.m_sea;
            if(sea != null) {
                if(sea.isInside(UTMx, UTMy)) {
                    ishalftidedock = false;
                    m_currentsea = sea;
                    m_currentdockarea = null;
                    donetest = true;
                }
            }

            if(!donetest) {
                // check the half tide dock areas
                List<ScenarioSceneDockAreaViewer> dockareas = m_scenario.m_scenarioscenething.m_dockareas;
                // Only dock areas flagged half-tide are tested, and the first one containing the
                // point wins.
                for (int i = 0; i < dockareas.Count; i++) {
                    ScenarioSceneDockAreaViewer dockarea = dockareas[i];
                    if (dockarea.m_ishalftide) {
                        if (dockarea.isInside(UTMx, UTMy)) {
                            ishalftidedock = true;
                            m_currentdockarea = dockarea;
                            m_currentsea = null;
                            donetest = true;
                            break;
                        }
                    }
                }
            }
        }
        // A point outside every region gives false, and the previously cached region is kept.
        if (!donetest) { ishalftidedock = false; }


        return ishalftidedock;
    }

    /// <summary>
    /// Builds a camera for a fixed viewpoint under p3Dnodes[0] rather than under this thing's
    /// moving node, so it does not follow the thing. The chain is a positioned and headed T node,
    /// then an RZ child for a separate rotation, then the camera. The handles go into vps so later
    /// code can move it.
    /// </summary>
    public void addViewpointToScenegraph(
                ViewpointStatic vps, GameObject[] p3Dnodes, Scenario scenario) {
        
        ScenarioControlScript.DebugPrintLn("Adding to SG static viewpoint: " + vps.m_name + " to node number " + m_nnode_T_UTM_RY_HEADING + "\n");

        // we want to attach the camera directly to the node level
        GameObject gameobject_T = p3Dnodes[0];

        // we need the see the body by default - so we mustn't set its renderer off

        // create a game object between this node and next node just to store the translations
        // nnode is for the viewpoint node t
        string nss1 = this.m_name + "_node_" + m_nnode_T_UTM_RY_HEADING + "_" + m_pcam;
       
        // create easily accessed nodes to parent the camera
        GameObject goviewpoint_T = new GameObject(nss1);
        GameObject goviewpoint_RZ = new GameObject(nss1 + "_RZ");
        string cns = this.m_name + "_camera_node_" + m_nnode_RZ + "_" + m_pcam;
        GameObject gocamera = new GameObject(cns);
        
        // create and add component
        gocamera.AddComponent<Camera>();
        // get the Camera and call it "2D cam"
        Camera cam2d = gocamera.GetComponent<Camera>();
        cam2d.backgroundColor = ScenarioControlScript.m_backgroundColor;

        cam2d.fieldOfView = (float)vps.m_fov;
        cam2d.farClipPlane = 10000.0f;

        double x, y, z;
        // Converts UTM into scene coordinates relative to the scenario minimum. For example, UTM x
        // 500100 with a minimum of 500000 gives x 100. Height becomes the vertical y axis and UTM
        // northing becomes z.
        x = vps.m_UTM_x - scenario.m_minUTM_x;
        y = vps.m_UTM_y - scenario.m_minUTM_y;
        z = vps.m_height;


        ScenarioControlScript.DebugPrintLn("Placed at tx = " + x + " ty = " + z + " tz = " + y);
        Vector3 v_pos;
        v_pos = new Vector3();
        v_pos.x = (float)x;
        v_pos.y = (float)z;
        v_pos.z = (float)y;

        // attach new game object radar viewpoints to scenegraph
        // offset
        goviewpoint_T.transform.parent = gameobject_T.transform;
        goviewpoint_T.transform.localPosition = v_pos;

        double rot = vps.m_localHeading;

        ScenarioControlScript.DebugPrintLn("adding static viewpoint - initial position = " + x + " " + z + " " + y + " rot = " + rot);

        // The heading is applied as rotation about the vertical y axis.
        goviewpoint_T.transform.localRotation = Quaternion.Euler(0, (float)(rot), 0);

        goviewpoint_RZ.transform.parent = goviewpoint_T.transform;
        Vector3 v_RZpos = new Vector3(0.0f, 0.0f, 0.0f);
        goviewpoint_RZ.transform.localPosition = v_RZpos;
        goviewpoint_RZ.transform.localRotation = Quaternion.Euler(0, 0, 0);

        // attach new game object camera to scenegraph
        gocamera.transform.parent = goviewpoint_RZ.transform;
        // The camera sits 0.01 forward of the RZ node.
        Vector3 v_campos = new Vector3(0.0f, 0.0f, 0.01f);
        gocamera.transform.localPosition = v_campos;
        gocamera.transform.localRotation = Quaternion.Euler(0, 0, 0);

        vps.m_camera = cam2d;
        vps.m_gameobjectvptry = goviewpoint_T;
        vps.m_gameobjectvprz = goviewpoint_RZ;
        vps.m_gameobjectcam = gocamera;

        // Advancing the counter keeps the next viewpoint's object names distinct.
        m_pcam++;
    }

    /// <summary>
    /// Builds the same T, RZ and camera chain as the static version. Here it is parented to this
    /// thing's moving node, so the camera follows the thing. m_nnode_T_UTM_RY_HEADING must be a
    /// valid index into p3Dnodes.
    /// </summary>
    public void addViewpointToScenegraph(
        ViewpointDynamic vpd, GameObject[] p3Dnodes, Scenario scenario) {

        ScenarioControlScript.DebugPrintLn("Adding to Scene Graph dynamic viewpoint new: " + vpd.m_name + "\n");
        ScenarioControlScript.DebugFilePrintLn("Adding to Scene Graph dynamic viewpoint new: " + vpd.m_name);

        // we want to attach the camera directly to the node level
        GameObject gameobject_T = p3Dnodes[m_nnode_T_UTM_RY_HEADING];
               
        // we need the see the body by default - so we mustn't set its renderer off

        // create a game object between this node and next node just to store the translations
        // nnode is for the viewpoint node t
        string nss1 = this.m_name + "_node_" + m_nnode_RZ + "_" + m_pcam;

        // create easily accessed nodes to parent the camera
        GameObject goviewpoint_T = new GameObject(nss1);
        GameObject goviewpoint_RZ = new GameObject(nss1 + "_RZ");

        string cns = this.m_name + "_camera_node_" + m_nnode_RZ + "_" + m_pcam;
        GameObject gocamera = new GameObject(cns);
       
        // create and add component
        gocamera.AddComponent<Camera>();
        // get the Camera and call it "2D cam"
        Camera cam2d = gocamera.GetComponent<Camera>();
        cam2d.backgroundColor = ScenarioControlScript.m_backgroundColor;

        cam2d.fieldOfView = (float)vpd.m_fov;
        cam2d.farClipPlane = 10000.0f;

        double f;
        // With f at 1.0 the divisions below leave the offsets unchanged.
        f = 1.0;

        double x, y, z;
        // The offset goes along local x, the base height up y, and the centre offset is negated
        // onto z. For example, a centre offset of 2 places the camera at z -2.
        x = vpd.m_offset / f;
        y = vpd.m_baseheight / f;
        z = -vpd.m_centreoffset / f;
        
        Vector3 v_pos;
        v_pos = new Vector3();
        v_pos.x = (float)x;
        v_pos.y = (float)y;
        v_pos.z = (float)z;

        // attach new game object radar viewpoints to scenegraph
        // offset
        goviewpoint_T.transform.parent = gameobject_T.transform;
        goviewpoint_T.transform.localPosition = v_pos;
        // A local heading of 0 therefore becomes a 90° turn about y.
        double rot = vpd.m_localHeading + 90.0;    // all the little boats are pointing in the y axis (base object)
        ScenarioControlScript.DebugPrintLn("adding dynamic viewpoint - initial rot = " + x + " " + y + " " + z + " rot = " + rot);

        goviewpoint_T.transform.localRotation = Quaternion.Euler(0, (float)(rot), 0);

        goviewpoint_RZ.transform.parent = goviewpoint_T.transform;
        Vector3 v_RZpos = new Vector3(0.0f, 0.0f, 0.0f);
        goviewpoint_RZ.transform.localPosition = v_RZpos;
        goviewpoint_RZ.transform.localRotation = Quaternion.Euler(0, 0, 0);

        // attach new game object camera to scenegraph
        gocamera.transform.parent = goviewpoint_RZ.transform;
        Vector3 v_campos = new Vector3(0.0f, 0.0f, 0.01f);
        gocamera.transform.localPosition = v_campos;
        gocamera.transform.localRotation = Quaternion.Euler(0, 0, 0);

        vpd.m_camera = cam2d;
        vpd.m_gameobjectvptry = goviewpoint_T;
        vpd.m_gameobjectvprz = goviewpoint_RZ;
        vpd.m_gameobjectcam = gocamera;

        m_pcam++;
    }

    /// <summary>
    /// Writes the thing element with its attributes and the boolean as lowercase text, then the
    /// viewpoint set's output, then the closing tag.
    /// </summary>
    public virtual string printString() {
        string str;
        string ismstr = "false";
        if (m_ismanualcontrol) { ismstr = "true"; }
        str = "      <thing id=\"" + m_thingID + "\" name=\"" + m_name + "\" type=\"" + m_type + "\" ismanualcontrol=\"" + ismstr + "\" "
            + getNodeString() + ">\n";
        if (m_viewpointset != null) { str += m_viewpointset.printString(); }
        str += "      </thing>\n";
        return str;
    }

    /// <summary>
    /// The base version only logs; subclasses replace it.
    /// </summary>
    public virtual void identifyInactiveNodes(Scenario scenario) {
        ScenarioControlScript.DebugPrintLn("Calling thing::identifyInactiveNodes()");
    }

    /// <summary>
    /// Copies row nnode of the keyframe's node table into the shared m_nr buffer. nnode must be a
    /// valid row, so -1 is not allowed.
    /// </summary>
    public double[] getnoderow(KeyFrame kf, int nnode) {
        for (int i = 0; i < KeyFrame.NUMDOUBLES; i++) {
            m_nr[i] = kf.m_nodes[nnode, i];
        }
        return m_nr;
    }
}
