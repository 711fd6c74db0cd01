/*
 * Ordered list of viewpoints for one named thing. printString joins each viewpoint's own
 * printString in insertion order, and an empty set gives an empty string. get uses List indexing,
 * so an index outside 0 to size() - 1 throws.
 */
using System;
using System.Collections.Generic;

public class ViewpointSet
{
    private string m_thingname;
    private List<Viewpoint> m_viewpoints;

    public ViewpointSet(string thingname)
    {
        m_thingname = thingname;
        m_viewpoints = new List<Viewpoint>();
    }

    public void addViewpoint(Viewpoint viewpoint)
    {
        m_viewpoints.Add(viewpoint);
    }

    public int size()
    {
        return m_viewpoints.Count;
    }

    public Viewpoint get(int i)
    {
        return m_viewpoints[i];
    }

    public String printString()
    {
        String ss = String.Empty;
        for (int i = 0; i < m_viewpoints.Count; i++)
        {
            Viewpoint viewpoint = m_viewpoints[i];
            ss += viewpoint.printString();
        }
        return ss;
    }
}
