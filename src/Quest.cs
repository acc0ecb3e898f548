/*
 * Base of a quest: its name, number and scene objects, with abstract members to finish it, give
 * its texts and pair quest objects with required objects.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class Quest
{
    public string _name;
    public int questNumber;
    public QuestObjects _questObjects = new QuestObjects();

    public abstract bool FinishQuest();

    public abstract string GetDescription();

    public abstract string GetObjective();

    public abstract GameObject GetQuestObjectForRequired(GameObject _reqObj);

    public abstract GameObject GetRequiredObjectForQuest(GameObject _questObj);
}
