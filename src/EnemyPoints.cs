/*
 * Builds the shared static waypoint list in Awake from NavPoint-tagged transforms whose parent's
 * name equals the stored currentChapter number; EnemyController's patrol picks from it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class EnemyPoints : MonoBehaviour
{
    public List<Transform> _points;

    private static List<Transform> _pointsList;

    public static List<Transform> PointsList
    {
        get { return _pointsList; }
    }

    private void Awake() {
        InitPointList();
    }

    /// <summary>
    /// Инициализация квест-точек текущей главы
    /// </summary>
    public void InitPointList()
    {
        _pointsList = GameObject.FindGameObjectsWithTag("NavPoint").Select(p => p.transform).ToList();
        _pointsList = _pointsList.FindAll(p => p.parent.name == PlayerPrefs.GetInt("currentChapter").ToString());
        // The later OrderBy is the primary key and LINQ sorting is stable, so names sort by
        // length, then by text: "10", "2", "1" become "1", "2", "10".
        _pointsList = _pointsList.OrderBy(p => p.gameObject.name).OrderBy(p => p.gameObject.name.Length).ToList();
        Debug.Log(PlayerPrefs.GetInt("currentChapter").ToString());
        _points = PointsList;
    }

    private void Update() {
    }
}
