/*
 * Runs the boss's close-combat behaviour as a nested state machine. EnemyAI drives Enter, Update
 * and Exit. Each IAttackSubState (standoff, three combos, back roll, turn, run attack, magic)
 * swaps itself out by calling EnemyAI.TransitionAttackSubState, which lands in TransitionSubState
 * here. Every frame the boss is turned toward the player unless the active sub-state has set
 * IsFacingLocked, then the sub-state runs. Once the player leaves attack range, control passes to
 * a new ChaseState.
 */
using UnityEngine;

/// <summary>
/// 攻击状态，内部包含多个子状态（站桩，角色背对玩家静止状态 → 攻击：1、2、3段，向前靠近（向前跳跃远距离攻击）靠近玩家 →攻击：1、2、3段穿过玩家背后 → 后撤距离玩家5米范围内（后空翻躲避） → 回转身面朝玩家攻击（转身移动曲线）→ 重新站桩（攻击）
/// </summary>
public class AttackState : IEnemyState
{
    private readonly EnemyAI _context;
    private IAttackSubState _currentSubState;

    /// <summary>
    /// The combo, turn, run and magic sub-states set this true on Enter and false on Exit; while it
    /// is true, Update skips FacePlayer.
    /// </summary>
    public bool IsFacingLocked { get; set; }

    public AttackState(EnemyAI context)
    {
        _context = context;
        // Sub-state created once here and entered by Enter, which re-enters whichever sub-state
        // was last active.
        _currentSubState = CreateSubState(AttackSubState.Standoff); // 初始为站桩
    }

    public void Enter()
    {
        _context.Agent.stoppingDistance = 0.1f;
        // With no braking near the goal and only a 0.1 m stopping distance, the agent keeps moving
        // smoothly while Standoff keeps re-targeting.
        _context.Agent.autoBraking = false;
        _context.Agent.acceleration = 8f;

        _context.Agent.updateRotation = false; // 【关键】禁止Agent自动旋转

        _currentSubState.Enter();
    }

    public void Update()
    {
        // 强制朝向玩家（优先级最高）
        if (!IsFacingLocked)
        {
            FacePlayer();
        }
        _currentSubState.Update();

        // 判断是否还在攻击范围，不在则切出
        if (!_context.PlayerInAttackRange())
        {
            // This check runs after the sub-state's Update, so a sub-state entered this very frame
            // is exited again at once through Exit.
            _context.TransitionToState(new ChaseState(_context));
        }
        Debug.Log("现在的状态是：" + _currentSubState?.ToString());
    }

    public void Exit()
    {
        _context.Agent.updateRotation = true;
        _currentSubState.Exit();
    }
    /// <summary>
    /// 更改内部姿态
    /// </summary>
    public void TransitionSubState(AttackSubState newState)
    {
        // The old sub-state exits before the new one is created, so it restores agent stopping,
        // rotation and the facing lock before the new one applies its own.
        _currentSubState?.Exit();
        _currentSubState = CreateSubState(newState);
        _currentSubState.Enter();
    }
    /// <summary>
    /// 创建每一个姿态阶段的状态类
    /// </summary>
    private IAttackSubState CreateSubState(AttackSubState state)
    {
        return state switch
        {
            AttackSubState.Standoff => new StandoffSubState(_context),
            AttackSubState.Combo1 => new Combo1SubState(_context),
            AttackSubState.Combo2 => new Combo2SubState(_context),
            AttackSubState.Combo3 => new Combo3SubState(_context),
            AttackSubState.Roll_Back => new Roll_Back(_context),
            AttackSubState.FaceToPlayer => new FaceToPlayer(_context),
            AttackSubState.Run_Attack=> new Run_Attack(_context),
            AttackSubState.MagicAttack => new MagicAttackSubState(_context),
            _ => new StandoffSubState(_context),
        };
    }

    /// <summary>
    /// 强制角色永久朝向玩家
    /// </summary>
    public void FacePlayer()
    {
        // 计算水平方向
        Vector3 direction = (_context.Player.position - _context.transform.position).normalized;
        direction.y = 0;
        // Zero when the player stands right above or below the boss; LookRotation needs a non-zero
        // vector.
        if (direction == Vector3.zero) return;  // 防止除以零

        // 生成目标旋转
        Quaternion targetRotation = Quaternion.LookRotation(direction);

        // The Slerp factor is deltaTime × 20. At 60 fps that is about 0.33, so each frame closes
        // roughly a third of the remaining angle; at 0.05 s per frame or slower the factor reaches
        // 1 and the turn snaps.
        _context.transform.rotation = Quaternion.Slerp(
            _context.transform.rotation,
            targetRotation,
            Time.deltaTime * 20f // 加速旋转
        );

    }
}
