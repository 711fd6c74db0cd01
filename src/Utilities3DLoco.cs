using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Utilities3DLoco
{
    public Utilities3DLoco()
    {
    }

    /// <summary>
    /// Returns beta and gamma in radians and gammadeg in degrees. deltadeg must be 0, 90, 120, 180,
    /// 240 or 270. Any other value leaves alpha at 0, so beta is 0, gamma is pi and gammadeg is 0.
    /// </summary>
    public static double[] getCrankAlphaBetaRot(double R, double T, int deltadeg, double gammarad, double thetarad)
    {
        double alpha = 0;
        //  gammrad and thetarad both <= 0
        //  R is opposite of alpha, T is adjacent to alpha, gamma (type) is right angle to beta (the adjacent angle to theta)
        //  Beta  (adjacent angle to theta) = -(gamma and theta)

        double innerAngle = thetarad - gammarad;

        // From here on, the angles are >= 0.
        switch (deltadeg)
        {
            // innerAngle is used only by the 120 and 240 cases.
            case 0:
                alpha = Math.PI / 2 - thetarad - gammarad;
                break;  // presumably 
            case 90:
                alpha = Math.PI + thetarad + gammarad;
                break;  // presumably      
            case 120:
                alpha = 5 * (Math.PI / 6) - innerAngle;
                break;  // I'm not sure
            case 180:
                alpha = Math.PI / 2 + thetarad + gammarad;
                break;  // I'm not sure
            case 240:
                alpha = Math.PI / 6 - innerAngle;
                break;
            case 270:
                // I'm not sure gamma is a right angle  beta = gamma + theta
                alpha = thetarad + gammarad;
                break;
        }

        // As deltaX gets smaller [to the left of delta of 180 -> 0; 270 -> 90] then alpha must get larger.
        double beta = Math.Asin(R * Math.Sin(alpha) / T);

        // as alpha gets larger beta gets smaller.
        // we have to measure the rest of the angle inscribed in the triangle,
        // because the camera takes angles from alpha (on the positive x axis
        double gamma = Math.PI - beta - alpha;

        //rotational angles at each delta
        // These are a little counterintuitive, because a Math.Cos(angle) = an x location and so 
        // we have a translation rather than a rotation (until we induce roations - after setting the initial crank angle).
        // But we have no rotations at this point.

        double gammadeg = 0.0d;

        // Set the rotation angle in degrees based on delta degrees
        switch (deltadeg)
        {
            // beta comes from the law of sines, and Math.Asin returns only -pi/2 to pi/2, so the
            // obtuse solution is never taken. If |R*sin(alpha)/T| exceeds 1, or T is 0, beta is
            // NaN and so are gamma and gammadeg. With R = 1, T = 2, both angles 0 and deltadeg 0:
            // alpha = pi/2, beta = pi/6, gamma = pi/3, and gammadeg = 30.
            case 0:
                gammadeg = 90.0d - Utilities.PIUNDER180 * gamma;
                break; 
            case 90:
                gammadeg = Utilities.PIUNDER180 * gamma;
                break;   
            case 120:
                gammadeg = 90.0d - Utilities.PIUNDER180 * gamma;
                break; 
            case 180:
                gammadeg = -90.0d + Utilities.PIUNDER180 * gamma;
                break;
            case 240:
                gammadeg = Utilities.PIUNDER180 * gamma - 90.0d;
                break;
            case 270:
                gammadeg = Utilities.PIUNDER180 * gamma - 180.0d;
                // Only the 270 case flips the sign of the returned beta.
                beta = -beta;
                break;
        }

        double[] angbR = new double[3];
        angbR[0] = beta;
        angbR[1] = gamma;
        angbR[2] = gammadeg;

        return angbR;
    }
}
