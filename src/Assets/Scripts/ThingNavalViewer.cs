/*
 * Ship form of Thing that keeps funnel smoke data and positions wake nodes in the ship's local
 * frame. initialiseManualStateBowwave seeds the bow-wave slots of m_statevmanual from a keyframe's
 * node rows. The update methods place the bow-wave front, the boundary layer and the paddle-wheel
 * wake by writing local positions on p3Dnodes entries. The node indices they use must already be
 * assigned, not -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThingNavalViewer : Thing {
    public DoubleTriplet[] m_funnelsmokeposcoords;
    public double[] m_funneldiameter;
    public double[] m_funnelrakeangle;
    public string[] m_funnelcolour;
    public double[] m_centre;
    public int m_nfunnels;
    public int m_nsmokepuffs;
    public double m_beam;


    /// <summary>
    /// Identifiers for the port, starboard and stern wheel positions.
    /// </summary>
    public const int WHEEL_PORT = 0;
    public const int WHEEL_STAR = 1;
    public const int WHEEL_STERN = 2;

    public List<FunnelSmokePos> m_funnelsmokepos = new List<FunnelSmokePos>();

    
    
    public ThingNavalViewer(int thingID, string name, string type, bool ismanualcontrol, 
                            int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S,
                            Scenario scenario) : base(thingID, name, type, ismanualcontrol, 
                        nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, scenario) {
        m_funnelsmokepos = new List<FunnelSmokePos>();
    }


    public void addFunnelSmokePos(FunnelSmokePos fsp) {
        m_funnelsmokepos.Add(fsp);
    }

    /// <summary>
    /// Always 0.0, and it becomes the bow-wave front node's local z.
    /// </summary>
    public double getShipUTM_z() {
        return 0.0;
    }




    /// <summary>
    /// Copies the bow-wave front's translation from its T node row and its scale from its S node
    /// row. The translation is copied into m_statevmanual before the second getnoderow call
    /// overwrites the shared buffer.
    /// </summary>
    public void initialiseManualStateBowwave(KeyFrame kf) {
        double[] nr;
        nr = getnoderow(kf, m_nnode_bowwavefrontnode_T);
        m_statevmanual[MANUAL_BOWWAVEFRONT_TX] = nr[TX];
        m_statevmanual[MANUAL_BOWWAVEFRONT_TY] = nr[TY];
        m_statevmanual[MANUAL_BOWWAVEFRONT_TZ] = nr[TZ];
        nr = getnoderow(kf, m_nnode_bowwavefrontnode_S);
        m_statevmanual[MANUAL_BOWWAVEFRONT_SX] = nr[SX];
        m_statevmanual[MANUAL_BOWWAVEFRONT_SY] = nr[SY];
        m_statevmanual[MANUAL_BOWWAVEFRONT_SZ] = nr[SZ];
    }


    /// <summary>
    /// Places the bow-wave front at bowwaveoffset along local x, with that offset used as given. It
    /// places the boundary layer at boundarylayeroffset scaled by m_f, which is 1.0 by default.
    /// </summary>
    public void updateManualBowWaveNodes(GameObject[] p3Dnodes, Vector3[] v3d_T, Vector3[] v3d_S, 
            double v1, // speed across the ground (not through the water if current)
            double bowwavemaxheight,
            double bowwaveoffset,
            double boundarylayeroffset,
            double boundarylayerbaselength,
            double boundarylayerminwidth,
            double boundarylayermaxwidth,
            double distancefrombow_bowwave,
            double halfwidth) {


        // bow wave front is fixed relative to the ship
        GameObject currentgameobject = p3Dnodes[m_nnode_bowwavefrontnode_T];
        double lx = bowwaveoffset; 
        double ly = 0.0;
        double lz = getShipUTM_z();
        // Vector3 is a struct, so vt is a copy: the v3d_T entry stays unchanged and only the
        // transform is written.
        Vector3 vt = v3d_T[m_nnode_bowwavefrontnode_T];

        vt.x = (float)lx;
        vt.y = (float)ly;
        vt.z = (float)lz;

        currentgameobject.transform.localPosition = vt;

        currentgameobject = p3Dnodes[m_nnode_boundarylayernode_T];
        lx = boundarylayeroffset * m_f;
        ly = 0.0;
        lz = 0.0;
        vt = v3d_T[m_nnode_boundarylayernode_T];

        vt.x = (float)lx;
        vt.y = (float)ly;
        vt.z = (float)lz;

        currentgameobject.transform.localPosition = vt;
    }


    /// <summary>
    /// Places a paddle-wheel wake node at the wheel centre offsets, scaled by m_f. When reversing,
    /// the x position moves outward by 1.4 wheel radii. For example, with centre x 10, radius 3 and
    /// m_f 1, x is 10 going forwards and 14.2 in reverse.
    /// </summary>
    public void updateManualPaddleWheelWake(GameObject[] p3Dnodes, Vector3[] v3d_T, Vector3[] v3d_S,
            double speed, // speed across the ground (not through the water if current)
            int nnode_T_RY,
            int nnode_S,
            int nnodereverse_S,
            double paddlewheelcentrexoffset,
            double paddlewheelcentrezoffset,
            double paddlewheelwidth,
            double paddlewheelradius,
            double wakeheightmax,
            int wheelpos) {

        double lx, ly, lz, rzangle;
        double l = speed / 15.0; 


        // scale component of wake caused by the paddle wheel wake
        if (l > 1.0) {
            l = 1.0;
        } else if (l < 0.0) { l = -l; }

        bool ismovingforwards = true;
        // Zero speed counts as moving forwards.
        if (speed < 0.0) { ismovingforwards = false; }

        if (ismovingforwards) {
            lx = paddlewheelcentrexoffset  * m_f;
        } else {
            lx = (paddlewheelcentrexoffset + 1.4 * paddlewheelradius) * m_f;
        }

        ly = (0.0); 
        lz = paddlewheelcentrezoffset * m_f;
        rzangle = 0.0;


        GameObject currentT = p3Dnodes[nnode_T_RY];
        Vector3 vt = v3d_T[nnode_T_RY];
        vt.x = (float) lx;
        vt.y = (float) ly;
        vt.z = (float) lz;
        currentT.transform.localPosition = vt;
        // rzangle is 0 here, so the node's local rotation is reset to none.
        currentT.transform.localRotation = Quaternion.Euler(0.0f, (float)rzangle, 0.0f);
    }


    
}
