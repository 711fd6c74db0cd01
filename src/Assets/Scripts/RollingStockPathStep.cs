/// <summary>
/// Pairs a time in seconds with a state vector for one path step.
/// </summary>
public class RollingStockPathStep {
    private double m_tsecs;
    private double[] m_statev;

    public RollingStockPathStep(double tsecs, double[] statev) { 
        m_tsecs = tsecs;
        m_statev = statev;
    }
}
