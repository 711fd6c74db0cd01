using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;


public class Utilities
{
    public static string m_versionnumber = "0.27d";

    public static string m_version = "8 March 2018 - " + Utilities.m_versionnumber;

    public static double MILES_PER_NAUTICAL_MILE = 1.15078d;
    public static double MILES_PER_KILOMETER = 0.621371192d;
    public static double MILES_PER_METER = 0.000621371192d;
    public static double MILES_PER_YARD = 0.000568182d;
    public static double MILES_PER_FOOT = 0.000189394d;

    public static double METRES_PER_FOOT = 0.3048d;
    public static double METRES_PER_SECOND_PER_KNOT = 0.514444444444444d;
    public static double METRES_PER_SECOND_PER_MPH = 0.447040d;
    public static double METRES_PER_MILE = 1609.344d;
    public static double METRES_PER_NAUTICAL_MILE = 1852d;
    public static double METRES_PER_YARD = 0.9144d;

    public static double KG_PER_LB = 0.45359237d;

    public static int SIGN_CHANGING_TO_PLUS = 1;
    public static int SIGN_UNCHANGED = 0;
    public static int SIGN_CHANGING_TO_MINUS = -1;

    /// <summary>
    /// 180/pi, degrees per radian. The next constant is pi/180.
    /// </summary>
    public static double PIUNDER180 = 57.29577951308232d;
    public static double PIOVER180 = 0.017453292519943295d;



    /// <summary>
    /// Takes a turn of a physical object and determines the change in heading in the proper direction.
    /// In the simulator heading (and courses) are increasing when we turn clockwise (starboard) 
    /// and are decreasing when we turn couterclockwise (port).
    /// This is the best we can do in an instantaneously-rigid body simulation.
    /// </summary>
    /// <param name="hstart"></param>
    /// <param name="hend"></param>
    /// <returns></returns>
    public static double getSignedShortestAngleBetweenHeadings(double hstart, double hend)
    {
        // Positive for a starboard (clockwise) turn and negative for port, with the magnitude
        // being the shorter arc in degrees. Headings are taken as 0 to 360. From 350 to 10 gives
        // +20, and from 10 to 350 gives -20.
        double sdelta = 0d;
        double csigned = 0d;

        String turnStarboardPort = Utilities.getShortestTurnDirection(hstart, hend);

        if (turnStarboardPort.Equals("starboard"))
        {
            csigned = 1.0;
            if (hend >= hstart)
            {
                sdelta = hend - hstart;
            }
            else
            {
                hend = hend + 360.0;
                sdelta = hend - hstart;
            }
        }
        else if (turnStarboardPort.Equals("port"))
        {
            csigned = -1.0;
            if (hend >= hstart)
            {
                hstart = hstart + 360.0;
                sdelta = hstart - hend;
            }
            else
            {
                sdelta = hstart - hend;
            }
        }
        else
        {
            sdelta = 0.0;
        }

        return sdelta * csigned;
    }


    // Mar 24, 2015 - came up with this soon after starting to develop
    // this method calculates the valid heading that applies in these contexts.  
    // Since at this time our simulation deals with noncontinuous (instantaneously rigid) bodies
    // the terrainfollow... button only works well for small turns.
    public static String getShortestTurnDirection(double hstart, double hend)
    {
        // Port is the default, so exactly opposite headings (0 to 180) turn port. Equal headings
        // turn starboard, because the port arc is then 360, not 0.
        String s = "port";
        double toturnport = getAngleBetweenHeadings(hstart, hend, "port");
        double toturnstarboard = getAngleBetweenHeadings(hstart, hend, "starboard");

        if (toturnstarboard < toturnport)
        {
            s = "starboard";
        }

        return s;
    }

    public static double getAngleBetweenHeadings(double hstart, double hend, String turndirection)
    {
        // This is the arc swept turning only in the given direction, from 0 up to 360. Equal
        // headings give 0 for starboard but 360 for port. Any string other than exactly
        // "starboard" or "port" gives 0.
        double sdelta = 0d;

        if (turndirection.Equals("starboard"))
        {
            if (hend >= hstart)
            {
                sdelta = hend - hstart;
            }
            else
            {
                // Crossing north clockwise, 350 to 10 becomes 350 to 370, which is 20.
                hend = hend + 360.0;
                sdelta = hend - hstart;
            }
        }
        else if (turndirection.Equals("port"))
        {
            if (hend >= hstart)
            {
                // Crossing north counterclockwise, 10 to 350 becomes 370 to 350, which is 20.
                hstart = hstart + 360.0;
                sdelta = hstart - hend;
            }
            else
            {
                sdelta = hstart - hend;
            }
        }
        else
        {
            sdelta = 0.0;
        }

        return sdelta;
    }




