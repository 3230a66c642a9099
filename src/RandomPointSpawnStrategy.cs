using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns at one of its spawn points, picked at random each time.
/// </summary>
public class RandomPointSpawnStrategy : SpawnStrategy
{
    public List<Transform> spawnPoints = new List<Transform>();

    public override void Initialize()
    {
    }

    public override (Vector3 position, Quaternion rotation) GetSpawnPoint()
    {
        // The int overload excludes the upper bound, so every index is valid.
        Transform point = spawnPoints[Random.Range(0, spawnPoints.Count)];
        return (point.position, point.rotation);
    }

    public override IEnumerable<Vector3> GetDebugPoints()
    {
        foreach (Transform point in spawnPoints)
        {
            yield return point.position;
        }
    }
}
