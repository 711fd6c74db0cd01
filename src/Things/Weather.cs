/*
 * Holds weather as an ordered list of keyframes. Each keyframe carries a fixed array of four
 * doubles, allocated when the keyframe is created.
 */
using System.Collections.Generic;

// ------------------------------------------------------
//
// Weather
//
// ------------------------------------------------------
public class Weather
{
	public List<WeatherKeyframe> m_keyframes;

	public Weather ()
	{
		m_keyframes = new List<WeatherKeyframe> ();
	}

	public int numKeyFrames()
	{
		return m_keyframes.Count;
	}
}

public class WeatherKeyframe
{
	public double[] m_dvalues = new double[4];

	public WeatherKeyframe()
	{
	}
}
