using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Viewer for a side wheel paddle steamer. It drives the hull, two paddle wheels, an optional
/// rudder, the bow wave and a wake per wheel from one manual state vector.
/// </summary>
public class ThingSideWheelerPaddleSteamerViewer : ThingNavalViewer {
	
	// boat specific row numbers
	int m_nnode_PortWheelT_RY;
	int m_nnode_StarboardWheelT_RY;
	int m_nnode_PortWheelRX;
	int m_nnode_StarboardWheelRX;
	int m_nnode_RudderT_RZ;
	int m_nnode_RudderRX_U3D_REVERSE;

	public int m_nnode_portwheelwakenode_T_RY;
	int m_nnode_portwheelwakenode_S;
	int m_nnode_portwheelwakereversenode_S;
	int m_nnode_portwheelwake_MODEL;
	int m_nnode_portwheelwakereverse_MODEL;

	public int m_nnode_starboardwheelwakenode_T_RY;
	int m_nnode_starboardwheelwakenode_S;
	int m_nnode_starboardwheelwakereversenode_S;
	int m_nnode_starboardwheelwake_MODEL;
	int m_nnode_starboardwheelwakereverse_MODEL;

	// set if the rudder information has been received
	private bool m_hasrudder = true;


	/**
	 * Create an AbstractThingView3D
	 */
	public ThingSideWheelerPaddleSteamerViewer(int thingID, String name, string type, bool ismanualcontrol,
		int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S, Scenario scenario)
		: base(thingID, name, type, ismanualcontrol, nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, scenario) {
			string scenmsg = "null";
		if(m_scenario!=null){
			scenmsg = "scenario";
		}
		ScenarioControlScript.DebugPrintLn("Creating side addle thing:  m_scenario = "+scenmsg);
		// Seven wake slots are allocated for this ship type.
		m_gameobjectwake = new GameObject[7];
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
		// A missing attribute becomes -1. The boat specific row fields have no initialiser, so
		// they read 0 until this runs.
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
		m_nnode_portwheelwakenode_T_RY = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_portwheelwakenode_T_RY", -1);
		m_nnode_portwheelwakenode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_portwheelwakenode_S", -1);
		m_nnode_portwheelwakereversenode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_portwheelwakereversenode_S", -1);
		m_nnode_portwheelwake_MODEL = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_portwheelwake_MODEL", -1);
		m_nnode_portwheelwakereverse_MODEL = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_portwheelwakereverse_MODEL", -1);
		m_nnode_starboardwheelwakenode_T_RY = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_starboardwheelwakenode_T_RY", -1);
		m_nnode_starboardwheelwakenode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_starboardwheelwakenode_S", -1);
		m_nnode_starboardwheelwakereversenode_S = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_starboardwheelwakereversenode_S", -1);
		m_nnode_starboardwheelwake_MODEL = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_starboardwheelwake_MODEL", -1);
		m_nnode_starboardwheelwakereverse_MODEL = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_starboardwheelwakereverse_MODEL", -1);

		m_nnode_PortWheelRX = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_PortWheelRX", -1);
		m_nnode_PortWheelT_RY = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_PortWheelT_RY", -1);
		m_nnode_RudderRX_U3D_REVERSE = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_RudderRX_U3D_REVERSE", -1);
		m_nnode_RudderT_RZ = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_RudderT_RZ", -1);
		m_nnode_StarboardWheelRX = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_StarboardWheelRX", -1);
		m_nnode_StarboardWheelT_RY = Utilities.getDefaultOrAttributeInt(nrnEl, "nnode_StarboardWheelT_RY", -1);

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
		ScenarioControlScript.DebugPrintLn("Identifying inactive nodes for sidewheelerpaddlesteamer");
		// Without a bow wave front node no node is deactivated, including the wheel wake nodes.
		if (m_nnode_bowwavefrontnode_T < 0) {
			return;
		}
		NodeTable nt = scenario.m_nodetable;
		// Only the _S and _MODEL rows are listed, so the _T_RY wake transforms stay active. Once
		// the front node is set, every listed row must be a valid index into m_noderecords.
		int[] nodesheld = new int[] { m_nnode_bowwavefrontnode_S, m_nnode_bowwavefrontnode_MODEL,
							m_nnode_bowwavePORTnode_S, m_nnode_bowwaveSTARnode_S,
							m_nnode_bowwavePORTnode_MODEL, m_nnode_bowwaveSTARnode_MODEL,
							m_nnode_boundarylayernode_S, m_nnode_boundarylayernode_MODEL,
							
							m_nnode_portwheelwakenode_S, m_nnode_portwheelwakereversenode_S,
							m_nnode_portwheelwake_MODEL, m_nnode_portwheelwakereverse_MODEL,
							
							m_nnode_starboardwheelwakenode_S, m_nnode_starboardwheelwakereversenode_S,
							m_nnode_starboardwheelwake_MODEL, m_nnode_starboardwheelwakereverse_MODEL
						};
		for (int i = 0; i < nodesheld.Length; i++) {
			NodeRecordNew nr = nt.m_noderecords[nodesheld[i]];
			nr.m_isactive = false;
		}
	}

