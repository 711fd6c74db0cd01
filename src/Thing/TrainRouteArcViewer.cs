/// <summary>
/// One straight segment of a route polyline, placed by distance: m_accum_s is the route distance at
/// its end and m_s its length, so a distance s lies s - (m_accum_s - m_s) past its start. Position
/// and height are interpolated linearly. Curvature is non-zero only within set ranges of either
/// end. getHeading blends the heading across each joint with the neighbouring arcs.
/// </summary>
public class TrainRouteArcViewer
{
    public double m_xstart, m_ystart, m_zstart, m_xend, m_yend, m_zend;
    public double m_curvaturestart, m_curvatureend;
    public double m_curvaturestartrange, m_curvatureendrange;
    public double m_dx, m_dy, m_dz, m_pitch, m_s, m_accum_s;
    public double m_heading, m_headingprev, m_headingnext;
    public double m_dheadingprev, m_dheadingnext;
    /// <summary>
    /// Shared result buffer returned by both location methods; each call overwrites it, so callers
    /// must read it before calling again.
    /// </summary>
    double[] m_loc;
    public double m_turnsignprev = 1;
    public double m_turnsignnext = 1;

    public TrainRouteArcViewer()
    {
        m_loc = new double[5];
    }


    public double[] getLocation(double s)
    {
        double S1 = s - (m_accum_s - m_s);
        double r = 0;
        if (m_s > 0)
        {
            // A zero-length arc keeps r at 0 and returns its start point rather than dividing by
            // zero.
            r = S1 / m_s;
        }

        double xr = m_xstart + (r * m_dx);
        double yr = m_ystart + (r * m_dy);
        double zr = m_zstart + (r * m_dz);
        m_loc[0] = xr;
        m_loc[1] = yr;
        m_loc[2] = zr;
        double cr = 0;
        if (S1 < m_curvaturestartrange)
        {
            cr = m_curvaturestart;
        }
        else if (S1 > m_s - m_curvatureendrange)
        {
            cr = m_curvatureend;
        }
        m_loc[3] = cr;
        m_loc[4] = m_pitch;
        return m_loc;
    }

    public double[] getLocationAndHeading(double s)
    {
        double S1 = s - (m_accum_s - m_s);
        double r = 0;
        if (m_s > 0)
        {
            r = S1 / m_s;
        }

        double xr = m_xstart + (r * m_dx);
        double yr = m_ystart + (r * m_dy);
        double zr = m_zstart + (r * m_dz);
        m_loc[0] = xr;
        m_loc[1] = yr;
        m_loc[2] = zr;
        m_loc[3] = m_heading;
        m_loc[4] = m_pitch;

        return m_loc;
    }

    public double getHeading(double s, double L)
    {
        double heading = 0;
        double Lmax = L / 2;
        if (Lmax > m_s / 2)
        {
            Lmax = m_s / 2;
        }
        double S = s - (m_accum_s - m_s);
        if (S < Lmax)
        {
            // Near the start the heading ramps from headingprev plus half the signed turn at S = 0
            // to the full turn at S = Lmax; with L = 2, m_s = 50 and S = 0.5, Lmax = 1 and the
            // fraction is 0.75.
            double xSLmax = (Lmax + S) / (2 * Lmax);
            heading = m_headingprev + (xSLmax * m_dheadingprev * m_turnsignprev);
        }
        else if (S > m_s - Lmax)
        {
            // Near the end the fraction runs from 0 at m_s - Lmax to 0.5 at m_s.
            double SminsLmax = (S - (m_s - Lmax)) / (2 * Lmax);
            heading = m_heading + (SminsLmax * m_dheadingnext * m_turnsignnext);
        }
        else
        {
            heading = m_heading;
        }
        return heading;
    }
}
