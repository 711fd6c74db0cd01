/*
 * Represents a sea-state thing with no node rows (all three passed as -1) and prints it as a thing
 * element, with the tide's own printString output nested between the opening and closing tags.
 */
using System;
using UnityEngine;

public class ThingSeastateViewer : Thing {
	
	/// <summary>
	/// Must be assigned before printString is called, since printString dereferences it.
	/// </summary>
	public SeastateTideViewer m_tide;

	// ********************************************
	// constructors
	// ********************************************

	public ThingSeastateViewer(int thingID, String name, string type, bool ismanualcontrol, Scenario scenario)
		: base(thingID, name, type, ismanualcontrol, -1, -1, -1, scenario) {
	}

	// ********************************************
	// public methods
	// ********************************************


	/** return a printable string*/
	public override string printString() {
		string sb = "      <thing id=\"" + m_thingID + "\" name=\"" + m_name + "\" type=\"" + m_type + "\">\n";
		sb += m_tide.printString();
		sb += "      </thing>\n";
		return sb;
	}

	
}