	public void getRowsDynamicSubnodes(NodeTable nodetable) {
	}

	/**
	 * Height of the ship in UTM given the tide height,
	 * lowered by the draught and raised by the model centre.
	 */
	public double getShipUTM_z(double tideheight) {
		// Example: a tide of 2.0, a draught of 3, m_centre[1] of 1.5 and m_f of 1 give 2.0 - 3 +
		// 1.5 = 0.5.
		double z = tideheight;
		z -= m_shipattributes.m_draught * m_f;
		z += m_centre[1] * m_f;
		return z;
	}

	/**
	 * 16 August 2014
	 * If time the scenario state is complete
	 * then calculate the location
	 * 
	 *  15 August 2014
	 *  Manual is still underdeveloped
	 * at the moment.
	 */
	public override bool initialiseStateManual(List<KeyFrame> keyframes, NodeTable nodetable) {
		ScenarioControlScript.DebugPrintLn("Initialising state manual");
		getRowsDynamicSubnodes(nodetable);

		// keyframes must hold at least one frame, because only index 0 is read.
		KeyFrame kf = keyframes[0];
		// get the first state.  This is the only state that exists in manual control mode.

		double[] nrt_rx_ry_rz = getnoderow(kf, m_nnode_T_UTM_RY_HEADING);
		// Each row array is indexed with TX, TY, TZ, ROT and SX, SY, SZ, and each row must have
		// those slots.
		m_statevmanual[MANUAL_TX] = nrt_rx_ry_rz[TX];
		m_statevmanual[MANUAL_TY] = nrt_rx_ry_rz[TY];
		m_statevmanual[MANUAL_TZ] = nrt_rx_ry_rz[TZ];
		m_statevmanual[MANUAL_RY] = nrt_rx_ry_rz[ROT];

		double[] boatroll = getnoderow(kf, m_nnode_RZ);
		m_statevmanual[MANUAL_RZ] = boatroll[ROT];
		// x scale is all boat.  turning circle uses half of this distance
		// y scale is front to back of boat.

		double[] boatscale = getnoderow(kf, m_nnode_RX_S);
		m_statevmanual[MANUAL_RX] = boatscale[ROT];
		m_statevmanual[MANUAL_SX] = boatscale[SX];
		m_statevmanual[MANUAL_SY] = boatscale[SY];
		m_statevmanual[MANUAL_SZ] = boatscale[SZ];

		double[] portwheel = getnoderow(kf, m_nnode_PortWheelT_RY);
		m_statevmanual[MANUAL_T_RY_PORT_TX] = portwheel[TX];
		m_statevmanual[MANUAL_T_RY_PORT_TY] = portwheel[TY];
		m_statevmanual[MANUAL_T_RY_PORT_TZ] = portwheel[TZ];
		m_statevmanual[MANUAL_T_RY_PORT_RY] = portwheel[ROT];

		double[] portwheelrotation = getnoderow(kf, m_nnode_PortWheelRX);
		m_statevmanual[MANUAL_PORT_RX] = portwheelrotation[ROT];

		double[] starboardwheel = getnoderow(kf, m_nnode_StarboardWheelT_RY);
		m_statevmanual[MANUAL_T_RY_STARBOARD_TX] = starboardwheel[TX];
		m_statevmanual[MANUAL_T_RY_STARBOARD_TY] = starboardwheel[TY];
		m_statevmanual[MANUAL_T_RY_STARBOARD_TZ] = starboardwheel[TZ];
		m_statevmanual[MANUAL_T_RY_STARBOARD_RY] = starboardwheel[ROT];

		double[] starboardwheelrotation = getnoderow(kf, m_nnode_StarboardWheelRX);
		m_statevmanual[MANUAL_STARBOARD_RX] = starboardwheelrotation[ROT];

		// The ship always starts at rest, whatever the keyframe holds.
		m_statevmanual[MANUAL_SPEED] = 0;

		initialiseManualStateBowwave(kf);

		// there may or may not be a rudder, depends on attributes
		if (m_nnode_RudderRX_U3D_REVERSE <= 0) {
			// The test is <= 0, so a rudder on row 0 counts as absent. Only the RX row decides
			// this, and m_nnode_RudderT_RZ is not checked.
			m_hasrudder = false;
		} else {
			m_hasrudder = true;
		}
		if (m_hasrudder) {
			double[] rudder = getnoderow(kf, m_nnode_RudderT_RZ);
			m_statevmanual[MANUAL_RUDDER_TX] = rudder[TX];
			m_statevmanual[MANUAL_RUDDER_TY] = rudder[TY];
			m_statevmanual[MANUAL_RUDDER_TZ] = rudder[TZ];
			m_statevmanual[MANUAL_RUDDER_RZ] = rudder[ROT];
			double[] rudderrot = getnoderow(kf, m_nnode_RudderRX_U3D_REVERSE);
			m_statevmanual[MANUAL_RUDDER_RX] = rudderrot[ROT];
		}

		// This always returns true.
		return true;
	}

