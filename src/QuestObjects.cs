using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene objects of one quest.
/// </summary>
[Serializable]
public class QuestObjects
{
    public List<QuestObject> _questObjects = new List<QuestObject>();
}

[Serializable]
public class QuestObject
{
    public GameObject _questObject;
    public GameObject _requiredObject;
}
