/// <summary>
/// Holds a ship's motion, rolling, wake, paddle-wheel and smoke parameters, and derives lengths and
/// turning radii from them. The constructor sets default coefficients, and with aR=1, bR=cR=0 the
/// turning radius equals the length. getTurningCircleRadius computes aR*length + bR*speed +
/// cR*speed², so a 60 m ship gets a radius of 60 at any speed. The length comes from
/// m_length_metres, which the constructor leaves at 0 until something assigns it. getLength(x,
/// units) converts feet by Utilities.METRES_PER_FOOT, "minifeet" to half and "minifeet4" to an
/// eighth of that. It returns "meters" and unknown units unchanged, and the units string must not
/// be null. The max-rotation-speed coefficients are static, so all ships share them.
/// </summary>
public class ShipAttributes {
    public double m_centreheight;
    public double m_closehauledangletowind;

    public double m_aW;
    public double m_aR;
    public double m_bR;
    public double m_cR;

    public double m_aRA;
    public double m_bRA;

    public double m_acc;
    public double m_dec;
    public double m_rotacc;
    public double m_rotdec;

    public double m_speedrollangle;
    public double m_accrollangle;

    public static double m_aMAXROTSPEED;
    public static double m_bMAXROTSPEED;

    public string m_lengthunits;
    public double m_length_metres;
    public double m_effectivebeam;
    public double m_wheelrotationspeedfactor;

    public string m_smokecolour;

    public double m_bowwavemaxheight;
    public double m_bowwaveoffset;
    public double m_distancefrombow_bowwave;
    
    public double m_halfwidth;

    public double m_boundarylayeroffset;
    public double m_boundarylayerminwidth;
    public double m_boundarylayermaxwidth;
    public double m_boundarylayerbaselength;

    public double m_sidewheelcentrex_offset;
    public double m_portwheelcentrez_offset;
    public double m_starboardwheelcentrez_offset;
    public double m_bladewidth;
    public double m_wheelradius;
    public double m_wakeheightmax;

    public double m_draught;
    

    
    public ShipAttributes() {
        
        m_aW = 1.0;
        m_aR = 1.0;
        m_bR = 0.0;
        m_cR = 0.0;

        m_aRA = 30.0;
        m_bRA = 0.0;

        m_acc = 3.0;
        m_dec = -2.0;
        m_rotacc = 2.0;
        m_rotdec = -3.0;

        m_speedrollangle = 5;
        m_accrollangle = 2;

        m_lengthunits = "feet";
        m_effectivebeam = 0.0;

        m_smokecolour = "black";
    }

    public double getLength(double x, string sunits) {
        if (sunits.Equals("meters")) return x;
        if (sunits.Equals("feet")) return x * Utilities.METRES_PER_FOOT;
        if (sunits.Equals("minifeet")) return x * Utilities.METRES_PER_FOOT * 0.5;
        if (sunits.Equals("minifeet4")) return x * Utilities.METRES_PER_FOOT * 0.5 / 4.0;
        return x;
    }


    public double getLength(string sunits) {
        return m_length_metres;
    }

    public double getLength() {
        return m_length_metres;
    }

    public double getTurningCircleRadius(double speed) {
        double length = getLength();
        double tr = m_aR * length + m_bR * speed + m_cR * speed * speed;
        return tr;
    }

    public double getRollingAngleMax(double speed) {
        double ra = m_aRA + m_bRA * speed;
        return ra;
    }
}
