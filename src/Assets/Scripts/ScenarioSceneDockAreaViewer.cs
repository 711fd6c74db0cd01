/// <summary>
/// Describes one dock area as a polygon in UTM coordinates, with a flag marking it as half-tide.
/// isInside first rejects points outside the stored bounding box. It then counts ray crossings
/// against the vertex arrays, which must hold at least m_nvert entries.
/// </summary>
public class ScenarioSceneDockAreaViewer {

    public bool m_ishalftide;
    public double m_minx;
    public double m_maxx;
    public double m_miny;
    public double m_maxy;
    public double[] m_vertx;
    public double[] m_verty;
    public int m_nvert;

    public ScenarioSceneDockAreaViewer() {
    }

    public bool isInside(double UTMx, double UTMy) {
        if (UTMy < m_miny) { return false; } 
        if (UTMy > m_maxy) { return false; }
        if (UTMx < m_minx) { return false; }
        if (UTMx > m_maxx) { return false; }

        bool inside = false;
        int i, j;
        for (i = 0, j = m_nvert - 1; i < m_nvert; j = i++) {
            if (((m_verty[i] > UTMy) != (m_verty[j] > UTMy)) &&
                (UTMx < (m_vertx[j] - m_vertx[i]) * (UTMy - m_verty[i]) / (m_verty[j] - m_verty[i]) + m_vertx[i])) {
                inside = !inside;
            }
        }
        return inside;
    }
}
