/// <summary>
/// Holds one node's values within a keyframe and prints them as a node element with space-separated
/// doubles.
/// </summary>
public class KeyFrameNode {

	public int m_id;
	public string m_type;
	public double[] m_doubles;
	public int m_action;

	public string printString(){
		string doubles = string.Join(" ", m_doubles);
		return "\t\t\t<node id=\"" + m_id + "\" type=\"" + m_type + "\" doubles=\"" + doubles + "\"/>\n";
	}
}
