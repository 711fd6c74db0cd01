/*
 * Builds a fixed viewpoint at a UTM position and height. It starts with zero rotation about X, and
 * both local and world heading are set to the initial heading.
 */
using UnityEngine;
using UnityEngine.UI;

// ------------------------------------------------------
//
// ViewpointStatic
//
// ------------------------------------------------------

public class ViewpointStatic : Viewpoint {
	string m_location;
	
	public double m_UTM_x;
	public double m_UTM_y;
	public double m_height;

	public double m_initialheading;

	public ViewpointStatic(string name, double UTM_x, double UTM_y, double height, double initialheading)
      : base(name)
	{
		m_UTM_x = UTM_x;
		m_UTM_y = UTM_y;
		m_height = height;

		m_initialheading = initialheading;

		m_localHeading = initialheading;
		m_worldHeading = m_localHeading;
		m_viewRotX = 0;
		setViewRotY( initialheading, "initial static" );
		setWorldHeading( initialheading, "inital static" );

		// Position, height and heading joined by single spaces; for example 10, 20, 5 and 90 give
		// "10 20 5 90".
		m_location = "" + UTM_x + " " + UTM_y + " " + height + " " + initialheading;
	}
}