    /// <summary>
    /// Irrelevant unless we receive position messages.
    /// Starts this way in FollowNPC: 
    /// Mathf.Atan2(targetVector.y, targetVector.x) * Mathf.Rad2Deg;
    /// We shouldn't use this to get a heading since it is in the opposite direction
    /// (counterclockwise) from compass degrees.
    /// 
    /// This code is to figure out compass headings.
    /// 
    /// If we use the heading caclulation from the example, 
    /// and then update the transform.localEulerAngles.z, 
    /// we have to determine the sign on the angle, and subtract that angle from 360 degrees,
    /// 
    /// be sure to add 270.
    /// 
    /// These equations are very useful.
    /// 
    /// if dx > 0 and dy > 0, heading  = atan(dx/dy)
    /// if dx > 0 and dy < 0, heading  = 90 + atan(-dy/dx)
    /// if dx < 0 and dy < 0, heading  = 180 + atan(dx/dy)
    /// if dx < 0 and dy > 0, heading  = 270 + atan(-dy/dx)
    /// 
    /// </summary>
    /// <param name="dx"></param>
    /// <param name="dy"></param>
    /// <returns></returns>
    public static double getHeadingDegDxDy(double dx, double dy)
    {
        // Compass heading measured clockwise from north, with dy pointing north and dx east. The
        // result is in [0, 360). dx = 1, dy = 1 gives 45; dx = -1, dy = -1 gives 225; the zero
        // vector gives 0.
        if (dx == 0)
        {
            if (dy >= 0)
            {
                return 0;  // north
            }
            else
            {
                return 180;  // south
            }
        }; // and dy>0: 0, dy<0 180

        // Handling both axes first keeps dx and dy nonzero in the divisions below.
        if (dy == 0)
        {
            if (dx > 0)
            {
                return 90;
            }
            else if (dx < 0)
            {
                return 270;
            }
            else
            {
                return 0;
            }
        }; //  dx>0: 90 , dx<0: 270

        if ((dx > 0) && (dy > 0))
        {
            return System.Math.Atan(dx / dy) * PIUNDER180;
        }
        if ((dx > 0) && (dy < 0))
        {
            // Example: dx = 1, dy = -1 gives 90 + 45 = 135.
            return 90 + System.Math.Atan(-dy / dx) * PIUNDER180;
        }
        if ((dx < 0) && (dy < 0))
        {
            return 180 + System.Math.Atan(dx / dy) * PIUNDER180;
        }

        // if [dx<0]&&[dy>0]
        return 270 + System.Math.Atan(-dy / dx) * PIUNDER180;
    }

    /// <summary>
    /// Inclusive at both ends, and the limits may come in either order, so isbetween(5, 10, 0) is
    /// true. There is no wrap at 360.
    /// </summary>
    public static bool isbetween(double val, double lim1, double lim2)
    {
        if (lim1 <= lim2)
        {
            if (val < lim1)
                return false;
            if (val > lim2)
                return false;
            return true;
        }
        if (val < lim2)
            return false;
        if (val > lim1)
            return false;
        return true;
    }





