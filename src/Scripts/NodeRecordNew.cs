/*
 * Describes one scene-graph node: its type string, the thing and model it belongs to, its parent
 * and its links to nodes it drives or co-drives with.
 */
using System.Collections.Generic;

// ------------------------------------------------------
//
// NodeRecordNew - one node of the scene graph
//
// ------------------------------------------------------
public class NodeRecordNew
{
	public int m_id;
	public string m_nodetype;
	public string m_thingname;
	public string m_modelname;
	public bool m_ismanualnode;
	/// <summary>
	/// Holds a node id until NodeTable.preProcess turns it into a row index.
	/// </summary>
	public int m_parent;
	/// <summary>
	/// Defaults to true and is applied to the node's GameObject through SetActive.
	/// </summary>
	public bool m_isactive = true;
	public bool m_haspathsteps;

	public bool m_isdriver;
	public bool m_isdriven;
	public bool m_hascodrivers;
	public List<int> m_drivennodeids = new List<int>();
	public List<int> m_codrivernodeids = new List<int>();
	public int[] m_drivennodes;
	public int[] m_codrivernodes;
	public string m_drivenfunctiontype;
	public double[] m_drivenparameters;

	public NodeRecordNew(int id, string type, string thingname, string modelname, bool ismanualnode, int parent)
	{
		m_id = id;
		m_nodetype = type;
		m_thingname = thingname;
		m_modelname = modelname;
		m_ismanualnode = ismanualnode;
		m_parent = parent;
	}
}