	/** 
	 * Update the 3d nodes and subnodes to account for the front and boundarylayer
	 * wave where applicable.
	 * 
	 *  11 Feb 2015 - change code so that dt is in seconds!
	 */
	public override void updateManualNodes(NodeTable nodetable,
									GameObject[] p3Dnodes, Vector3[] v3d_T, Vector3[] v3d_S,
		double dt, long nsecs, double f) {

		int i3Dthingnode = m_nnode_T_UTM_RY_HEADING;
		double x = m_statevmanual[MANUAL_TX];
		double y = m_statevmanual[MANUAL_TY];
		double z = m_statevmanual[MANUAL_TZ];
		double hdg = m_statevmanual[MANUAL_RY];
		double speed = m_statevmanual[MANUAL_SPEED];
		ShipAttributes shipat = m_shipattributes;
		// The acceleration and deceleration come from the ship attributes. The speed cap is
		// computed further down from a fixed 15 knots, not from these attributes.
		double maxacc = shipat.m_acc;
		double knotsperseconddec = shipat.m_dec;
		// NEW:  uses two points where start and end are adjacent points, per sample period.
		double radiusturningcircle = shipat.getTurningCircleRadius(speed);

		// rudder affect the turning circle calculation
		double r = 0;
		// The turning radius is scaled by ((m_ruddermax -/+ 1) / m_rudder) cubed. Example: with
		// m_ruddermax 10 and m_rudder 3, (9/3)^3 = 27, so r is 27 times the base radius. With
		// m_rudder -3, (11/-3)^3 is about -49.3, which gives a negative r and a turn the other
		// way. Values from -1 to 1 leave r at 0, and the ship goes straight.
		if (m_rudder != 0) {
			double tmp1 = (m_ruddermax - 1) / m_rudder;
			tmp1 *= tmp1 * tmp1;
			double tmp2 = (m_ruddermax + 1) / m_rudder;
			tmp2 *= tmp2 * tmp2;
			if (m_rudder > 1) {
				r = radiusturningcircle * tmp1;
			}
			if (m_rudder < -1) {
				r = radiusturningcircle * tmp2;
			}
		}

		double theta = 0;
		double a = 0;

		if (r != 0) {
			// The step length is the chord of the arc travelled. Example: speed 5, dt 1 and r 100
			// give theta 0.05 rad and a = 200 * sin(0.025), about 4.9995.
			theta = (speed * dt) / r;
			a = 2 * r * Math.Sin(theta / 2);
		} else {
			a = speed * dt;
		}
		// convert theta to degrees repn
		double thetadegrees = theta / UnityEngine.Mathf.Deg2Rad; // for determining difference in heading for between positions.
		// theta is in radians, so dividing by Deg2Rad gives degrees. The step direction subtracts
		// the turn, while the new heading h1 adds it.
		double hdgp = hdg - thetadegrees;
		double mathhdgp = GeographyServer.getMathematicalAngleDegreesFromHeadingDegrees(hdgp);
		double mathhdgpradians = mathhdgp * UnityEngine.Mathf.Deg2Rad;
		double xd = a * Math.Cos(mathhdgpradians);
		double yd = a * Math.Sin(mathhdgpradians);

		double h1 = hdg + thetadegrees;
		// The cap scales 15 knots by the throttle fraction. Example: m_throttle 5 of m_throttlemax
		// 10 gives 7.5 knots in m/s. m_throttlemax must be non-zero.
		double maxspeed = 15 * Utilities.METRES_PER_SECOND_PER_KNOT;
		double posmaxk = Math.Abs(maxspeed * m_throttle / m_throttlemax);
		double negmaxk = -Math.Abs(maxspeed * m_throttle / m_throttlemax);
		double acc = maxacc * m_throttle / m_throttlemax;
		double speedkt = speed + acc * dt;
		// Above the cap the speed is not clamped but changed by m_dec per second, so the sign of
		// m_dec decides whether it falls back. Below the negative cap the opposite change applies.
		if (speedkt > posmaxk) {
			speedkt += knotsperseconddec * dt;
		} else if (speedkt < negmaxk) {
			speedkt -= knotsperseconddec * dt;
		}

		double x1 = x + xd;
		double y1 = y + yd;
		double z1 = z; // will be adjusted anyway

		// handle any tidal effect
		// does the boat get affected by the tides?
		bool is_in_half_tide = getIsInHalfTideDock(x1, y1);
		// nsecs is narrowed to int for the tide lookup. Only the new x and y decide whether the
		// half tide dock applies.
		double tide_z = m_scenario.getTideheight((int)nsecs, is_in_half_tide);
		double shipz = getShipUTM_z(tide_z);
		z1 = shipz;


		// record the state for the next call
		m_statevmanual[MANUAL_TX] = x1;
		m_statevmanual[MANUAL_TY] = y1;
		m_statevmanual[MANUAL_TZ] = z1;
		m_statevmanual[MANUAL_RY] = h1;
		m_statevmanual[MANUAL_SPEED] = speedkt;

		// to avoid loss of significance when small numbers are subtracted
		// from big ones, the coordinates are converted on the fly to metres
		// from the scenario minimum.
		double x1m = (m_statevmanual[MANUAL_TX] - m_scenario.m_minUTM_x);
		double y1m = (m_statevmanual[MANUAL_TY] - m_scenario.m_minUTM_y);
		double z1m = m_statevmanual[MANUAL_TZ];
		double h1m = m_statevmanual[MANUAL_RY];
		// move the boat
		float tx, ty, tz;
		// The coordinates are relative to the scenario minimum. UTM y becomes Unity z and the
		// height becomes Unity y, because Unity's y axis is up.
		tx = (float)x1m;
		ty = (float)(z1m);
		tz = (float)y1m;

		// Only this copy is wrapped, so MANUAL_RY keeps the unwrapped value and can drift past 360
		// over many calls. One wrap only brings values within 360 of the range back into it.
		if (h1m < 0) {
			h1m += 360;
		} else if (h1m > 360) {
			h1m -= 360;
		}
		// Example: a heading of 90 gives a yaw of 0, and a heading of 180 gives 90.
		double h1rotated = h1m - 90;



		// Vector3 is a struct, so v3d is a copy. The array entry keeps its old value and only the
		// transform moves.
		GameObject go = p3Dnodes[i3Dthingnode];
		Vector3 v3d = v3d_T[i3Dthingnode];
		v3d.x = tx;
		v3d.y = ty;
		v3d.z = tz;
		go.transform.position = v3d;
		go.transform.localRotation = UnityEngine.Quaternion.Euler(0, (float)h1rotated, 0);


		// Bow wave and wheel wakes are only driven when a front node exists, which matches the
		// early return in identifyInactiveNodes.
		if (m_nnode_bowwavefrontnode_T > -1) {
			// y heights
			double maxheight = m_shipattributes.m_bowwavemaxheight;
			double bowwaveoffset = m_shipattributes.m_bowwaveoffset;
			double bowwavedistancefrombow = m_shipattributes.m_distancefrombow_bowwave;
			double halfwidth = m_shipattributes.m_halfwidth;

			double boundarylayeroffset = m_shipattributes.m_boundarylayeroffset;
			double boundarylayerminwidth = m_shipattributes.m_boundarylayerminwidth;
			double boundarylayermaxwidth = m_shipattributes.m_boundarylayermaxwidth;
			double boundarylayerbaselength = m_shipattributes.m_boundarylayerbaselength;

			// These calls use the speed just computed, not the speed at the start of the step. The
			// wheel wake calls pass 0 for port and 1 for starboard.
			updateManualBowWaveNodes(p3Dnodes, v3d_T, v3d_S, speedkt, maxheight, bowwaveoffset, boundarylayeroffset,
				boundarylayerbaselength, boundarylayerminwidth, boundarylayermaxwidth, bowwavedistancefrombow, halfwidth);

			// ship wake for port wheel
			updateManualPaddleWheelWake(p3Dnodes, v3d_T, v3d_S, speedkt, m_nnode_portwheelwakenode_T_RY, m_nnode_portwheelwakenode_S, m_nnode_portwheelwakereversenode_S,
					m_shipattributes.m_sidewheelcentrex_offset, m_shipattributes.m_portwheelcentrez_offset, m_shipattributes.m_bladewidth, m_shipattributes.m_wheelradius,
					m_shipattributes.m_wakeheightmax, 0);

			// ship wake for starboard wheel
			updateManualPaddleWheelWake(p3Dnodes, v3d_T, v3d_S, speedkt, m_nnode_starboardwheelwakenode_T_RY, m_nnode_starboardwheelwakenode_S, m_nnode_starboardwheelwakereversenode_S,
					m_shipattributes.m_sidewheelcentrex_offset, m_shipattributes.m_starboardwheelcentrez_offset, m_shipattributes.m_bladewidth, m_shipattributes.m_wheelradius,
					m_shipattributes.m_wakeheightmax, 1);

		}


		// boat roll
		double br = m_statevmanual[MANUAL_RZ];
		// The roll is never changed after initialisation; it is only reapplied.
		go = p3Dnodes[m_nnode_RZ];
		go.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, (float)br);