    /// <summary>
    /// Get an attribute assumed to be a list of value, value, ... value
    /// each of which is also a list of name, integer
    /// </summary>
    /// <param name="svalue"></param>
    /// <param name="attribname"></param>
    /// <returns></returns>
    public static List<StringIntPair> getValuesFromStringStringIntPairs(String svalue, String attribname)
    {
        // Format is "name,int; name,int", so "a,1; b,2" gives (a,1) and (b,2). Entries without a
        // comma are skipped, fields after the second are ignored, and an unparsable number becomes
        // 0. svalue must not be null.
        List<StringIntPair> pairs = new List<StringIntPair>();
        if (svalue.Length > 0)
        {
            char[] semicolon = new char[] { ';' };
            char[] comma = new char[] { ',' };
            String[] valuestring = svalue.Split(semicolon);  // this is a list of pairs
            for (int i = 0; i < valuestring.Length; i++)
            {
                valuestring[i] = valuestring[i].Trim();  // remove leading and trailing spaces
                String[] pair = valuestring[i].Split(comma); // This is a pair
                if (pair.Length < 2)
                {
                    continue;
                }

                String sval1 = pair[0].Trim();
                int ival2 = 0;
                UtilitiesNumber.TryToParseInt(pair[1], out ival2);

                StringIntPair sp = new StringIntPair(sval1, ival2);

                pairs.Add(sp);
            }
        }

        return pairs;
    }



    /// <summary>
    /// Get an attribute assumed to be a list of triplets
    /// </summary>
    /// <param name="svalue"></param>
    /// <param name="attribname"></param>
    /// <returns></returns>
    public static List<DoubleTriplet> getValuesFromStringDoubleTriplets(String svalue, String attribname)
    {
        // Triplets are comma-separated and their parts whitespace-separated, so "1 2 3, 4 5 6"
        // gives two triplets. A triplet with fewer than three parts is skipped, a fourth part is
        // ignored, and unparsable parts become 0.
        List<DoubleTriplet> ValuesList = new List<DoubleTriplet>();
        if (svalue.Length > 0)
        {
            char[] comma = new char[] { ',' };
            String[] values = svalue.Split(comma);  // this is a list of triplets
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = values[i].Trim();  // remove leading and trailing spaces

                String[] spaceregex = System.Text.RegularExpressions.Regex.Split(values[i], @"\s+");
                if (spaceregex.Length < 3)
                {
                    continue;
                }

                double sval1 = 0d;
                double sval2 = 0d;
                double sval3 = 0d;

                UtilitiesNumber.TryToParseDouble(spaceregex[0], out sval1);
                UtilitiesNumber.TryToParseDouble(spaceregex[1], out sval2);
                UtilitiesNumber.TryToParseDouble(spaceregex[2], out sval3);

                DoubleTriplet triplet = new DoubleTriplet(sval1, sval2, sval3);

                ValuesList.Add(triplet);
            }
        }

