using System;
using System.Collections.Generic;

public class TrainRouteViewer
{
    public double m_heightabovesealevel;
    public double m_S, m_Strainspace;
    public List<TrainRouteArcViewer> m_arcs = new List<TrainRouteArcViewer>();
    public List<TrainRouteArcViewer> m_arcsfortrain = new List<TrainRouteArcViewer>();
    double[] m_pos = new double[6];
    double[] m_cpos = new double[7];

    public TrainRouteViewer()
    {
    }

    public double[] getPosition(double s, double L)
    {
        if (s >= m_S)
        {
            s = m_S;
        }
        int arcsindex = 0;
        int maxarcsizeplusone = m_arcs.Count;
        while (m_arcs[arcsindex].m_accum_s < s)
        {
            arcsindex++;
            if (arcsindex == maxarcsizeplusone)
            {
                arcsindex = maxarcsizeplusone - 1;
                break;
            }
        }
        TrainRouteArcViewer arc = m_arcs[arcsindex];
        double[] location = arc.getLocation(s);
        double heading = arc.getHeading(s, L);
        m_pos[0] = location[0];
        m_pos[1] = location[1];
        m_pos[2] = location[2];
        m_pos[3] = heading;
        m_pos[4] = location[3];
        m_pos[5] = location[4];
        return m_pos;
    }

    public double[] getPositionDownTrain(double s, double L)
    {
        if (s >= m_Strainspace)
        {
            s = m_Strainspace;
        }
        int arcsindex = 0;
        while (m_arcsfortrain[arcsindex].m_accum_s < s)
        {
            arcsindex++;
        }
        TrainRouteArcViewer arc = m_arcsfortrain[arcsindex];
        double[] location = arc.getLocation(s);
        double heading = arc.getHeading(s, L) + 180d;
        if (heading > 360d)
        {
            heading = heading - 360d;
        }
        m_pos[0] = location[0];
        m_pos[1] = location[1];
        m_pos[2] = location[2];
        m_pos[3] = heading;
        m_pos[4] = location[3];
        m_pos[5] = location[4];
        return m_pos;
    }

    public double[] getBogiePosition(double s, double bogieoffset0, double bogieoffset1)
    {
        double distancebetweenthetwobogies = bogieoffset1 - bogieoffset0;
        double S = s - (distancebetweenthetwobogies/2d);
        if (S >= m_S)
        {
            S = m_S;
        }
        int arcsindex = 0;
        while (m_arcs[arcsindex].m_accum_s < S)
        {
            arcsindex++;
        }
        TrainRouteArcViewer arc = m_arcs[arcsindex];
        double[] locationheading = arc.getLocationAndHeading(S);
        double xbogie1train = locationheading[0];
        double ybogie1train = locationheading[1];
        double zbogie1train = locationheading[2];
        double headingbogie1train = locationheading[3];
        double tyrantrad = locationheading[4];
        // now get back the middle of the vehicle's position
        double[] bogiedvehiclecentreandheading = getBogiedVehicleCentreAndHeading(xbogie1train, ybogie1train, zbogie1train,
            arcsindex, distancebetweenthetwobogies, headingbogie1train, m_arcs);
        double xvalue = bogiedvehiclecentreandheading[0];
        double yvalue = bogiedvehiclecentreandheading[1];
        double zvalue = bogiedvehiclecentreandheading[2];
        double headingvalue = bogiedvehiclecentreandheading[3];
        double headingbogie2linevalue = bogiedvehiclecentreandheading[4];
        double tyangledegvalue = bogiedvehiclecentreandheading[5];
        double deltaheadingbogie1 = 0d;
        double deltaheadingbogie2 = 0d;
        if (headingvalue != headingbogie1train)
        {
            deltaheadingbogie1 = -Utilities.getSignedShortestAngleBetweenHeadings(headingvalue, headingbogie1train);
        }
        if (headingvalue != headingbogie2linevalue)
        {
            deltaheadingbogie2 = -Utilities.getSignedShortestAngleBetweenHeadings(headingvalue, headingbogie2linevalue);
        }
        m_cpos[0] = xvalue;
        m_cpos[1] = yvalue;
        m_cpos[2] = zvalue;
        m_cpos[3] = headingvalue;
        m_cpos[4] = deltaheadingbogie1;
        m_cpos[5] = deltaheadingbogie2;
        m_cpos[6] = tyangledegvalue;
        return m_cpos;
    }

