#define CONSIST_INPUT_RY
using UnityEngine;
using System;

public class ThingTrainViewer : Thing
{
    public static bool m_useRoutes = false;

    public ScenarioControlScript m_scenarioviewer;
    public double m_Wlb;
    public double m_Wtons;
    public double m_manual_Pboiler; // boiler pressure, Pa
    public double m_manual_TE0; // tractive effort at 100% cutoff wide open throttle, N
    public double m_manual_maxTEbeforeslipping; // max tractive effort before slipping, N
    public double m_manual_WaterConsumed0; // amount of water consumed by steam engine at 100% cutoff wide open throttle, kg/s

    public double m_L;
    public TrainRouteViewer m_trainroute;
    public int m_numcomponents;
    public ThingComponentViewer[] m_thingcomponents;


    public ThingTrainViewer()
        : base()
    {}

    public ThingTrainViewer(string name, double weightlb, double weighttons,
        double manual_Pboiler, double manual_TE0,
        double manual_maxTEbeforeslipping, double  manual_WaterConsumed0,
        double length, int numcomponents)
        : base()
    {
        m_name = name;
        m_thingtype = "train";
        m_Wlb = weightlb;
        m_Wtons = weighttons;
        m_manual_Pboiler = manual_Pboiler;
        m_manual_TE0 = manual_TE0;
        m_manual_maxTEbeforeslipping = manual_maxTEbeforeslipping;
        m_manual_WaterConsumed0 = manual_WaterConsumed0;
        m_L = length;
        m_numcomponents = numcomponents;
        m_thingcomponents = new ThingComponentViewer[m_numcomponents];
    }

