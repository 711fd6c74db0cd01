/*
 * Each helper always assigns its out parameter; float and double text is read with the invariant
 * culture, so a dot is the decimal separator on any machine, while integers use the current
 * culture.
 */
using System;
using System.Globalization;



/// <summary>
/// Parses numbers, giving 0 when parsing fails.
/// </summary>
public class UtilitiesNumber
{
    public UtilitiesNumber()
    {
    }

    public static void TryToParseInt(String value, out int ivalue)
    {
        int ival;
        // Null, empty or out-of-range text returns false here, so callers get 0 and cannot tell it
        // from a parsed "0".
        bool success = int.TryParse(value, out ival);
        if (success)
            ivalue = ival;
        else
            ivalue = 0;
    }

    public static void TryToParseFloat(String value, out float fvalue)
    {
        float fval;
        // NumberStyles.Float allows a sign, a decimal point and an exponent but no thousands
        // separator, so "1,5" fails and yields 0.
        bool success = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out fval);
        if (success)
            fvalue = fval;
        else
            fvalue = 0f;
    }

    public static void TryToParseDouble(String value, out double dvalue)
    {
        double dval;
        bool success = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out dval);
        if (success)
            dvalue = dval;
        else
            dvalue = 0d;
    }
}