    public double[] getBogiePositionDownTrain(double s, double bogieoffset0, double bogieoffset1)
    {
        double distancebetweenthetwobogies = bogieoffset1 - bogieoffset0;
        double S = s - (distancebetweenthetwobogies / 2d);
        if (S >= m_Strainspace)
        {
            S = m_Strainspace;
        }
        int arcsindex = 0;
        while (m_arcsfortrain[arcsindex].m_accum_s < S)
        {
            arcsindex++;
        }
        TrainRouteArcViewer arc = m_arcsfortrain[arcsindex];
        double[] locationheading = arc.getLocationAndHeading(S);
        double xbogie1train = locationheading[0];
        double ybogie1train = locationheading[1];
        double zbogie1train = locationheading[2];
        double headingbogie1train = locationheading[3];
        double tyrantrad = locationheading[4];
        // now get back the middle of the vehicle's position
        double[] bogiedvehiclecentreandheading = getBogiedVehicleCentreAndHeading(xbogie1train, ybogie1train, zbogie1train,
            arcsindex, distancebetweenthetwobogies, headingbogie1train, m_arcsfortrain);
        double xvalue = bogiedvehiclecentreandheading[0];
        double yvalue = bogiedvehiclecentreandheading[1];
        double zvalue = bogiedvehiclecentreandheading[2];
        double headingvalue = bogiedvehiclecentreandheading[3];
        double headingbogie2linevalue = bogiedvehiclecentreandheading[4];
        double tyangledegvalue = bogiedvehiclecentreandheading[5];
        double deltaheadingbogie1 = 0d;
        double deltaheadingbogie2 = 0d;
        if (headingvalue != headingbogie1train)
        {
            deltaheadingbogie1 = -Utilities.getSignedShortestAngleBetweenHeadings(headingvalue, headingbogie1train);
        }
        if (headingvalue != headingbogie2linevalue)
        {
            deltaheadingbogie2 = -Utilities.getSignedShortestAngleBetweenHeadings(headingvalue, headingbogie2linevalue);
        }
        headingvalue = headingvalue + 180d;
        if (headingvalue > 360)
        {
            headingvalue = headingvalue - 360d;
        }
        m_cpos[0] = xvalue;
        m_cpos[1] = yvalue;
        m_cpos[2] = zvalue;
        m_cpos[3] = headingvalue;
        m_cpos[4] = deltaheadingbogie1;
        m_cpos[5] = deltaheadingbogie2;
        m_cpos[6] = tyangledegvalue;
        return m_cpos;
    }

