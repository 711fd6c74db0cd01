/// <summary>
/// Groups three doubles in public fields; the second constructor copies another triplet's values
/// field by field.
/// </summary>
public class DoubleTriplet
{
    public double d0;
    public double d1;
    public double d2;
    public DoubleTriplet(double val0, double val1, double val2)
    {
        d0 = val0;
        d1 = val1;
        d2 = val2;
    }
    public DoubleTriplet(DoubleTriplet dt)
    {
        d0 = dt.d0;
        d1 = dt.d1;
        d2 = dt.d2;
    }
}
