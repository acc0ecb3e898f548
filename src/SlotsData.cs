/*
 * Serializable root of the saved inventory: an ordered list of slots.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class SlotsData
{
    public List<Slot> _slots;

    public SlotsData()
    {
        _slots = new List<Slot>();
    }
}