		// 3d x scale
		// x scale is all boat.  turning circle uses half of this distance
		// y scale is front to back of boat.
		double rx3dmodel = m_statevmanual[MANUAL_RX];
		double sx3dmodel = m_statevmanual[MANUAL_SX];
		double sy3dmodel = m_statevmanual[MANUAL_SY];
		double sz3dmodel = m_statevmanual[MANUAL_SZ];
		go = p3Dnodes[m_nnode_RX_S];
		// The model pitch is applied negated.
		go.transform.localRotation = UnityEngine.Quaternion.Euler(-(float)rx3dmodel, 0, 0);
		Vector3 vs = v3d_S[m_nnode_RX_S];
		vs.x = (float)sx3dmodel;
		vs.y = (float)sy3dmodel;
		vs.z = (float)sz3dmodel;
		go.transform.localScale = vs;

		// 3d portwheel translate y
		double portwheelptz = m_statevmanual[MANUAL_T_RY_PORT_RY];
		// Despite its name, portwheelptz holds the RY yaw, while portwheelptz3d holds the z
		// translation.
		double portwheelptx = m_statevmanual[MANUAL_T_RY_PORT_TX];
		double portwheelpty = m_statevmanual[MANUAL_T_RY_PORT_TY];
		double portwheelptz3d = m_statevmanual[MANUAL_T_RY_PORT_TZ];
		go = p3Dnodes[m_nnode_PortWheelT_RY];
		Vector3 v3 = v3d_T[m_nnode_PortWheelT_RY];
		v3.x = (float)portwheelptx;
		v3.y = (float)portwheelpty;
		v3.z = (float)portwheelptz3d;
		go.transform.localPosition = v3;
		go.transform.localRotation = UnityEngine.Quaternion.Euler(0, (float)portwheelptz, 0);

