/// <summary>
/// Holds one item's name and found flag; the two-argument constructor also marks it collectable and
/// stores its number.
/// </summary>
[System.Serializable]
public class Slot
{
    public string _name;

    public bool _isFinded = false;

    public bool isCollectable = false;

    public int CollectableNumber;

    /// <summary>
    /// Plain items keep isCollectable false and CollectableNumber at its default of zero.
    /// </summary>
    public Slot(string name)
    {
        _name = name;
    }

    public Slot(string name, int collectableNumber)
    {
        _name = name;
        CollectableNumber = collectableNumber;
        isCollectable = true;
    }
}
