/*
 * Formats scene-graph node records as one text line each; printTable joins a list of them between
 * a header and footer, writes the text to SG.txt and returns it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class SGNode
{
    public int m_id;
    public String m_nodetype;
    public int m_parent;
    public GameObject m_pnode;
    

    public SGNode(int id, String nodetype, int parent, GameObject pnode)
    {
        this.m_id = id;
        m_nodetype = nodetype;
        m_parent = parent;
        m_pnode = pnode;
    }

    public string printString() {
        // For id 3, type "mesh" and parent 0 this yields <sgnode id="3" nodetype="mesh"
        // parent="0"/> and a newline.
        string sg = "<sgnode id=\"" + m_id + "\" nodetype=\"" + m_nodetype
            + "\" parent=\"" + m_parent + "\"/>\n";
        return sg;
    }

    public static string printTable(List<SGNode> table) {
        string result = "SGNode Table\n============\n";

        for (int i = 0; i < table.Count; i++)
        {
            result += table[i].printString();
        }

        result += "   ====================\n";

        // The relative path resolves against the working directory, and this StreamWriter
        // constructor replaces any existing file.
        StreamWriter stream = new StreamWriter("SG.txt"); //write to this file
        stream.WriteLine(result);
        stream.Close();

        return result;
    }
}
