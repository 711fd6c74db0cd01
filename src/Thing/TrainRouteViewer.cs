/*
 * Maps a distance along a route to a 3D position, heading, curvature and pitch for
 * ThingTrainViewer. Two arc lists are held: m_arcs for distances forward up to m_S, and
 * m_arcsfortrain for distances behind the route start up to m_Strainspace, where headings are
 * turned by 180 degrees. Each query clamps the distance, scans from the first arc for the first
 * whose m_accum_s reaches it, and asks that TrainRouteArcViewer for its point. Bogied vehicles
 * take a second step through getBogiedVehicleCentreAndHeading, which finds the second bogie and
 * the body centre between them.
 */
using System;
using System.Collections.Generic;

public class TrainRouteViewer
{
    public double m_heightabovesealevel;
    /// <summary>
    /// m_S is the route length where forward lookups clamp and ThingTrainViewer stops moving the
    /// train; m_Strainspace is the clamp for m_arcsfortrain.
    /// </summary>
    public double m_S, m_Strainspace;
    public List<TrainRouteArcViewer> m_arcs = new List<TrainRouteArcViewer>();
    /// <summary>
    /// Arcs for vehicles lying behind the start of m_arcs; callers pass the distance behind the
    /// start as a positive value.
    /// </summary>
    public List<TrainRouteArcViewer> m_arcsfortrain = new List<TrainRouteArcViewer>();
    /// <summary>
    /// Result buffers reused by every call, m_pos by the two plain lookups and m_cpos by the two
    /// bogie lookups; a second call overwrites the first result, so values must be read first.
    /// </summary>
    double[] m_pos = new double[6];
    double[] m_cpos = new double[7];

    public TrainRouteViewer()
    {
    }

