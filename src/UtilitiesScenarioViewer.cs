/*
 * Keeps a shared registry of Walschaerts reverser tables keyed by name, plus a shortcut field that
 * holds the table when exactly one is registered.
 */
using System;
using System.Collections;
using System.Resources;

/// <summary>
/// Summary description for Utilities.
/// </summary>
public class UtilitiesScenarioViewer
{
	public UtilitiesScenarioViewer()
	{
	}

	public static Hashtable m_walschaertsreverserT_RZs = new Hashtable();
	public static WalschaertsReverserT_RZ m_walschaertsreverserT_RZ = null;

	public static void clearWalschaertsReverserT_RZ()
	{
		m_walschaertsreverserT_RZs.Clear();
		m_walschaertsreverserT_RZ = null;
	}

	public static WalschaertsReverserT_RZ getWalschaertsReverserT_RZ( String s )
	{
		// The shortcut takes priority over the key: with one table registered, any name returns
		// it. Otherwise the table is looked up by name, and a missing name yields null.
		WalschaertsReverserT_RZ w = m_walschaertsreverserT_RZ;
		if (w == null) {
			w = (WalschaertsReverserT_RZ)m_walschaertsreverserT_RZs [s];
		}

		return w;
	}

	public static void addWalschaertsReverserT_RZ(string s, double[, ,] w, int length0, int length1, int length2, double[] v)
	{
		WalschaertsReverserT_RZ u = new WalschaertsReverserT_RZ ();
		u.m_table = w;
		u.m_tablelength0 = length0;
		u.m_tablelength1 = length1;
		u.m_tablelength2 = length2;
		u.m_revangles = v;

		// Hashtable.Add throws on a duplicate name. After the first add the shortcut holds that
		// table; any later add clears it, so lookups then go by key.
		m_walschaertsreverserT_RZs.Add (s, u);
		if (m_walschaertsreverserT_RZs.Count == 1) {
			m_walschaertsreverserT_RZ = u;
		} else {
			m_walschaertsreverserT_RZ = null;
		}
	}
}

public class WalschaertsReverserT_RZ
{
	public double[, ,] m_table;
	public int m_tablelength0;
	public int m_tablelength1;
	public int m_tablelength2;
	public double[] m_revangles;
}

public class WalschaertsTableNamed
{
	public String m_name;
	public double[, ,] m_walschaertsreversertable = null;
	public int m_tablelength0 = 0;
	public int m_tablelength1 = 0;
	public int m_tablelength2 = 0;
	public double[] m_reverserangles;

	public WalschaertsTableNamed()
	{

	}
}
