/*
 * Shared game data: the text of each quest, a clip lookup, inventory and magazine limits, and shop
 * prices. Quests is indexed by quest number, so its order sets the story order and its Length is
 * how many quests QuestController builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Constants
{
    /// <summary>
    /// Serializable so Unity can show and save it in the inspector.
    /// </summary>
    [Serializable]
    public struct QuestInfo
    {
        public string Name;
        public string Description;
        public string Objective;
        public string Hint;

        public QuestInfo(string name, string description, string objective, string hint)
        {
            Name = name;
            Description = description;
            Objective = objective;
            Hint = hint;
        }
    }

    /// <summary>
    /// Starts empty; reading a Clips key that was never added through the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<Clips, AudioClip> AudioClips = new Dictionary<Clips, AudioClip>();

    /// <summary>
    /// Index is the quest number: QuestController makes one FetchQuest per entry, entries 0 to 4
    /// are chapter 1 (day) and 5 on are chapter 2, where numbers above 5 use the house music.
    /// </summary>
    public static readonly QuestInfo[] Quests =
    {
        new QuestInfo("The Gate", "The gate to the neighbor's yard is locked.",
            "Try the lock on the gate", "Look at the gate lock and press the lock button."),
        new QuestInfo("The Fence", "There is another way into the yard: over the fence.",
            "Get over the fence", "Carry the glowing box to the fence and climb on it."),
        new QuestInfo("The Yard", "You are in the neighbor's yard. Look around, quietly.",
            "Explore the yard", "Go on towards the grate by the house."),
        new QuestInfo("Escape", "The neighbor has seen you!",
            "Open the gate bolt and run", "Look at the bolt on the gate and press the lock button."),
        new QuestInfo("Home", "You got away. Time to go home.",
            "Go back home", "Walk up to your front door and press the door button."),
        new QuestInfo("Night", "Night has come. The neighbor's house is waiting.",
            "Get into the neighbor's house", "Break a window with a thrown object and climb in."),
        new QuestInfo("Monitors", "Somewhere in the house is a room full of monitors.",
            "Find the monitor room", "Locked doors need their keys; the electric lock needs a shock."),
        new QuestInfo("Blue Card", "A blue key card is kept behind a code lock.",
            "Take the blue key card", "The code is on the smartphone."),
        new QuestInfo("Green Card", "A green key card is hidden in the house.",
            "Take the green key card", "Look for the glowing card."),
        new QuestInfo("Valve", "The last thing you need is the valve.",
            "Take the valve", "Look for the glowing valve.")
    };

    public const int InventoryLimit = 5;

    public const int BlasterMagazine = 5;
    public const int ShockerMagazine = 5;

    /// <summary>
    /// Apples given per purchased pack; MyPurchaseEvents stops early once the inventory refuses
    /// one.
    /// </summary>
    public const int ApplesPack = 10;

    // Shop items: 0 Battery, 1 StickyGun, 2 StickyBullet, 3 SoundTrap.
    public static readonly int[] ItemsPrice = { 2, 5, 1, 3 };
    /// <summary>
    /// Lines up with ItemsPrice by index, so both arrays must keep the same order and length;
    /// StickyGun, index 1, costs 5.
    /// </summary>
    public static readonly string[] ItemNames = { "Battery", "StickyGun", "StickyBullet", "SoundTrap" };
}