        return ValuesList;
    }

    /// <summary>
    /// Get an attribute assumed to be a single triplet  (But the attribute must be parsed by the calling routine.)
    /// This is Used for Exclude1_NPC_Region_LatMinLatMaxLonmin  Oct 20, 2017
    /// </summary>
    /// <param name="svalue"></param>
    /// <param name="attribname"></param>
    /// <returns></returns>
    public static double[] getValuesFromStringDoubleTriplet(String svalue, String attribname)
    {
        double[] vals = new double[3];

        // This needs at least three tokens or the indexing below throws. The input is not trimmed,
        // so leading whitespace gives an empty first token, read as 0, which shifts the rest.
        String[] spaceregex = System.Text.RegularExpressions.Regex.Split(svalue, @"\s+");

        double sval1 = 0d;
        double sval2 = 0d;
        double sval3 = 0d;

        UtilitiesNumber.TryToParseDouble(spaceregex[0], out sval1);
        UtilitiesNumber.TryToParseDouble(spaceregex[1], out sval2);
        UtilitiesNumber.TryToParseDouble(spaceregex[2], out sval3);

        vals[0] = sval1;
        vals[1] = sval2;
        vals[2] = sval3;

        return vals;
    }

    public static bool getDefaultOrAttributeBoolean(XmlElement element, string attribname, bool bdefault)
    {
        string attribstring;
        bool bval = bdefault;

        attribstring = ScenarioLoader.getAttribString(element, attribname);

        // Only the exact lower-case strings change the result. "True", "1" or anything else keeps
        // the default.
        if (attribstring.Equals("true"))
        {
            bval = true;
        }
        else if (attribstring.Equals("false"))
        {
            bval = false;
        }

        return bval;
    }

    public static double getDefaultOrAttributeDouble(XmlElement element, string attribname, double ddefault)
    {
        string attribstring;
        double dval = ddefault;

        attribstring = ScenarioLoader.getAttribString(element, attribname);

        // Only a missing or empty attribute keeps the default. A present but unparsable value
        // gives 0, because the parse overwrites dval.
        if (!string.IsNullOrEmpty(attribstring))
        {
            UtilitiesNumber.TryToParseDouble(attribstring, out dval);
            return dval;
        }
        return dval;
    }

    public static int getDefaultOrAttributeInt(XmlElement element, string attribname, int idefault)
    {
        string attribstring;
        int ival = idefault;

        attribstring = ScenarioLoader.getAttribString(element, attribname);

        // As in the double version, an unparsable value gives 0, not idefault.
        if (!string.IsNullOrEmpty(attribstring))
        {
            UtilitiesNumber.TryToParseInt(attribstring, out ival);
            return ival;
        }
        return ival;
    }

    public static double[] getDoublesFromStringSpacesSeparated(String str)
    {
        // The input is not trimmed, so " 1 2 " splits into four tokens and returns 0, 1, 2, 0.
        String[] spaceregex = System.Text.RegularExpressions.Regex.Split(str, @"\s+");

        int narray = spaceregex.Length;

        double[] doubvals = new double[narray];

        for (int i = 0; i < narray; i++)
        {
            double sval = 0d;
            UtilitiesNumber.TryToParseDouble(spaceregex[i], out sval);
            doubvals[i] = sval;
        }

        return doubvals;
    }

    /// <summary>
    /// Format is three integer dimensions, then the values, where a token "nZ" stands for n zeros.
    /// "2 2 1 1.5 3Z" gives 2, 2, 1, 1.5, 0, 0, 0. At least three tokens are needed.
    /// </summary>
    public static double[] getDoublesFromStringSpacesSeparatedZeroCounted(String strin)
    {
        String str = strin.Trim();

        String[] spaceregex = System.Text.RegularExpressions.Regex.Split(str, @"\s+");

        int ndim1 = 0; int ndim2 = 0; int ndim3 = 0;

        UtilitiesNumber.TryToParseInt(spaceregex[0], out ndim1);
        UtilitiesNumber.TryToParseInt(spaceregex[1], out ndim2);
        UtilitiesNumber.TryToParseInt(spaceregex[2], out ndim3);

        int ntokens = spaceregex.Length;
        // three dims + the dims explicitly given
        int narray = ndim1 * ndim2 * ndim3 + 3;
        // The size is the product of the dimensions plus the three header slots, so 2 2 1 gives 7.
        // Slots the text does not reach keep -99.
        double[] doubvals = new double[narray];

        for (int i = 0; i < narray; i++)
        {
            doubvals[i] = -99;
        }

        // first three doubles are the dims
        doubvals[0] = ndim1;
        doubvals[1] = ndim2;
        doubvals[2] = ndim3;

        int pd = 3;
        for (int i = 3; i < ntokens; i++)
        {
            string token = spaceregex[i];
            // parse 0Z into doubvals
            if (token.Contains("Z"))
            {
                // Every Z is removed before parsing, so "3Z" adds three zeros and a bare "Z" adds
                // none.
                string s = token.Replace("Z", string.Empty);

                int zcount = 0;

                UtilitiesNumber.TryToParseInt(s, out zcount);
                for (int j = 0; j < zcount; j++)
                {
                    if (pd < 0)
                    {
                        ScenarioControlScript.DebugPrintLn("Error - pd is negative: " + pd);
                    }
                    // This is reached when the text holds more values than the dimensions allow,
                    // and an IndexOutOfRangeException follows.
                    if (pd > (narray - 1))
                    {
                        ScenarioControlScript.DebugPrintLn("Error - array size = " + narray + " but pd = " + pd);
                        ScenarioControlScript.DebugPrintLn("ntokens = " + ntokens + " and i = " + i + " token = " + token);
                        for (int ip = (narray - 20); ip < narray; ip++)
                        {
                            ScenarioControlScript.DebugPrintLn("doubles[" + ip + "] = " + doubvals[ip]);
                        }
                    }
                    doubvals[pd] = 0d;
                    pd++;
                }
            }
            else
            {
                double ddval = 0d;
                UtilitiesNumber.TryToParseDouble(token, out ddval);
                doubvals[pd] = ddval;
                pd++;
            }
        }

        return doubvals;
    }

    public static double[] getValuesArrayFromStringDoubles(string svalue, string attribname)
    {
        List<double> results = getValuesFromStringDoublesSpaceSeparated(svalue, attribname);
        int narray = results.Count;

        // A null or empty svalue gives a zero-length array.
        double[] doubArray = new double[narray];
        for (int i = 0; i < narray; i++)
        {
            doubArray[i] = results[i];
        }
        return doubArray;
    }

    public static List<double> getValuesFromStringDoublesSpaceSeparated(string svalue, string attribname)
    {
        List<double> results = new List<double>();
        if (!string.IsNullOrEmpty(svalue))
        {

            // The input is not trimmed, so leading or trailing whitespace yields empty tokens that
            // become 0 entries.
            string[] spaceregex = System.Text.RegularExpressions.Regex.Split(svalue, @"\s+");

            for (int i = 0; i < spaceregex.Length; i++)
            {
                spaceregex[i] = spaceregex[i].Trim();  // remove leading and trailing spaces

                double result2 = 0.0d;
                UtilitiesNumber.TryToParseDouble(spaceregex[i], out result2);
                results.Add(result2);
            }
        }

        return results;
    }




    /// <summary>
    /// Returns null if the file is missing or cannot be read, so callers must check.
    /// </summary>
    public static double[,,] loadArrayFromText(String filename)
    {

        if (!System.IO.File.Exists(filename))
        {
            ScenarioControlScript.DebugPrintLn("Error: Array text file does not exist: " + filename);
            return null;
        }

        String fcontents = String.Empty;
        try
        {

            StreamReader arrayreader = new StreamReader(filename);
            fcontents = arrayreader.ReadToEnd();
            arrayreader.Close();

        }
        catch (Exception e)
        {
            ScenarioControlScript.DebugNodePrintLn("Error in reading scenario array text file: " + e.Message);
            return null;
        }

        double[,,] obs = loadArray3DFromString(fcontents);

        return obs;
    }

    /// <summary>
    /// This method assumes every element is written out and we know it.
    /// This is for loading the terrain grid data, and since it always is resized back in Unity,
    /// it won't have the blend edges.
    /// This method is designed to be simple as possible instead of using XmlDocument, etc.
    /// A lot of this came from a basic Unity/Mono, no XML processing thing I built in the past.
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static double[,,] loadArray3DFromString(string str)
    {

        // The header gives the dimensions, and values follow in row-major order with k fastest.
        // For 2 2 1, doubles[3] fills [0,0,0], doubles[4] fills [0,1,0], and doubles[5] fills
        // [1,0,0].
        double[] doubles = getDoublesFromStringSpacesSeparatedZeroCounted(str);

        int ndim1 = (int)doubles[0];
        int ndim2 = (int)doubles[1];
        int ndim3 = (int)doubles[2];

        int pd = 3;

        double[,,] doubs3 = new double[ndim1, ndim2, ndim3];

        for (int i = 0; i < ndim1; i++)
        {
            for (int j = 0; j < ndim2; j++)
            {
                for (int k = 0; k < ndim3; k++)
                {
                    doubs3[i, j, k] = doubles[pd];
                    pd++;
                }
            }
        }


        return doubs3;
    }


    public static double[,,] loadArrayFromZip(String filename)
    {
        if (!System.IO.File.Exists(filename))
        {
            ScenarioControlScript.DebugPrintLn("Zip file does not exist: " + filename);
            return null;
        }
        else
        {
            ScenarioControlScript.DebugPrintLn("File does exist: " + filename);
            return null;
        }
    }

    public static double[,,] loadArrayFromZipOld(String filename)
    {
        if (!System.IO.File.Exists(filename))
        {
            ScenarioControlScript.DebugPrintLn("File does not exist: " + filename);
            return null;
        }
        else
        {
            ScenarioControlScript.DebugPrintLn("File does exist: " + filename);
        }

        return null;
    }

    public static double[,] loadArrayD2D(String filename)
    {
        ScenarioControlScript.DebugPrintLn("Inside Utilities::loadArrayD2D");

        {
            ScenarioControlScript.DebugPrintLn("not reading from server");
        }

        ScenarioControlScript.DebugPrintLn("Done Utilities::loadArrayD2D");
        return null;
    }



}