    public static double[] getBogiedVehicleCentreAndHeading(double xbogie1, double ybogie1, double zbogie1, int i, double db, double headingbogie1,
        List<TrainRouteArcViewer> arcs)
    {
        double[] arr = new double[6];
        int maxarcsizeplusone = arcs.Count;
        double xvalue = 0d;
        double yvalue = 0d;
        double zvalue = 0d;
        double headingbogie2line = 0d;
        double headingvalue = 0d;
        double xx = 0;
        double yy = 0;
        double zz = 0;
        double ztyanglerad = 0;
        double tyangledegvalue = 0d;

        double xarcend = arcs[i].m_xend;
        double yarcend = arcs[i].m_yend;
        double zarcend = arcs[i].m_zend;
        double syarcend = xbogie1 - xarcend;
        double syarcendsquared = syarcend * syarcend;
        double szarcend = ybogie1 - yarcend;
        double szarcendsquared = szarcend * szarcend;
        double slinearcend = Math.Sqrt(syarcendsquared + szarcendsquared);
        if (slinearcend > db)
        {
            double xbogie1tempvala = db / 2 / slinearcend;
            xvalue = xbogie1 + (xbogie1tempvala * (xarcend - xbogie1));
            yvalue = ybogie1 + (xbogie1tempvala * (yarcend - ybogie1));
            zvalue = zbogie1 + (xbogie1tempvala * (zarcend - zbogie1));
            headingvalue = headingbogie1;
            headingbogie2line = headingbogie1;
            double hdxy = xvalue - xbogie1;
            double hdyy = yvalue - ybogie1;
            double hdzy = zvalue - zbogie1;
            double hdxyz = Math.Sqrt(hdxy * hdxy + hdyy * hdyy);
            if (hdxyz > 0d)
            {
                ztyanglerad = hdzy / hdxyz;
                tyangledegvalue = Math.Atan(ztyanglerad) * 180d / Math.PI;
            }


        }
        else
        {
            bool aa = false;
            i = i + 1;
            while(!aa)
            {
                if (i >= maxarcsizeplusone)
                {
                    break;
                }
                double xsingle = arcs[i].m_xstart;
                double ysingle = arcs[i].m_ystart;
                double zsingle = arcs[i].m_zstart;
                double xdouble = arcs[i].m_xend;
                double ydouble = arcs[i].m_yend;
                double zdouble = arcs[i].m_zend;
                double sysingle = xsingle - xbogie1;
                double syssingle = ysingle - ybogie1;
                double ds1 = Math.Sqrt((sysingle * sysingle) + (syssingle * syssingle));
                double sydouble = xdouble - xbogie1;
                double sssingle = ydouble - ybogie1;
                double ds2 = Math.Sqrt((sydouble * sydouble) + (sssingle * sssingle));
                if (db >= ds1 && db <= ds2)
                {
                    aa = true;
                    double dx = xdouble - xsingle;
                    double dy = ydouble - ysingle;
                    double dz = zdouble - zsingle;
                    double k = xbogie1;
                    double l = ybogie1;
                    if (xsingle == xdouble)
                    {
                        double cd = Math.Sqrt(db * db - (xsingle - k)*(xsingle - k));
                        double ss1 = l + cd;
                        double ss2 = l - cd;
                        if (Utilities.isbetween(ss1, ysingle, ydouble))
                        {
                            yy = ss1;
                        }
                        else
                        {
                            yy = ss2;
                        }
                        xx = xsingle;
                        double x5 = ydouble - ysingle;
                        double z5 = zdouble - zsingle;
                        zz = zsingle + ((yy - ysingle) / x5 * z5);
                    }
                    else if (ysingle == ydouble)
                    {
                        double cd = Math.Sqrt(db * db - (ysingle - l) * (ysingle - l));
                        double ss1 = k + cd;
                        double ss2 = k - cd;
                        if (Utilities.isbetween(ss1, xsingle, xdouble))
                        {
                            xx = ss1;
                        }
                        else
                        {
                            xx = ss2;
                        }
                        yy = ysingle;
                        double x5 = xdouble - xsingle;
                        double z5 = zdouble - zsingle;
                        zz = zsingle + ((xx - xsingle) / x5 * z5);
                    }
                    else
                    {
                        double md = (ydouble - ysingle) / (xdouble - xsingle);
                        double cd = ysingle - (md * xsingle);
                        double ee = 1d + (md * md);
                        double ff = (2d * md * (cd - l)) - (2d * k);
                        double gg = (k * k) + ((cd - l) * (cd - l)) - (db * db);
                        double rootterm = Math.Sqrt((ff * ff) - (4 * ee * gg));
                        double xx1 = (-ff + rootterm) / (2 * ee);
                        double xx2 = (-ff - rootterm) / (2 * ee);
                        if (Utilities.isbetween(xx1, xsingle, xdouble))
                        {
                            xx = xx1;
                        }
                        else
                        {
                            xx = xx2;
                        }
                        yy = (md * xx) + cd;
                        double x5 = xdouble - xsingle;
                        double z5 = zdouble - zsingle;
                        zz = zsingle + ((xx - xsingle) / x5 * z5);
                    }
                    headingbogie2line = Utilities.getHeadingDegDxDy(dx, dy);
                    double xy = xx - xbogie1;
                    double yy1 = yy - ybogie1;
                    double zy = zz - zbogie1;
                    double xyz = Math.Sqrt(xy*xy + yy1*yy1);
                    if (xyz > 0d)
                    {
                        ztyanglerad = zy / xyz;
                        tyangledegvalue = Math.Atan(ztyanglerad) * 180d / Math.PI;
                    }
                    break;
                }
                i++;
            }
            xvalue = (xbogie1 + xx) / 2d;
            yvalue = (ybogie1 + yy) / 2d;
            zvalue = (zbogie1 + zz) / 2d;
            double x6 = xx - xbogie1;
            double y6 = yy - ybogie1;
            headingvalue = Utilities.getHeadingDegDxDy(x6, y6);
        }
        arr[0] = xvalue;
        arr[1] = yvalue;
        arr[2] = zvalue;
        arr[3] = headingvalue;
        arr[4] = headingbogie2line;
        arr[5] = tyangledegvalue;
        return arr;
    }
}
