using System.Collections.Generic;

// ------------------------------------------------------
//
// ThingTable - a list of things
//
// ------------------------------------------------------
public class ThingTable
{
	public List<Thing> m_things;

	public ThingTable()
	{
		m_things = new List<Thing>();
	}

	public void addThing(Thing thing)
	{
		m_things.Add (thing);
	}

	/// <summary>
	/// Returns the first thing flagged for manual control; later flagged things are never returned,
	/// and null means none is flagged.
	/// </summary>
	public Thing getManuallyControlledThing()
	{
		for (int i = 0; i < m_things.Count; i++) {
			if (m_things[i].m_ismanualcontrol) {
				return m_things[i];
			}
		}
		return null;
	}

	// ------------------
	// get a thing with a given thingid, all have one by default if not set from xml
	// ------------------
	public Thing getThingWithID(int thingID)
	{
		// If IDs repeat, the earliest added thing wins; null when none matches.
		for (int i = 0; i < m_things.Count; i++) {
			if (m_things[i].m_thingID == thingID) {
				return m_things[i];
			}
		}
		return null;
	}

	public string printString()
	{
		string sstr = "   <thingtable>\n";

		for (int i = 0; i < m_things.Count; i++) {
			Thing t = m_things[i];
			sstr += t.printString();
		}
		sstr += "   </thingtable>\n";
		return sstr;
    }
}