		// 3d portwheel rotate x
		double rotate = m_shipattributes.m_wheelrotationspeedfactor;
		// The wheel angle advances with the new speed. Example: a factor of 20, a speed of 3 and a
		// dt of 0.5 add 30 degrees. A negative speed turns it back.
		double pwrx = rotate * m_statevmanual[MANUAL_SPEED] * dt;
		double portwheelrx = m_statevmanual[MANUAL_PORT_RX];
		portwheelrx += pwrx;
		// The modulus keeps the angle within plus or minus 3600. C# % keeps the sign of the
		// dividend, so reversing gives negative angles.
		portwheelrx %= 360 * 10;
		m_statevmanual[MANUAL_PORT_RX] = portwheelrx;
		go = p3Dnodes[m_nnode_PortWheelRX];
		go.transform.localRotation = UnityEngine.Quaternion.Euler((float)portwheelrx, 0, 0);

		// 3d starboardwheel translate y
		double starboardwheelptz = m_statevmanual[MANUAL_T_RY_STARBOARD_RY];
		double starboardwheelptx = m_statevmanual[MANUAL_T_RY_STARBOARD_TX];
		double starboardwheelpty = m_statevmanual[MANUAL_T_RY_STARBOARD_TY];
		double starboardwheelptz3d = m_statevmanual[MANUAL_T_RY_STARBOARD_TZ];
		go = p3Dnodes[m_nnode_StarboardWheelT_RY];
		v3 = v3d_T[m_nnode_StarboardWheelT_RY];
		v3.x = (float)starboardwheelptx;
		v3.y = (float)starboardwheelpty;
		v3.z = (float)starboardwheelptz3d;
		go.transform.localPosition = v3;
		go.transform.localRotation = UnityEngine.Quaternion.Euler(0, (float)starboardwheelptz, 0);

