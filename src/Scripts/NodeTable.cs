/*
 * Keeps the node records in file order. preProcess, which must run once, rewrites parent, driven
 * and co-driver ids as positions in m_noderecords, so other code can index the list directly; a
 * second call would read those rows as ids.
 */
using System.Collections.Generic;

// ------------------------------------------------------
//
// NodeTable - the node records of a scenario, indexed by row
//
// ------------------------------------------------------
public class NodeTable
{
	public List<NodeRecordNew> m_noderecords;

	public NodeTable()
	{
		m_noderecords = new List<NodeRecordNew>();
	}

	// ------------------
	// the file names nodes by id: turn the parent, driven and co-driver ids into rows
	// ------------------
	public void preProcess()
	{
		Dictionary<int, int> rows = new Dictionary<int, int>();
		for (int i = 0; i < m_noderecords.Count; i++) {
			// TryAdd keeps the first row for a duplicate id: ids 10, 20, 10 map 10 to row 0.
			rows.TryAdd(m_noderecords[i].m_id, i);
		}
		for (int i = 0; i < m_noderecords.Count; i++) {
			NodeRecordNew nr = m_noderecords[i];
			// An id with no record, such as -1, is left as it is, so buildSceneGraph attaches that
			// node to the root.
			if (rows.ContainsKey(nr.m_parent)) {
				nr.m_parent = rows[nr.m_parent];
			}
			// The arrays are rewritten in place, while the id lists are left unchanged.
			idsToRows(nr.m_drivennodes, rows);
			idsToRows(nr.m_codrivernodes, rows);
		}
	}

	private static void idsToRows(int[] nodes, Dictionary<int, int> rows)
	{
		if (nodes == null) {
			return;
		}
		for (int i = 0; i < nodes.Length; i++) {
			if (rows.ContainsKey(nodes[i])) {
				nodes[i] = rows[nodes[i]];
			}
		}
	}

	public string printString()
	{
		string sstr = "   <nodetable>\n";

		for (int i = 0; i < m_noderecords.Count; i++) {
			NodeRecordNew nr = m_noderecords[i];
			sstr += "      <noderec id=\"" + nr.m_id + "\" type=\"" + nr.m_nodetype + "\" thingname=\"" + nr.m_thingname
				+ "\" modelname=\"" + nr.m_modelname + "\" parent=\"" + nr.m_parent + "\"/>\n";
		}
		sstr += "   </nodetable>\n";
		return sstr;
	}
}
