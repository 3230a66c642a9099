/*
 * Spawns enemies in waves from per-prefab object pools. Awake builds and prewarms a pool for every
 * prefab listed in any wave. WaveManager polls once a second and, when nothing is spawning and no
 * enemy is active, moves to the next wave and runs SpawnWave. SpawnWave draws prefabs by weight,
 * respects maxConcurrent and waits spawnInterval between spawns. Spawn positions come from a
 * SpawnStrategy, and enemies leave activeEnemies only through PooledEnemy's OnDisable callback, so
 * wave progress depends on enemies being disabled or destroyed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;

/// <summary>
/// Describes one wave in the inspector; the weights in enemyTypes set both the spawn odds and the
/// wave's total enemy count.
/// </summary>
[System.Serializable]
public class WaveConfig
{
    [Header("基础设置")]
    public string waveName;
    /// <summary>
    /// An infinite wave has no spawn count limit, so SpawnWave keeps spawning it.
    /// </summary>
    public bool isInfiniteWave;
    public List<EnemySpawnInfo> enemyTypes = new();
    public float delayBeforeWave = 3f;

    [Header("生成规则")]
    [Min(1)] public int maxConcurrent = 20;
    [Tooltip("每个敌人之间的生成间隔")]
    public FloatRange spawnInterval = new FloatRange(1f, 2f);
}
[System.Serializable]
public class EnemySpawnInfo
{
    public GameObject prefab;
    /// <summary>
    /// Relative odds in GetRandomEnemyInfo and also this type's share of GetTotalSpawnCount.
    /// </summary>
    [Min(1)] public int weight = 1;
    [Min(1)] public int minLevel = 1; // 难度等级可变部分
    [Min(1)] public int maxLevel = 1; // 难度等级可变部分
}

public class EnemySpawnSystem : MonoBehaviour
{
    [Header("生成设置")]
    [SerializeField] private SpawnStrategy spawnStrategy;
    [SerializeField] private List<WaveConfig> waveConfigs = new();
    [SerializeField] private bool autoStart = true;
    
    [Header("对象池设置")]
    [SerializeField] private int prewarmCount = 10;
    [SerializeField] private int poolGrowthStep = 5;

    [Header("调试")]
    [SerializeField] private bool drawGizmos = true;
    [SerializeField] private Color gizmoColor = Color.red;

    // 运行时状态
    private Dictionary<GameObject, ObjectPool> enemyPools = new();
    /// <summary>
    /// Enemies spawned and not yet returned; both the concurrency cap and ShouldStartNewWave read
    /// its count.
    /// </summary>
    private List<GameObject> activeEnemies = new();
    /// <summary>
    /// Starts at -1 so the first advance lands on index 0.
    /// </summary>
    private int currentWaveIndex = -1;
    private bool isSpawning;
    private Coroutine waveRoutine;

    // 事件系统
    public event Action<WaveConfig> OnWaveStart;
    public event Action<WaveConfig> OnWaveComplete;
    public event Action<GameObject> OnEnemySpawned;
    public event Action<GameObject> OnEnemyDestroyed;
    
    #region 初始化
    void Awake()
    {
        InitializePools();
        spawnStrategy.Initialize();
    }

    void Start()
    {
        if (autoStart) StartNextWave();
    }

    /// <summary>
    /// Pools are keyed by prefab, so a prefab used by several waves shares one pool.
    /// </summary>
    private void InitializePools()
    {
        foreach (WaveConfig wave in waveConfigs)
        {
            foreach (EnemySpawnInfo info in wave.enemyTypes)
            {
                if (!enemyPools.ContainsKey(info.prefab))
                {
                    CreateNewPool(info.prefab);
                }
            }
        }
    }

    /// <summary>
    /// Each pool gets its own empty scene object as parent for its instances, and prewarmCount
    /// inactive copies are queued at once.
    /// </summary>
    private void CreateNewPool(GameObject prefab)
    {
        var pool = new ObjectPool
        {
            container = new GameObject($"Pool_{prefab.name}").transform
        };

        for (int i = 0; i < prewarmCount; i++)
        {
            GameObject obj = CreatePooledObject(prefab, pool.container);
            pool.pool.Enqueue(obj);
        }
        
        enemyPools.Add(prefab, pool);
    }
    #endregion

    #region 对象池管理
    private GameObject CreatePooledObject(GameObject prefab, Transform parent)
    {
        var obj = Instantiate(prefab, parent);
        obj.SetActive(false);
        
        // 添加生命周期监听
        PooledEnemy meta = obj.AddComponent<PooledEnemy>();
        // The lambda captures prefab and obj, so disabling the instance for any reason queues it
        // back into the right pool without a reverse lookup.
        meta.OnReturnToPool += () => ReturnToPool(prefab, obj);
        
        return obj;
    }
    #endregion

    #region 波次控制
    public void StartNextWave()
    {
        // Restarting stops the previous manager coroutine before starting a new one.
        if (waveRoutine != null) StopCoroutine(waveRoutine);
        waveRoutine = StartCoroutine(WaveManager());
    }

    private IEnumerator WaveManager()
    {
        while (true)
        {
            if (ShouldStartNewWave())
            {
                // Clamp keeps the index in range: from -1 it becomes 0, and on the last wave it
                // stays at Count - 1.
                currentWaveIndex = Mathf.Clamp(currentWaveIndex + 1, 0, waveConfigs.Count - 1);
                WaveConfig currentWave = waveConfigs[currentWaveIndex];
                
                OnWaveStart?.Invoke(currentWave);
                // OnWaveComplete fires when spawning ends, not when the enemies are defeated; the
                // next wave still waits for activeEnemies to empty.
                yield return StartCoroutine(SpawnWave(currentWave));
                OnWaveComplete?.Invoke(currentWave);

                if (currentWave.isInfiniteWave) 
                    currentWaveIndex--; // 无限波次循环
            }
            
            yield return new WaitForSeconds(1f); // 状态检查间隔
        }
    }

    private IEnumerator SpawnWave(WaveConfig config)
    {
        isSpawning = true;
        yield return new WaitForSeconds(config.delayBeforeWave);

        int spawnedCount = 0;
        // Example: two types with weights 3 and 2 make a wave of 5 spawns.
        while (config.isInfiniteWave || spawnedCount < GetTotalSpawnCount(config))
        {
            // 控制最大同时存在数
            if (activeEnemies.Count >= config.maxConcurrent)
            {
                // Resumes on the first frame the count drops below the cap, which happens as
                // disabled enemies are removed by ReturnToPool.
                yield return new WaitUntil(() => 
                    activeEnemies.Count < config.maxConcurrent);
            }

            // 按权重生成敌人
            EnemySpawnInfo enemyInfo = GetRandomEnemyInfo(config);
            if (SpawnEnemy(enemyInfo.prefab))
            {
                spawnedCount++;
                yield return new WaitForSeconds(config.spawnInterval.GetRandom());
            }
            else
            {
                // A prefab with no pool is not counted and is retried at end of frame.
                yield return new WaitForEndOfFrame();
            }
        }
        
        isSpawning = false;
    }

    private bool SpawnEnemy(GameObject prefab)
    {
        if (!enemyPools.TryGetValue(prefab, out ObjectPool pool))
            return false;

        // A pooled enemy that died was destroyed, yet its OnDisable still queued it: drop it.
        while (pool.pool.Count > 0 && pool.pool.Peek() == null)
            pool.pool.Dequeue();

        // The pool grows by poolGrowthStep inactive instances only when nothing usable is left
        // after removing destroyed entries.
        if (pool.pool.Count == 0)
            GrowPool(prefab, pool);

        // 获取生成点
        (Vector3 position, Quaternion rotation) = spawnStrategy.GetSpawnPoint();

        // 激活对象
        GameObject enemy = pool.pool.Dequeue();
        // Registering in activeEnemies right after activation is what the cap and wave gating
        // count.
        SetupEnemy(enemy, position, rotation);

        activeEnemies.Add(enemy);
        
        OnEnemySpawned?.Invoke(enemy);
        return true;
    }
    #endregion

    #region 辅助方法
    private void GrowPool(GameObject prefab, ObjectPool pool)
    {
        for (int i = 0; i < poolGrowthStep; i++)
        {
            GameObject obj = CreatePooledObject(prefab, pool.container);
            pool.pool.Enqueue(obj);
        }
    }

    private void SetupEnemy(GameObject enemy, Vector3 position, Quaternion rotation)
    {
        // The transform is moved before activation. Warp then relocates an enabled NavMeshAgent,
        // since moving only the transform does not reliably move an agent.
        enemy.transform.SetPositionAndRotation(position, rotation);
        enemy.SetActive(true);
        
        // 重置NavMeshAgent
        if (enemy.TryGetComponent<NavMeshAgent>(out var agent))
            agent.Warp(position);
        
        enemy.TryGetComponent<EnemyHealth>(out _);
    }
    

    /// <summary>
    /// Removing the enemy from activeEnemies here is what lets SpawnWave's cap and
    /// ShouldStartNewWave treat it as gone.
    /// </summary>
    private void ReturnToPool(GameObject prefab, GameObject enemy)
    {
        if (enemyPools.TryGetValue(prefab, out ObjectPool pool))
        {
            enemy.SetActive(false);
            activeEnemies.Remove(enemy);
            pool.pool.Enqueue(enemy);
        }
    }

    /// <summary>
    /// Weighted pick: with weights 3 and 2, totalWeight is 5 and randomPoint is 0–4. Values 0–2
    /// fall below 3 and pick the first type; 3 and 4 become 0 and 1 after subtracting 3 and pick
    /// the second.
    /// </summary>
    private EnemySpawnInfo GetRandomEnemyInfo(WaveConfig config)
    {
        int totalWeight = 0;
        foreach (var info in config.enemyTypes)
            totalWeight += info.weight;

        int randomPoint = UnityEngine.Random.Range(0, totalWeight);
        foreach (var info in config.enemyTypes)
        {
            if (randomPoint < info.weight)
                return info;
            randomPoint -= info.weight;
        }
        
        return config.enemyTypes[0]; // 后备返回
    }
    
    private int GetTotalSpawnCount(WaveConfig config)
    {
        int total = 0;
        foreach (var info in config.enemyTypes)
            total += info.weight;//目前使用和weight相同的值
        return total;
    }
    #endregion

    #region 生命周期管理
    /// <summary>
    /// A new wave needs spawning finished, no enemy left, and either a later wave or an infinite
    /// current one; after the last finite wave the manager keeps polling without advancing.
    /// </summary>
    private bool ShouldStartNewWave()
    {
        return !isSpawning && activeEnemies.Count == 0 && 
               (currentWaveIndex < waveConfigs.Count - 1 || waveConfigs[currentWaveIndex].isInfiniteWave);
    }
    #endregion
    
    #region 调试工具
    /// <summary>
    /// Gizmos are also drawn in the editor outside play mode, where Awake has not run, so
    /// GetDebugPoints is called without Initialize.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!drawGizmos) return;

        Gizmos.color = gizmoColor;
        foreach (Vector3 point in spawnStrategy.GetDebugPoints())
        {
            Gizmos.DrawSphere(point, 0.5f);
            Gizmos.DrawWireCube(point, Vector3.one);
        }
    }
    #endregion

    // 对象池数据结构
    private class ObjectPool
    {
        public Transform container;
        /// <summary>
        /// Inactive instances wait in FIFO order; an entry may be a destroyed object, which
        /// compares equal to null.
        /// </summary>
        public Queue<GameObject> pool = new();
    }
}
/// <summary>
/// A spawn-point source: the spawner calls Initialize once in Awake, GetSpawnPoint once per spawn
/// and GetDebugPoints when drawing gizmos.
/// </summary>
public abstract class SpawnStrategy : MonoBehaviour
{
    public abstract void Initialize();
    public abstract (Vector3 position, Quaternion rotation) GetSpawnPoint();
    public abstract IEnumerable<Vector3> GetDebugPoints(); // 用于Gizmos绘制
}

[System.Serializable]
public struct FloatRange
{
    public float min;
    public float max;
    
    public FloatRange(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    /// <summary>
    /// Float Range includes both ends, so intervals fall anywhere in [min, max].
    /// </summary>
    public float GetRandom() => UnityEngine.Random.Range(min, max);
}
