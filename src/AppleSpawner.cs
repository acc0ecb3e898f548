using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every SpawnInterval seconds, places one apple at a random child spawn point with a small offset,
/// unless SpawnLimit objects tagged Apple already exist.
/// </summary>
public class AppleSpawner : MonoBehaviour
{
    public GameObject ApplePrefab;
    private List<Transform> spawnPoints;
    public float SpawnInterval = 300;
    public float SpawnLimit = 5;
    private float lastSpawnTime;

    // Start is called before the first frame update
    void Start()
    {
        // GetComponentsInChildren returns this object's own Transform first, and Skip(1) drops it
        // so only children serve as spawn points.
        spawnPoints = gameObject.GetComponentsInChildren<Transform>().Skip(1).ToList();
        Debug.Log(spawnPoints.Count);
        lastSpawnTime = Time.time;

    }

    // Update is called once per frame
    void Update()
    {
        Timer();
    }
    
    private void Timer()
    {
        if ((Time.time - lastSpawnTime) > SpawnInterval)
        {
            // Reset before spawning, so an attempt skipped at the limit still waits a full
            // interval (300 seconds by default).
            lastSpawnTime = Time.time;
           
            SpawnApples();
        }
    }

    private void SpawnApples()
    {
        if(GameObject.FindGameObjectsWithTag("Apple").Length >= SpawnLimit) return;
        
        Vector3 posToSpawn = spawnPoints[Random.Range(0, spawnPoints.Count)].position;
        // Offsets x and z by up to half a unit each way, so apples from one point do not land
        // exactly on top of each other.
        posToSpawn = new Vector3(posToSpawn.x + Random.Range(-0.5f, 0.5f), posToSpawn.y, posToSpawn.z + Random.Range(-0.5f, 0.5f));
        Instantiate(ApplePrefab, posToSpawn, Quaternion.identity);
    }
}
