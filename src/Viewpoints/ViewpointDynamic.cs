/*
 * A viewpoint with offsets, base height and starting heading and field of view, which it writes
 * out as a viewpointdynamic element. The constructor takes the current field of view and local
 * heading from the initial values and sets world heading to 0.
 */
using System;

public class ViewpointDynamic : Viewpoint
{
    public double m_offset;
    public double m_centreoffset;
    public double m_baseheight;
    public double m_initialheading;
    public double m_initialfov;
    /// <summary>
    /// The constructor does not set these node indices; they print as 0 unless assigned later.
    /// </summary>
    public int m_nnode_T_UTM_RY_HEADING, m_nnode_RZ, m_nnode_RX_S;

    public ViewpointDynamic(String name, double offset, double centreoffset, double baseheight,
        double initialheading, double initialfov)
        : base(name)
    {
        m_offset = offset;
        m_centreoffset = centreoffset;
        m_baseheight = baseheight;
        m_initialheading = initialheading;
        m_localHeading = initialheading;
        m_worldHeading = 0.0;
        m_initialfov = initialfov;
        m_fov = initialfov;
    }

    public override String printString()
    {
        String ss = "         <viewpointdynamic";
        ss = ss + " name=\"" + m_name + "\"";
        // m_offset is written under the attribute name xoffset.
        ss = ss + " xoffset=\"" + m_offset + "\"";
        ss = ss + " centreoffset=\"" + m_centreoffset + "\"";
        ss = ss + " baseheight=\"" + m_baseheight + "\"";
        ss = ss + " initialheading=\"" + m_initialheading + "\"";
        ss = ss + " initialfov=\"" + m_initialfov + "\"";
        ss = ss + " nnode_T_UTM_RY_HEADING=\"" + m_nnode_T_UTM_RY_HEADING + "\"";
        ss = ss + " nnode_RZ=\"" + m_nnode_RZ + "\"";
        ss = ss + " nnode_RX_S=\"" + m_nnode_RX_S + "\"";
        ss = ss + "/>\n";
        return ss;
    }
}
