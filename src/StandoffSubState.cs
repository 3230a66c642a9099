/*
 * Circles the player at mid range and decides what to attack with. The agent moves slowly toward a
 * point about 6.5 m from the player, with random jitter, and re-targets every 1.5 s, on arrival,
 * or every frame when close. Each frame the distance chooses the attack: within attackThreshold a
 * random melee option; near runJumpAttack a rare run attack; just beyond magicCastDistance a rare
 * magic cast.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 站桩子状态（靠近玩家）
/// </summary>
public class StandoffSubState : IAttackSubState
{
    private readonly EnemyAI _context;
    /// <summary>
    /// Starts at 0, so with Time.time already past 1.5 s the first Update re-targets at once.
    /// </summary>
    private float _lastUpdateTime;
    private const float UpdateInterval = 1.5f; // 更新间隔

    public StandoffSubState(EnemyAI context) => _context = context;

    public void Enter()
    {
        _context.Agent.speed = _context.slowSpeed;
        UpdateDestination();
    }

    public void Update()
    {
        // On arrival the agent picks a fresh jittered point instead of standing still.
        if (_context.Agent.remainingDistance < 0.5f)
        {
            UpdateDestination();
        }

        float distance = Vector3.Distance(_context.transform.position, _context.Player.position);

        // Inside 3.6 m (3 × 1.2 with defaults) the point is re-rolled every frame, so the boss
        // jitters around the player just before striking.
        if (Time.time - _lastUpdateTime >= UpdateInterval ||
             distance < _context.attackThreshold * 1.2f)
        {
            UpdateDestination();
            _lastUpdateTime = Time.time;
        }

        // 达到攻击距离
        if (distance <= _context.attackThreshold)
        {
            AttackSubState[] attackStates =
            {
                AttackSubState.Combo1,
                AttackSubState.Combo2,
                AttackSubState.Combo3,
            AttackSubState.Roll_Back,
            };
            // The int overload excludes the upper bound, so each of the four options gets a 1 in 4
            // chance.
            int randomIndex = Random.Range(0, attackStates.Length);
            _context.TransitionAttackSubState(attackStates[randomIndex]);
        }
        //触发概率为0.5%
        if (distance < _context.magicCastDistance && distance >= _context.runJumpAttack - 1 && distance <= _context.runJumpAttack + 1 && Random.value < 0.005f)
        {
            // With defaults this needs a distance of at least 9 m and below 10 m, with a 0.5%
            // chance per frame, about once in 3.3 s at 60 fps.
            _context.TransitionAttackSubState(AttackSubState.Run_Attack);
        }
        //施法距离
        if (distance >= _context.magicCastDistance && distance <= _context.magicCastDistance + 5 && Random.value < 0.005f)
        {
            // With defaults this needs a distance from 10 m to 15 m, with the same 0.5% chance per
            // frame.
            _context.TransitionAttackSubState(AttackSubState.MagicAttack);
        }

    }

    public void Exit()
    {
        // Restores the normal speed for whatever state comes next.
        _context.Agent.speed = _context.normalSpeed;
    }

    private void UpdateDestination()
    {
        Vector3 approachPoint = CalculateApproachPosition();

        // A point more than 1 m from the NavMesh is dropped and the old destination is kept.
        if (NavMesh.SamplePosition(approachPoint, out NavMeshHit hit, 1f, NavMesh.AllAreas))
        {
            _context.Agent.SetDestination(hit.position);
        }
    }

    /// <summary>
    /// 计算接近目标位置（角度对齐+中间范围）
    /// </summary>
    private Vector3 CalculateApproachPosition()
    {
        Vector3 playerPos = _context.Player.position;

        // 计算中间推荐距离
        float middleDistance = (_context.approachDistance + _context.attackThreshold) / 2;

        // 计算从玩家到本体的方向向量（强制对齐玩家朝向）
        Vector3 approachDirection = (playerPos - _context.transform.position).normalized;

        // 添加随机角度偏移
        float randomAngle = Random.Range(0, 360f);
        // With defaults the middle distance is (10 + 3) / 2 = 6.5, so the offset has length 1.95 m
        // in a random horizontal direction.
        Vector3 radialOffset = new Vector3(
            Mathf.Cos(randomAngle * Mathf.Deg2Rad),
            0, // 保持水平
            Mathf.Sin(randomAngle * Mathf.Deg2Rad)
        ) * middleDistance * 0.3f; // 0.3为径向偏移系数，可调

        // 合成最终目标位置
        Vector3 finalPosition = playerPos - approachDirection * middleDistance + radialOffset;
        // Flattened to the boss's height before NavMesh sampling.
        finalPosition.y = _context.transform.position.y;

        return finalPosition;
    }
}
