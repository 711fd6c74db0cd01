/*
 * Holds a time split into a whole day count jd and a day fraction h24, and formats them through
 * TimeServer as date and clock text.
 */
using System;

public class DTime
{
    public double jd;
    public double h24;

    public DTime()
    {
        jd = 0.0;
        h24 = 0.0;
    }

    public DTime(double d, double h)
    {
        jd = d;
        h24 = h;
    }

    public DTime(double jdtime)
    {
        // Floor keeps h24 in [0,1): 10.75 gives jd 10 and h24 0.75.
        jd = Math.Floor(jdtime);
        h24 = jdtime - jd;
    }

    public DTime(DTime dtime)
    {
        jd = dtime.jd;
        h24 = dtime.h24;
    }

    public string tostring()
    {
        string sjd = TimeServer.JdToYmdStr(jd, TimeServer.TD_D_M_Y);
        string st24 = TimeServer.JdToHmsCStr(h24, TimeServer.TD_D_M_Y_H_M_S_C_PM);
        string str = sjd + " : " + st24;
        return str;
    }
}
