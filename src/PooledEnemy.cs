/*
 * Tells the spawner through OnReturnToPool whenever this enemy is disabled, including by
 * destruction.
 */
using System;
using UnityEngine;



public class PooledEnemy : MonoBehaviour
{
    public Action OnReturnToPool;

    private void OnDisable()
    {
        OnReturnToPool?.Invoke();
    }
}
