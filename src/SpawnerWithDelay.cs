/*
 * At start hides the assigned object if it is active, then reactivates it from a coroutine after a
 * random delay of 30 to 60 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpawnerWithDelay : MonoBehaviour
{
    public GameObject spawnObject;
    // Use this for initialization
    void Start()
    {
        Spawn(UnityEngine.Random.Range(30f, 60f));
    }

    void Spawn(float time)
    {
        StartCoroutine(SpawnObject(time));
    }
    IEnumerator SpawnObject(float delay)
    {
        if (spawnObject.activeInHierarchy)
        {
            spawnObject.SetActive(false);
        }

        yield return new WaitForSeconds(delay);
        spawnObject.SetActive(true);
    }
}