    /// <summary>
    /// Returns x, y, z, heading, curvature and pitch at distance s; L is the length over which
    /// heading is blended at arc joints, 2 for vehicle bodies and 4 for tenders in
    /// ThingTrainViewer.
    /// </summary>
    public double[] getPosition(double s, double L)
    {
        if (s >= m_S)
        {
            s = m_S;
        }
        int arcsindex = 0;
        int numarcs = m_arcs.Count;
        // Finds the first arc ending at or beyond s; if none does, the last arc is used and its
        // interpolation runs past its end.
        while (m_arcs[arcsindex].m_accum_s < s)
        {
            arcsindex++;
            if (arcsindex == numarcs)
            {
                arcsindex = numarcs - 1;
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
        // This scan has no end-of-list stop, so it needs some arc in m_arcsfortrain with m_accum_s
        // of at least m_Strainspace; otherwise List indexing throws.
        while (m_arcsfortrain[arcsindex].m_accum_s < s)
        {
            arcsindex++;
        }
        TrainRouteArcViewer arc = m_arcsfortrain[arcsindex];
        double[] location = arc.getLocation(s);
        // The down-train heading points the other way: 270 becomes 450 and wraps to 90; a result
        // of exactly 360 is kept.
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

    /// <summary>
    /// Returns body centre x, y, z, body heading, each bogie's turn relative to the body and body
    /// pitch in degrees; ThingTrainViewer reads indices 4 and 5 as bogie angles and 6 as pitch.
    /// </summary>
    public double[] getBogiePosition(double s, double bogieoffset0, double bogieoffset1)
    {
        double distancebetweenthetwobogies = bogieoffset1 - bogieoffset0;
        // s is taken as the vehicle centre, so the first bogie sits half the spacing before it:
        // offsets 2 and 12 give spacing 10 and S = s - 5.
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
        // Takes the arc's own heading rather than the blended one, so the first bogie lies along
        // its arc.
        double[] locationheading = arc.getLocationAndHeading(S);
        double xbogie1train = locationheading[0];
        double ybogie1train = locationheading[1];
        double zbogie1train = locationheading[2];
        double headingbogie1train = locationheading[3];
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
            // Each bogie turn is the negated signed shortest angle from body heading to that
            // bogie's line; equal headings skip the call and leave 0.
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
        // The flip happens after the bogie turns are computed, so those turns are measured against
        // the unflipped heading.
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

    /// <summary>
    /// Finds the point db further along the route from the first bogie, then returns centre x, y,
    /// z, body heading, the heading of the arc holding the second bogie, and pitch in degrees.
    /// </summary>
    public static double[] getBogiedVehicleCentreAndHeading(double xbogie1, double ybogie1, double zbogie1, int i, double db, double headingbogie1,
        List<TrainRouteArcViewer> arcs)
    {
        double[] arr = new double[6];
        int numarcs = arcs.Count;
        double xvalue = 0d;
        double yvalue = 0d;
        double zvalue = 0d;
        double headingbogie2line = headingbogie1;
        double headingvalue = 0d;
        // Default second point: db along headingbogie1, with heading measured from +y toward +x;
        // it is kept when no later arc holds the second bogie.
        double xx = xbogie1 + (db * Math.Sin(headingbogie1 * Utilities.PIOVER180));
        double yy = ybogie1 + (db * Math.Cos(headingbogie1 * Utilities.PIOVER180));
        double zz = zbogie1;
        double tytangent = 0;
        double tyangledegvalue = 0d;

        double xarcend = arcs[i].m_xend;
        double yarcend = arcs[i].m_yend;
        double zarcend = arcs[i].m_zend;
        double dxarcend = xbogie1 - xarcend;
        double dxarcendsquared = dxarcend * dxarcend;
        double dyarcend = ybogie1 - yarcend;
        double dyarcendsquared = dyarcend * dyarcend;
        // Plan distance from the first bogie to its arc's end; if this exceeds db, both bogies lie
        // on this arc.
        double slinearcend = Math.Sqrt(dxarcendsquared + dyarcendsquared);
        if (slinearcend > db)
        {
            // Moves half the spacing toward the arc end: db = 10 and 40 m to the end give fraction
            // 0.125, i.e. 5 m.
            double fraction = db / 2 / slinearcend;
            xvalue = xbogie1 + (fraction * (xarcend - xbogie1));
            yvalue = ybogie1 + (fraction * (yarcend - ybogie1));
            zvalue = zbogie1 + (fraction * (zarcend - zbogie1));
            headingvalue = headingbogie1;
            headingbogie2line = headingbogie1;
            double dxcentre = xvalue - xbogie1;
            double dycentre = yvalue - ybogie1;
            double dzcentre = zvalue - zbogie1;
            double dxycentre = Math.Sqrt(dxcentre * dxcentre + dycentre * dycentre);
            if (dxycentre > 0d)
            {
                // Pitch is the arctangent of rise over plan distance, in degrees; a zero plan
                // distance leaves it 0.
                tytangent = dzcentre / dxycentre;
                tyangledegvalue = Math.Atan(tytangent) * 180d / Math.PI;
            }


        }
        else
        {
            bool found = false;
            // Otherwise later arcs are searched for one whose start is within db of the first
            // bogie and whose end is at least db away, so the circle of radius db around the bogie
            // crosses it.
            i = i + 1;
            while(!found)
            {
                if (i >= numarcs)
                {
                    break;
                }
                double xstart = arcs[i].m_xstart;
                double ystart = arcs[i].m_ystart;
                double zstart = arcs[i].m_zstart;
                double xend = arcs[i].m_xend;
                double yend = arcs[i].m_yend;
                double zend = arcs[i].m_zend;
                double dxstart = xstart - xbogie1;
                double dystart = ystart - ybogie1;
                double ds1 = Math.Sqrt((dxstart * dxstart) + (dystart * dystart));
                double dxend = xend - xbogie1;
                double dyend = yend - ybogie1;
                double ds2 = Math.Sqrt((dxend * dxend) + (dyend * dyend));
                if (db >= ds1 && db <= ds2)
                {
                    found = true;
                    double dx = xend - xstart;
                    double dy = yend - ystart;
                    double dz = zend - zstart;
                    double k = xbogie1;
                    double l = ybogie1;
                    // Vertical segment: y is l plus or minus the root of db squared minus the x
                    // gap squared (db = 10, gap 6 gives 8); the root between the segment ends is
                    // kept, else the other.
                    if (xstart == xend)
                    {
                        double cd = Math.Sqrt(db * db - (xstart - k)*(xstart - k));
                        double ss1 = l + cd;
                        double ss2 = l - cd;
                        if (Utilities.isbetween(ss1, ystart, yend))
                        {
                            yy = ss1;
                        }
                        else
                        {
                            yy = ss2;
                        }
                        xx = xstart;
                        zz = zstart + ((yy - ystart) / dy * dz);
                    }
                    else if (ystart == yend)
                    {
                        double cd = Math.Sqrt(db * db - (ystart - l) * (ystart - l));
                        double ss1 = k + cd;
                        double ss2 = k - cd;
                        if (Utilities.isbetween(ss1, xstart, xend))
                        {
                            xx = ss1;
                        }
                        else
                        {
                            xx = ss2;
                        }
                        yy = ystart;
                        zz = zstart + ((xx - xstart) / dx * dz);
                    }
                    else
                    {
                        // General case: substituting y = md x + cd into (x - k)^2 + (y - l)^2 =
                        // db^2 gives ee x^2 + ff x + gg = 0, solved by the quadratic formula.
                        double md = (yend - ystart) / (xend - xstart);
                        double cd = ystart - (md * xstart);
                        double ee = 1d + (md * md);
                        double ff = (2d * md * (cd - l)) - (2d * k);
                        double gg = (k * k) + ((cd - l) * (cd - l)) - (db * db);
                        double rootterm = Math.Sqrt((ff * ff) - (4 * ee * gg));
                        double xx1 = (-ff + rootterm) / (2 * ee);
                        double xx2 = (-ff - rootterm) / (2 * ee);
                        if (Utilities.isbetween(xx1, xstart, xend))
                        {
                            xx = xx1;
                        }
                        else
                        {
                            xx = xx2;
                        }
                        yy = (md * xx) + cd;
                        // Height is interpolated along the segment by the x fraction.
                        zz = zstart + ((xx - xstart) / dx * dz);
                    }
                    // This is the direction of the arc holding the second bogie, not of the chord
                    // between the bogies.
                    headingbogie2line = Utilities.getHeadingDegDxDy(dx, dy);
                    double dxbogies = xx - xbogie1;
                    double dybogies = yy - ybogie1;
                    double dzbogies = zz - zbogie1;
                    double dxybogies = Math.Sqrt(dxbogies*dxbogies + dybogies*dybogies);
                    if (dxybogies > 0d)
                    {
                        tytangent = dzbogies / dxybogies;
                        tyangledegvalue = Math.Atan(tytangent) * 180d / Math.PI;
                    }
                    break;
                }
                i++;
            }
            // The body centre is the midpoint of the two bogie points and its heading is the chord
            // direction; if no arc matched, the default point ahead is used with pitch 0.
            xvalue = (xbogie1 + xx) / 2d;
            yvalue = (ybogie1 + yy) / 2d;
            zvalue = (zbogie1 + zz) / 2d;
            headingvalue = Utilities.getHeadingDegDxDy(xx - xbogie1, yy - ybogie1);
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
