/*
 * Wanders the boss between random NavMesh points within about 10 m of its current position. It
 * picks a new point whenever the current one is reached, and switches to chasing once the player
 * comes within chase range.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 巡逻状态
/// </summary>
public class PatrolState : IEnemyState
{
    private readonly EnemyAI _context;
    /// <summary>
    /// A new waypoint is picked once the agent is within 0.5 m of the current one.
    /// </summary>
    private float _waypointThreshold = 0.5f;

    public PatrolState(EnemyAI context) => _context = context;

    public void Enter()
    {
        SetNewWaypoint();
    }

    public void Update()
    {
        // 是否到达目标点
        // While the path is still being computed, remainingDistance reads 0.
        if (!_context.Agent.pathPending && _context.Agent.remainingDistance <= _waypointThreshold)
        {
            // If sampling fails, the destination stays put and another point is tried on the next
            // frame.
            SetNewWaypoint();
        }

        // 玩家进入追踪范围 → 切换到追击状态
        if (_context.PlayerInChaseRange())
        {
            // Checked after waypoint handling, so a waypoint may be set on the same frame the
            // chase starts.
            _context.TransitionToState(new ChaseState(_context));
        }
    }

    public void Exit() {}

    /// <summary>
    /// 设置新的巡逻目标点
    /// </summary>
    private void SetNewWaypoint()
    {
        // 随机点（在最大范围内寻找可达的 NavMesh 点）
        Vector3 randomPoint = _context.transform.position + Random.insideUnitSphere * 10f;
        // Finds the closest NavMesh point within 10 m of a random spot up to 10 m away; if there
        // is none, no destination is set.
        if (NavMesh.SamplePosition(randomPoint, out NavMeshHit hit, 10f, NavMesh.AllAreas))
        {
            _context.Agent.SetDestination(hit.position);
        }
    }
}
