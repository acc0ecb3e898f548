/*
 * Owns the quest list and the active quest, one instance at a time. Awake builds one FetchQuest
 * per Constants.Quests entry, giving each the scene objects at the same index, and saves chapter 1
 * when no chapter is saved. Quests run in number order: FinishQuest starts the next one, but the
 * step from quest 4 to 5 saves chapter 2 and goes through InitQuestStart, which in chapter 2 waits
 * for the chapter panel's callback. Starting a quest saves CurrentQuest, changes music only when
 * the phase changes and shows the objective.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestController : MonoBehaviour
{
    public static QuestController Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Raised at the end of each StartQuest, after the objective text is set.
    /// </summary>
    public static event System.Action StartQuestEvent;

    /// <summary>
    /// Scene objects of each quest, by quest number.
    /// </summary>
    public List<QuestObjects> _questsObjects = new List<QuestObjects>();

    public List<FetchQuest> _questList = new List<FetchQuest>();
    public Quest _activeQuest;
    /// <summary>
    /// Starts as Menu, the enum default, which StartQuest never picks, so the first started quest
    /// always sets the music.
    /// </summary>
    private GameState _music;

    private void Awake()
    {
        if (Instance != null)
        {
            // Removes only this component, not its GameObject.
            Destroy(this);
            return;
        }
        Instance = this;

        if (!PlayerPrefs.HasKey("currentChapter"))
        {
            PlayerPrefs.SetInt("currentChapter", 1);
        }
        InitPoints();

        // A missing or null entry in _questsObjects leaves that quest's _questObjects as
        // FetchQuest made it.
        _questList.Clear();
        for (int i = 0; i < Constants.Quests.Length; i++)
        {
            FetchQuest quest = new FetchQuest(i);
            if (i < _questsObjects.Count && _questsObjects[i] != null)
            {
                quest._questObjects = _questsObjects[i];
            }
            _questList.Add(quest);
        }
        _activeQuest = null;
    }

    private void Start()
    {
        // The tutorial hints are done already, so nothing else starts the quests.
        if (PlayerPrefs.GetInt("Tutorial") == 2)
        {
            InitQuestStart();
        }
    }

    public void StartQuest(Quest quest, bool show)
    {
        _activeQuest = quest;
        // Saved so InitQuestStart can resume this quest later.
        PlayerPrefs.SetInt("CurrentQuest", quest.questNumber);
        // Quests 6-9 of the night are inside the house.
        GameState music = PlayerPrefs.GetInt("currentChapter") != 2 ? GameState.Day : quest.questNumber > 5 ? GameState.HouseNight : GameState.Night;
        // Example: in chapter 2 quest 5 gives Night and quest 6 HouseNight, so the music changes
        // between them; in chapter 1 every quest gives Day.
        if (music != _music)
        {
            _music = music;
            AudioController.Instance.SetMusic(music);
        }
        UIElementsController.Instance._taskText.text = quest.GetObjective();
        if (show)
        {
            UIElementsController.Instance.ShowPopup(quest.GetObjective());
        }
        StartQuestEvent?.Invoke();
    }

    public void FinishQuest(bool show)
    {
        // With no active quest, as right after Awake, nothing finishes.
        if (_activeQuest == null) return;

        _activeQuest.FinishQuest();
        int next = _activeQuest.questNumber + 1;
        // After the last quest (9, with ten entries) nothing new starts and _activeQuest stays the
        // finished quest.
        if (next >= _questList.Count) return;

        if (next == 5)
        {
            // The first chapter ends: the night starts with the next quest.
            PlayerPrefs.SetInt("currentChapter", 2);
            PlayerPrefs.SetInt("CurrentQuest", next);
            // Chapter is now 2, so the chapter panel opens and quest 5 starts only from its
            // callback, always with its popup whatever show was.
            InitQuestStart();
            return;
        }
        StartQuest(_questList[next], show);
    }

    public void InitQuestStart()
    {
        // A missing CurrentQuest key reads as 0, the first quest.
        int quest = PlayerPrefs.GetInt("CurrentQuest");
        // Skips when the saved quest is already active, so a repeated call neither restarts it nor
        // reopens the panel.
        if (_activeQuest != null && _activeQuest.questNumber == quest) return;
        if (PlayerPrefs.GetInt("currentChapter") == 2)
        {
            // The lambda captures quest as read now; the chapter argument is not used.
            UIElementsController.Instance.EnableChapterChangePanel(true, true, chapter => StartChapter(quest));
        }
        else
        {
            StartChapter(quest);
        }
    }

    private void StartChapter(int quest)
    {
        // Refreshes the scene's EnemyPoints, if any, before the quest starts.
        InitPoints();
        StartQuest(_questList[quest], true);
    }

    private void InitPoints()
    {
        EnemyPoints enemyPoints = FindObjectOfType<EnemyPoints>();
        if (enemyPoints)
        {
            enemyPoints.InitPointList();
        }
    }
}
