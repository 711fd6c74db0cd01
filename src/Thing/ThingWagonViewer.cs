/*
 * Declares only a constructor, which passes every argument unchanged to the
 * ThingRollingStockViewer base constructor.
 */
using System;

public class ThingWagonViewer : ThingRollingStockViewer
{
    public ThingWagonViewer(int thingID, String name, String type,
        bool ismanualcontrol,
        int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S,
        Scenario scenario)
        : base(thingID, name, type, ismanualcontrol,
        nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, scenario)
    {}
}
