/*
 * Holds a camera viewpoint's state: name, field of view (30 by default), view rotations and
 * headings, and the Unity Camera and GameObjects it drives. The three setters store the value and
 * ignore the reason argument.
 */
using System;
using UnityEngine;

public class Viewpoint
{
    public string m_name, m_listname;
    public double m_fov = 30d;
	public double m_viewRotX;
	public double m_viewRotY;
    public double m_worldHeading;
    public double m_localHeading;
    public Camera m_camera;
    public float m_cameraradius = 0f;
    public Thing m_thing;
    public GameObject m_gameobject;
    public GameObject m_gameobjectvptry;
    public GameObject m_gameobjectvprz;
    public GameObject m_gameobjectcam;

    public Viewpoint(string name)
    {
        m_name = name;
        m_gameobjectvptry = null;
        m_gameobjectvprz = null;
        m_gameobjectcam = null;
    }

    /// <summary>
    /// The base form gives an empty string; ViewpointDynamic overrides it with an XML-like element.
    /// </summary>
    public virtual String printString()
    {
        String ss = String.Empty;
        return ss;
    }

    public void setViewRotY(double value, String reason)
    {
		m_viewRotY = value;
    }

    public void setWorldHeading(double value, String reason)
    {
        m_worldHeading = value;
    }

    public void setLocalHeading(double value, String reason)
    {
        m_localHeading = value;
    }
}