    public override void updateManualNodes(NodeTable nodetable,
        GameObject[] p3Dnodes, Vector3[] v3d_T, Vector3[] v3d_S, double dt, long nsecs, double f)
    {
        // <weather>
        double windspeed1 = m_scenario.m_stateweather[(int)nsecs, Thing.WEATHER_WIND_SPEED];
        double winddirection1 = m_scenario.m_stateweather[(int)nsecs, Thing.WEATHER_WIND_DIRECTION];
        double rainvalue1 = m_scenario.m_stateweather[(int)nsecs, Thing.WEATHER_RAIN_VALUE];
        int nsecs2 = (int)nsecs;
        if (nsecs < m_scenario.m_stateweather.GetLength(0)-1)
        {
            nsecs2++;
        }
        double windspeed2 = m_scenario.m_stateweather[nsecs2, Thing.WEATHER_WIND_SPEED];
        double winddirection2 = m_scenario.m_stateweather[nsecs2, Thing.WEATHER_WIND_DIRECTION];
        double rainvalue2 = m_scenario.m_stateweather[nsecs2, Thing.WEATHER_RAIN_VALUE];
        double windspeed = windspeed1 + f * (windspeed2 - windspeed1);
        double winddirection = winddirection1 + f * (winddirection2 - winddirection1);
        double rainvalue = rainvalue2;
        // </weather>

#if CONSIST_INPUT_RY
        if (m_thingcomponents.Length == 0)
        {
            return;
        }
        //check for end of route
        double S = m_trainstatevmanual[0, MANUAL_DISTANCE];
        if (S >= m_trainroute.m_S)
        {
            return;
        }
        double v = m_trainstatevmanual[0, MANUAL_SPEED];
        double deltas = v * dt;
        double regulator = m_regulator / m_regulatormax;
        double reverser = m_reverser / m_reversermax;
        double ar = Math.Abs(1 / reverser);
        double factor = (10 / ar - 9 / Math.Pow(ar, 1.11));
        if (reverser < 0)
        {
            factor = -factor;
        }

        double Pboiler = m_manual_Pboiler; // boiler pressure, Pa
        double tractiveefforttemp = regulator * Pboiler * factor;
        double tractiveEffort = m_manual_TE0 * tractiveefforttemp; // tractive effort, N
        double maxTEbeforeslipping = m_manual_maxTEbeforeslipping; // max tractive effort before slipping, N
        if (rainvalue>0d)
        {
            maxTEbeforeslipping = maxTEbeforeslipping / 5;

        }
        if (tractiveEffort > maxTEbeforeslipping)
        {
            m_manual_wheelslipping = true;
        }
        else
        {
            m_manual_wheelslipping = false;
        }
        double vmph = v/Utilities.METRES_PER_SECOND_PER_MPH;
        // rolling_and_air_resistance is a crude approximation
        double rolling_and_air_resistance = (9.0 +0.007*vmph*vmph)*m_Wtons;
        // tractiveEffort in lbf
        double hillslope = 0d;
        double componentS = m_Wlb*Math.Sin(hillslope); // in lbf
        double brakesign = 1d;
        double braketractiveEffort = m_brake / m_brakemax * maxTEbeforeslipping * brakesign;
        double retard_lbf = 0d;
        double F= 0d;
        if (v == 0d)
        {
            if (tractiveEffort > 0d)
            {
                if (tractiveEffort < braketractiveEffort + rolling_and_air_resistance)
                {
                    F = 0d;
                }
                else
                {
                    F = tractiveEffort - (braketractiveEffort + rolling_and_air_resistance);
                }
            }
            else if (tractiveEffort == 0d)
            {
                F = 0d;
            }
            else
            { // tractiveEffort < 0
                if (Math.Abs(tractiveEffort) < braketractiveEffort + rolling_and_air_resistance)
                {
                    F = 0d;
                }
                else
                {
                    F = -(Math.Abs(tractiveEffort) - (braketractiveEffort + rolling_and_air_resistance));
                }
            }
        }
        else if (v > 0d)
        {
            F = tractiveEffort - (braketractiveEffort + rolling_and_air_resistance);
        }
        else
        {
            // v < 0
            if (tractiveEffort >= 0d)
            {
                F = tractiveEffort + (braketractiveEffort + rolling_and_air_resistance);
            }
            else
            {
                F = -(Math.Abs(tractiveEffort) - (braketractiveEffort + rolling_and_air_resistance));
            }
        }
        double newtrain_mass_x = (m_Wlb / 32.174);
        double A1 = F / newtrain_mass_x;
        double A1mps2 = A1 * Utilities.METRES_PER_FOOT;
        double deltav = A1mps2 * dt;

        double vnew = v + deltav;
        double speedlimit_mph = 70d;
        if (vnew > speedlimit_mph * Utilities.METRES_PER_SECOND_PER_MPH)
        {
            vnew = v;
        }

        if (m_manual_wheelslipping)
        {
            m_trainstatevmanual[0, MANUAL_SPEED] = v;
        }
        else
        {
            m_trainstatevmanual[0, MANUAL_SPEED] = vnew;
        }

        double Snew = S + deltas;
        m_trainstatevmanual[0, MANUAL_DISTANCE] = Snew;

        double waterconsumed0 /*lb/hr*/ = (0.002088 * tractiveefforttemp + 0.0183) * m_manual_WaterConsumed0 * vmph;
        
        double waterconsumed = waterconsumed0 * dt;
        m_trainstatevmanual[0, MANUAL_WATER_CONSUMED] = waterconsumed0 * 60d;
        m_waterrate_lbspermin = m_trainstatevmanual[0, MANUAL_WATER_CONSUMED];
        for (int i = 0; i < m_thingcomponents.Length; i++)
        {
            ThingComponentViewer tc = m_thingcomponents[i];


            double distancefromfront = System.Math.Abs(tc.m_distancefromfront);
            int nnode_T_UTM_RY_HEADING = tc.m_nnode_T_UTM_RY_HEADING;
            double Ttrain = m_trainstatevmanual[i, MANUAL_TX]; //metres
            double Ctrain = m_trainstatevmanual[i, MANUAL_TY]; //metres
            double RZold = m_trainstatevmanual[i, MANUAL_RZ];
            double RXold = m_trainstatevmanual[i, MANUAL_RX];
            double RXdrivingwheelsold = m_trainstatevmanual[i, MANUAL_DRIVINGWHEEL];
            double S1train = Snew - distancefromfront;
            double[] arrPositionTrain = null;
            if (S1train >= 0d)
            { // train upwards from engine
                if (tc.m_nbogies == 0)
                {
                    arrPositionTrain = m_trainroute.getPosition(S1train, 2d);
                }
                else
                {
                    arrPositionTrain = m_trainroute.getBogiePosition(S1train, tc.m_bogieoffset0, tc.m_bogieoffset1);
                }
            }
            else
            {
                if (tc.m_nbogies == 0)
                {
                    arrPositionTrain = m_trainroute.getPositionDownTrain(System.Math.Abs(S1train), 2d);
                }
                else
                {
                    arrPositionTrain = m_trainroute.getBogiePositionDownTrain(System.Math.Abs(S1train), tc.m_bogieoffset0, tc.m_bogieoffset1);
                }
            }
            double Ttrainnew = arrPositionTrain[0];
            double Ctrainnew = arrPositionTrain[1];
            double Htrainnew = arrPositionTrain[2];
            double headingdegnew = arrPositionTrain[3];
            double RZnew = RZold;
            double deltaangle_drivingwheels = deltas * tc.m_Kdrivingwheels;

            double RXnew = RXold;
            double curvature = 0d;
            double RXstrtnew = 0d; // used just on WAGONS (and later the EMU bogies)
            double RXendnew = 0d; // used just on WAGONS (and later the EMU bogies)
            double pitch = 0d;
            if (tc.m_nbogies != 0)
            {
                RXstrtnew = arrPositionTrain[4];
                RXendnew = arrPositionTrain[5];
                pitch = arrPositionTrain[6];
            }
            else
            {
                curvature = arrPositionTrain[4];
                pitch = arrPositionTrain[5];
            }
            if (S1train < 0)
            {
                pitch = -pitch;
            }

            if (tc.m_tenderdistancefromfront != 0d)
            {
                double tenderdistancefromfront = System.Math.Abs(tc.m_tenderdistancefromfront);
                if (tenderdistancefromfront > m_trainroute.m_Strainspace)
                {
                    return;
                }
                double Ls = 4d;
                double S1tenderintrain = Snew - tenderdistancefromfront;
                double[] arrPositions = m_trainroute.getPosition(S1tenderintrain, Ls);
                double xback = m_trainstatevmanual[i, MANUAL_TENDER_TX];
                double ybacktemp = m_trainstatevmanual[i, MANUAL_TENDER_TY];
                double zbackold = m_trainstatevmanual[i, MANUAL_TENDER_TZ];
                m_trainstatevmanual[i, MANUAL_TENDER_HEADING] = arrPositions[3];
                double deltaheadingtender = headingdegnew - arrPositions[3];
                m_scenarioviewer.instant_node_t_ry_u3d_reverse(tc.m_nnode_tenderrotation,
                    xback, ybacktemp, zbackold, deltaheadingtender);

            }

            double RXdrivingwheelsnew = 0d;
            if (m_manual_wheelslipping)
            {
                RXdrivingwheelsnew = RXdrivingwheelsold + (600d * dt);
            }
            else
            {
                RXdrivingwheelsnew = RXdrivingwheelsold + deltaangle_drivingwheels;
            }

            if (tc.m_nnode_trailingwheels > -1)
            {
                double RXtrailingwheelsp = m_trainstatevmanual[i, MANUAL_TRAILINGWHEEL];
                double deltaangle_trailingwheels = -(deltas * tc.m_Ktrailingwheels);
                double RXtrailingwheelsnew = RXtrailingwheelsp + deltaangle_trailingwheels;
                m_trainstatevmanual[i, MANUAL_TRAILINGWHEEL] = RXtrailingwheelsnew;
                m_scenarioviewer.instant_node_rx(tc.m_nnode_trailingwheels, RXtrailingwheelsnew);
            }

            if (tc.m_nnode_leadingbogie > -1)
            {
                ThingLocomotiveViewer tr = (ThingLocomotiveViewer)tc.m_thing;
                double xnew = tc.m_leadingbogieX;
                double ynew = tc.m_leadingbogieY;
                double RYleadingbogienew = 0d;
                if (curvature > 0d)
                {
                    RYleadingbogienew = tr.m_leadingwheelsbogiespositionmin;
                }
                else if (curvature < 0d)
                {
                    RYleadingbogienew = tr.m_leadingwheelsbogiespositionmax;
                }
                m_scenarioviewer.instant_node_t_ry(tc.m_nnode_leadingbogie, xnew, ynew,
                    RYleadingbogienew, 0d);
            }

            if (tc.m_nnode_leadingwheels > -1)
            {
                double RXleadingwheelsp = m_trainstatevmanual[i, MANUAL_LEADINGWHEEL];
                double deltaangle_leadingwheels = -(deltas * tc.m_Kleadingwheels);
                double RXleadingwheelsnew = RXleadingwheelsp + deltaangle_leadingwheels;
                m_trainstatevmanual[i, MANUAL_LEADINGWHEEL] = RXleadingwheelsnew;
                m_scenarioviewer.instant_node_rx(tc.m_nnode_leadingwheels, RXleadingwheelsnew);

                NodeRecordNew nodesdrivenbyleadingwheels = nodetable.m_noderecords[tc.m_nnode_leadingwheels];
                if (nodesdrivenbyleadingwheels.m_drivennodes != null)
                {
                    for (int j = 0; j < nodesdrivenbyleadingwheels.m_drivennodes.Length; j++)
                    {
                        int nntarg = nodesdrivenbyleadingwheels.m_drivennodes[j];
                        NodeRecordNew nodedriven = nodetable.m_noderecords[nntarg];
                        String drivenfunctiontype = nodedriven.m_drivenfunctiontype;
                        double[] drivenparameters = nodedriven.m_drivenparameters;
                        int nodetype = m_scenarioviewer.m_intnodetypes[nntarg];
                        switch (nodetype)
                        {
                            case ScenarioControlScript.NODE_RX:
                            case ScenarioControlScript.NODE_LOCO_COMMON_16_PJ_RX:
                                m_scenarioviewer.driven_node_rx(nntarg, RXleadingwheelsnew, drivenfunctiontype, drivenparameters);
                                break;
                            case ScenarioControlScript.NODE_RZ:
                                double[] RZval = null;
                                if (nodedriven.m_codrivernodes != null)
                                {
                                    int numcornodes = nodedriven.m_codrivernodes.Length;
                                    RZval = new double[numcornodes + 1];
                                    RZval[0] = RXleadingwheelsnew;
                                    for (int k = 0; k < numcornodes; k++)
                                    {
                                        int nncornode = nodedriven.m_codrivernodes[k];
                                        NodeRecordNew noderecord = nodetable.m_noderecords[nncornode];
                                        double ival = 0;
                                        if (noderecord.m_nodetype.Equals("RZ"))
                                        { ival = m_scenario.m_nodedoubles[nncornode, 0]; }
                                        RZval[1 + k] = ival;
                                    }
                                }
                                else
                                {
                                    RZval = new double[2];
                                    RZval[0] = RXleadingwheelsnew;
                                    RZval[1] = 0;
                                }
                                m_scenarioviewer.driven_node_rz(nntarg, RZval, drivenfunctiontype, drivenparameters);
                                break;
                            case ScenarioControlScript.NODE_RX_S:
                                m_scenarioviewer.driven_node_sx(nntarg, RXleadingwheelsnew, drivenfunctiontype, drivenparameters);
                                break;
                            case ScenarioControlScript.NODE_S:
                                m_scenarioviewer.driven_node_s(nntarg, RXleadingwheelsnew, drivenfunctiontype, drivenparameters);
                                break;
                            case ScenarioControlScript.NODE_T:
                                double[] Tval = null;
                                if (nodedriven.m_codrivernodes != null)
                                {
                                    int numcornodes = nodedriven.m_codrivernodes.Length;
                                    Tval = new double[numcornodes + 1];
                                    Tval[0] = RXleadingwheelsnew;
                                    for (int k = 0; k < numcornodes; k++)
                                    {
                                        int nncornode = nodedriven.m_codrivernodes[k];
                                        NodeRecordNew noderecord = nodetable.m_noderecords[nncornode];
                                        double ival = 0;
                                        if (noderecord.m_nodetype.Equals("RZ"))
                                        { ival = m_scenario.m_nodedoubles[nncornode, 0]; }
                                        Tval[1 + k] = ival;
                                    }
                                }
                                else
                                {
                                    Tval = new double[1];
                                    Tval[0] = RXleadingwheelsnew;
                                }
                                m_scenarioviewer.driven_node_t(nntarg, Tval, drivenfunctiontype, drivenparameters);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            if (tc.m_nnode_reversingshaftassemblyRZ > -1)
            {
                int nnode_reversingshaft = tc.m_nnode_reversingshaftassemblyRZ;
                m_trainstatevmanual[i, MANUAL_REVERSER_RZ] = -2.5 * m_reverser;
                double RZreversingshaft = m_trainstatevmanual[i, MANUAL_REVERSER_RZ];
                GameObject reversingshaft = p3Dnodes[nnode_reversingshaft];
                reversingshaft.transform.localRotation = Quaternion.Euler(0f, 0f, (float)RZreversingshaft);
                m_scenario.m_nodedoubles[nnode_reversingshaft, 0] = RZreversingshaft;
            }

            m_trainstatevmanual[i, MANUAL_TX] = Ttrainnew;
            m_trainstatevmanual[i, MANUAL_TY] = Ctrainnew;
            m_trainstatevmanual[i, MANUAL_TZ] = Htrainnew;
            m_trainstatevmanual[i, MANUAL_RY] = headingdegnew;
            m_trainstatevmanual[i, MANUAL_PITCH] = pitch;
            m_trainstatevmanual[i, MANUAL_RZ] = RZnew;
            m_trainstatevmanual[i, MANUAL_RX] = RXnew;
            m_trainstatevmanual[i, MANUAL_DRIVINGWHEEL] = RXdrivingwheelsnew;
            if (tc.m_nbogies != 0)
            {
                m_trainstatevmanual[i, MANUAL_BOGIE1_ANGLE] = RXstrtnew;
                m_trainstatevmanual[i, MANUAL_BOGIE2_ANGLE] = RXendnew;
            }


            double Tx = m_trainstatevmanual[i, MANUAL_TX] - m_scenario.m_minUTM_x;
            double Cy = m_trainstatevmanual[i, MANUAL_TY] - m_scenario.m_minUTM_y;
            double Hz = m_trainstatevmanual[i, MANUAL_TZ];
            double Hvaluenew = m_trainstatevmanual[i, MANUAL_RY];
            if (Hvaluenew < 0d)
            {
                Hvaluenew = Hvaluenew + 360d;
            }
            else
            {
                if (Hvaluenew > 360d)
                {
                    Hvaluenew = Hvaluenew - 360d;
                }
            }
            m_scenarioviewer.instant_node_t_utm_ry_heading(nnode_T_UTM_RY_HEADING, Tx,
                Hz, Cy, Hvaluenew - 90d);

            double RZ = m_trainstatevmanual[i, MANUAL_PITCH];
            m_scenarioviewer.instant_node_rz(tc.m_nnode_RZ, RZ);


            double rxvalue = m_trainstatevmanual[i, MANUAL_RX];
            double sxvalue = m_trainstatevmanual[i, MANUAL_SX];
            double syvalue = m_trainstatevmanual[i, MANUAL_SY];
            double szvalue = m_trainstatevmanual[i, MANUAL_SZ];
            m_scenarioviewer.instant_node_rx_s(tc.m_nnode_RX_S, rxvalue, sxvalue
                , syvalue, szvalue);


            double rxxvalue = RXdrivingwheelsnew;

            if (tc.m_nnode_drivingwheels >= 0)
            {
                NodeRecordNew nodesdrivenbydrivingwheels = nodetable.m_noderecords[tc.m_nnode_drivingwheels];
                m_scenarioviewer.instant_node_rx(tc.m_nnode_drivingwheels, rxxvalue);

                int numdrivennodes = nodesdrivenbydrivingwheels.m_drivennodes.Length;
                for (int j = 0; j < numdrivennodes; j++)
                {
                    int nntarg = nodesdrivenbydrivingwheels.m_drivennodes[j];
                    NodeRecordNew nodedriven = nodetable.m_noderecords[nntarg];
                    String drivenfunctiontype = nodedriven.m_drivenfunctiontype;
                    double[] drivenparameters = nodedriven.m_drivenparameters;
                    int nodetype = m_scenarioviewer.m_intnodetypes[nntarg];
                    switch (nodetype)
                    {
                        case ScenarioControlScript.NODE_RX:
                        case ScenarioControlScript.NODE_LOCO_COMMON_16_PJ_RX:
                            m_scenarioviewer.driven_node_rx(nntarg, rxxvalue, drivenfunctiontype, drivenparameters);
                            break;
                        case ScenarioControlScript.NODE_RZ:
                            double[] RZval = null;
                            if (nodedriven.m_codrivernodes != null)
                            {
                                int numcornodes = nodedriven.m_codrivernodes.Length;
                                RZval = new double[numcornodes+1];
                                RZval[0] = rxxvalue;
                                for (int k = 0; k < numcornodes; k++)
                                {
                                    int nncornode = nodedriven.m_codrivernodes[k];
                                    NodeRecordNew noderecord = nodetable.m_noderecords[nncornode];
                                    double ival = 0;
                                    if (noderecord.m_nodetype.Equals("RZ"))
                                    { ival = m_scenario.m_nodedoubles[nncornode, 0]; }
                                    RZval[1 + k] = ival;
                                }
                            }
                            else
                            {
                                RZval = new double[2];
                                RZval[0] = rxxvalue;
                                RZval[1] = 0;
                            }
                            m_scenarioviewer.driven_node_rz(nntarg, RZval, drivenfunctiontype, drivenparameters);
                            break;
                        case ScenarioControlScript.NODE_RX_S:
                            m_scenarioviewer.driven_node_sx(nntarg, rxxvalue, drivenfunctiontype, drivenparameters);
                            break;
                        case ScenarioControlScript.NODE_S:
                            m_scenarioviewer.driven_node_s(nntarg, rxxvalue, drivenfunctiontype, drivenparameters);
                            break;
                        case ScenarioControlScript.NODE_T:
                            double[] Tval = null;
                            if (nodedriven.m_codrivernodes != null)
                            {
                                int numcornodes = nodedriven.m_codrivernodes.Length;
                                Tval = new double[numcornodes + 1];
                                Tval[0] = rxxvalue;
                                for (int k = 0; k < numcornodes; k++)
                                {
                                    int nncornode = nodedriven.m_codrivernodes[k];
                                    NodeRecordNew noderecord = m_scenario.m_nodetable.m_noderecords[nncornode];
                                    double ival = 0;
                                    if (noderecord.m_nodetype.Equals("RZ"))
                                    { ival = m_scenario.m_nodedoubles[nncornode, 0]; }
                                    Tval[1 + k] = ival;
                                }
                            }
                            else
                            {
                                Tval = new double[1];
                                Tval[0] = rxxvalue;
                            }
                            m_scenarioviewer.driven_node_t(nntarg, Tval, drivenfunctiontype, drivenparameters);
                            break;
                        default:
                            break;
                    }
                }
            }

            if (tc.m_nbogies != 0)
            {
                m_scenarioviewer.instant_node_ry_u3d_reverse(tc.m_nnode_bogie1, RXstrtnew);
                m_scenarioviewer.instant_node_ry_u3d_reverse(tc.m_nnode_bogie2, RXendnew);
            }

        }
#endif
    }
}