		// 3d starboardwheel rotate x
		double srx = rotate * m_statevmanual[MANUAL_SPEED] * dt;
		double starboardwheelrx = m_statevmanual[MANUAL_STARBOARD_RX];
		// The starboard angle is subtracted, so the two wheels turn in opposite local directions
		// for the same speed.
		starboardwheelrx -= srx;
		starboardwheelrx %= 360 * 10;
		m_statevmanual[MANUAL_STARBOARD_RX] = starboardwheelrx;
		go = p3Dnodes[m_nnode_StarboardWheelRX];
		go.transform.localRotation = UnityEngine.Quaternion.Euler((float)starboardwheelrx, 0, 0);


		// rudder y axis
		if (m_hasrudder) {
			double rudptz = m_statevmanual[MANUAL_RUDDER_RZ];
			double rudptx = m_statevmanual[MANUAL_RUDDER_TX];
			double rudpty = m_statevmanual[MANUAL_RUDDER_TY];
			double rudptz3d = m_statevmanual[MANUAL_RUDDER_TZ];
			go = p3Dnodes[m_nnode_RudderT_RZ];
			go.transform.localPosition = new UnityEngine.Vector3((float)rudptx, (float)rudpty, (float)rudptz3d);
			go.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, (float)rudptz);
			// The rudder is shown at 3 degrees per unit, negated on the node. Example: an m_rudder
			// of 5 gives -15 degrees. The state copy is written but not read here.
			m_statevmanual[MANUAL_RUDDER_RX] = m_rudder * 3;
			go = p3Dnodes[m_nnode_RudderRX_U3D_REVERSE];
			go.transform.localRotation = UnityEngine.Quaternion.Euler(-(float)m_rudder * 3, 0, 0);
		}
	}

}
