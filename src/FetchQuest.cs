/*
 * Quest data class whose name, description, objective and hint are copied from Constants.Quests at
 * the quest number. FinishQuest always reports success. The two lookups map between a quest object
 * and its required object through the _questObjects pair list.
 */
using System;
using UnityEngine;

[Serializable]
public class FetchQuest : Quest
{
    public string _description;
    public string _objective;
    public string _hint;


    public override bool FinishQuest()
    {
        return true;
    }

    public override string GetDescription()
    {
        return _description;
    }

    public override string GetObjective()
    {
        return _objective;
    }

    /// <summary>
    /// The number is used both as the index into Constants.Quests and as questNumber.
    /// </summary>
    public FetchQuest(int number)
    {
        _name = Constants.Quests[number].Name;
        _description = Constants.Quests[number].Description;
        _objective = Constants.Quests[number].Objective;
        _hint = Constants.Quests[number].Hint;
        questNumber = number;
    }

    public override GameObject GetQuestObjectForRequired(GameObject _reqObj)
    {
        // Find returns the first pair whose required object matches, and that pair's quest object
        // is returned.
        return this._questObjects._questObjects.Find(p => p._requiredObject == _reqObj)._questObject;
    }

    public override GameObject GetRequiredObjectForQuest(GameObject _questObj)
    {
        // Reverse of the lookup above: the first pair holding this quest object supplies the
        // required object.
        return this._questObjects._questObjects.Find(p => p._questObject == _questObj)._requiredObject;
    }
}
