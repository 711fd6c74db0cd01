/// <summary>
/// Holds one funnel or chimney smoke position as a string.
/// </summary>
public class FunnelSmokePos {
    public string m_value;

    public FunnelSmokePos(string value) {
        m_value = value; 
    }
}
