/*
 * Keeps a date-time string and converts it into a DTime made of a day number and the elapsed
 * fraction of that day.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class TimeStamp
{
    private string m_timeStamp;

    public TimeStamp(string tstamp)
    {
        m_timeStamp = tstamp;
    }

    public DTime getTime()
    {
        // Fields are read at fixed character offsets, so the string needs at least 19 characters;
        // shorter input makes Substring throw, and a non-digit field makes Convert.ToInt32 throw.
        int year = System.Convert.ToInt32(m_timeStamp.Substring(0, 4));
        int month   = System.Convert.ToInt32(m_timeStamp.Substring(5, 2));
        int day     = System.Convert.ToInt32(m_timeStamp.Substring(8, 2));
        int hour    = System.Convert.ToInt32(m_timeStamp.Substring(11, 2));
        int minute  = System.Convert.ToInt32(m_timeStamp.Substring(14, 2));
        int second  = System.Convert.ToInt32(m_timeStamp.Substring(17, 2));

        double jd = TimeServer.YmdToJd(year, month, day);
        // Example: 18:30:00 gives 18.5 hours, which the next line divides into 0.7708 of a day.
        double seconds = hour + minute / 60.0 + second / 3600.0;  // time in fraction of a day
        seconds = seconds / 24.0;

        DTime dtime = new DTime(jd, seconds);

        return dtime;
    }

    public string getTimeS()
    {
        return this.m_timeStamp;
    }

    public string toString()
    {
        return "    TIMEPOINT: " + m_timeStamp;
    }
}
