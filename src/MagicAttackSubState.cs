/*
 * Casts a single homing projectile. Enter halts the boss, locks facing and starts the MagicAttack
 * animation. Update spawns the projectile only after EnemyAI.MagicAttack has set magicAttack while
 * the animation flag is still up. Once attackAniState clears, the state moves to FaceToPlayer.
 * Exit resets the trigger and the magicAttack flag, so the next cast waits for a fresh signal.
 */
using UnityEngine;

/// <summary>
/// 魔法攻击状态
/// </summary>
public class MagicAttackSubState : IAttackSubState
{
    private readonly EnemyAI _context;
    private Vector3 _initialCastPosition; // 记录施法时的位置
    /// <summary>
    /// Limits each entry to one projectile, even though magicAttack stays true until Exit.
    /// </summary>
    private bool _hasCast; // 防止重复生成

    public MagicAttackSubState(EnemyAI context) => _context = context;

    public void Enter()
    {
        _context.Agent.isStopped = true;
        _context.Agent.updateRotation = false;
        _context.AttackState.IsFacingLocked = true;
        _context.Animator.SetTrigger("MagicAttack");
        _context.AttackAniStateStar();
        _hasCast = false;
    }

    public void Update()
    {
        // 在动画关键帧触发生成魔法（需在动画事件中调用）
        if (!_hasCast && _context.attackAniState && _context.magicAttack)
        {
            CastMagicProjectile();
            _hasCast = true;
        }

        // 动画结束后退出状态
        if (!_context.attackAniState)
        {
            _context.TransitionAttackSubState(AttackSubState.FaceToPlayer);
        }
    }

    private void CastMagicProjectile()
    {
        // Without a spawn point the cast is skipped, but the state still ends normally once the
        // animation flag clears.
        if (!_context.magicSpawnPoint)
        {
            Debug.LogError("魔法生成点未设置！");
            return;
        }
        //魔法球生成的朝向
        // 生成魔法球
        GameObject magic = Object.Instantiate(
            _context.magicProjectilePrefab,
            _context.magicSpawnPoint.position,
            //魔法球旋转,朝着玩家的方向（玩家位置 - 本物体位置 = 方向向量）
            Quaternion.LookRotation(_context.Player.position - _context.transform.position)
        );

        // A cyan upward ray marks the spawn point in the Scene view for 2 seconds.
        Debug.DrawRay(_context.magicSpawnPoint.position, Vector3.up * 5f, Color.cyan, 2f);

        // 获取施法者自身的碰撞体（避免自身触发）
        Collider sourceCollider = _context.GetComponent<Collider>();

        // 初始化魔法参数（新增碰撞体参数）
        magic.GetComponent<MagicProjectile>().Initialize(
            _context.Player,
            _context.magicDamage,
            _context.magicTrackIntensity,
            sourceCollider // 传入施法者碰撞体
        );

        // The tag is applied after Initialize, so code that runs during Initialize sees the
        // prefab's own tag.
        magic.tag = "EnemyMagic";
    }

    public void Exit()
    {
        _context.Animator.ResetTrigger("MagicAttack");
        // Cleared here so the next magic attack does not fire before its own animation signal.
        _context.magicAttack = false;
        _context.Agent.isStopped = false;
        _context.Agent.updateRotation = true;
        _context.AttackState.IsFacingLocked = false;
    }
}
