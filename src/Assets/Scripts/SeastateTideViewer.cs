/// <summary>
/// Holds tide heights and durations, and writes them as one indented tide element line that ends
/// with a newline.
/// </summary>
public class SeastateTideViewer {
    public double m_hightideheight;
    public double m_lowtideheight;
    public int m_nhighsecs;
    public int m_nlowsecs;


    public SeastateTideViewer() {
    }

    public string printString() {
        string str = "         <tide hightideheight=\"" + m_hightideheight + "\" lowtideheight=\"" + m_lowtideheight
            + "\" nhighsecs=\"" + m_nhighsecs + "\" nlowsecs=\"" + m_nlowsecs + "\"/>\n";
        return str;
    }
}
