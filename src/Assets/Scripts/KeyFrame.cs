/*
 * Gathers keyframe nodes, copies them into a flat double table plus an action array, and writes
 * them out as a kf element. Call generateArrays after the last addNode, since the arrays are a
 * snapshot.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyFrame{
	
	public static int NUMDOUBLES = 5;
	
	//translate
	public static int TX = 0;
	public static int TY = 1;
	public static int TZ = 2;
	public static int ROT = 3;
	//scale
	public static int SX = 0;
	public static int SY = 1;
	public static int SZ = 2;
	public static int SPEED = 4;
	public static int HEADING = 3;
    public float m_visibility = 1000000;

    public int m_id;
	private List<KeyFrameNode> m_keyframenodes;
	public double[,] m_nodes;
	private int m_numnodes;
	private string[] m_nodetypes;
	public int[] m_pactions;

    public KeyFrame(int id) {
		m_id = id;
        m_keyframenodes = new List<KeyFrameNode>();
    }
	
	public void addNode(KeyFrameNode kfn){
		m_keyframenodes.Add(kfn);
	}
	
	
	
	public void generateArrays(){
		
		int size = m_keyframenodes.Count;
		// One row per node in addNode order; each node's m_doubles needs at least NUMDOUBLES
		// entries or the copy throws.
		m_nodes = new double[size,NUMDOUBLES];
		m_pactions = new int[size];
		
		for (int i = 0; i < size; i++){
			KeyFrameNode tmp = m_keyframenodes[i];
			for(int j = 0; j < NUMDOUBLES; j++){
				m_nodes[i,j] = tmp.m_doubles[j];
			}
			m_pactions[i] = tmp.m_action;
		}
	}
	
	public string printString(){
		string returnString = "\t\t<kf id=\""+m_id+"\" visibility=\""+m_visibility+"\">\n" ;
		int size = m_keyframenodes.Count;
        
		for (int i = 0; i < size; i++){
			// Child nodes appear in the order they were added.
			returnString += m_keyframenodes[i].printString();
		}

        return returnString+"\t\t</kf>\n";
	}
	
	void Start () {
		
	}
	
	void Update () {
	}
}
