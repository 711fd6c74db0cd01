using System;

public class GeographyServer
{
    /// <summary>
    /// Convert heading in degrees to math angle in degrees.
    /// For example, a true heading of 105 degrees would become 360-(105-90) = 360-15 = 345 degrees.
    /// </summary>
    /// <param name="heading"></param>
    /// <returns>Angle between 0 and 360.</returns>
    public static double getMathematicalAngleDegreesFromHeadingDegrees(double heading)
    {
        double angle = 360 - (heading - 90);

        // One wrap only: headings from -270 to 810 end in 0 to 360, e.g. heading 0 gives 450, then
        // 90.
        if (angle < 0)
        {
            angle += 360;
        }
        else if (angle > 360)
        {
            angle -= 360;
        }

        return angle;
    }
}
