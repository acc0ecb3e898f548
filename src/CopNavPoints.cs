/*
 * On Awake collects this object's direct children, in hierarchy order, into a static list of cop
 * points; a later instance replaces the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CopNavPoints : MonoBehaviour
{
    public static List<Transform> copNavPoints;

    private void Awake()
    {
        copNavPoints = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            copNavPoints.Add(transform.GetChild(i));
        }
    }
}
