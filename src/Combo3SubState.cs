/*
 * Final combo step, sharing the first two's flow but dealing combo3Damage and firing Combo3. The
 * boss is held in place with facing locked until attackAniState clears, then hands over to
 * FaceToPlayer.
 */
using UnityEngine;

public class Combo3SubState : IAttackSubState
{
    private readonly EnemyAI _context;

    // 强制保持起始朝向（方案1需要此数据）
    private UnityEngine.Quaternion _attackRotation;

    public Combo3SubState(EnemyAI context) => _context = context;

    public void Enter()
    {
        // 方案1：记录起始朝向
        _attackRotation = _context.transform.rotation;

        // Overwrites the shared damage value; with the defaults it becomes 25, the strongest of
        // the three combos.
        _context.CurrentComboDamage = _context.combo3Damage;

        // 停止移动，禁用自动旋转
        _context.Agent.isStopped = true; // 停止移动
        _context.Agent.updateRotation = false; //禁止自动旋转

        //开启Boss不转头
        _context.AttackState.IsFacingLocked = true;

        _context.Animator.SetTrigger("Combo3");
        _context.AttackAniStateStar();
    }

    public void Update()
    {
        //  这个方法判断动画是否播放完毕，如果播放完毕，返回姿态机的上一个状态
        if(!_context.attackAniState)
        {
            // Combos never chain directly; every one returns through FaceToPlayer, which then goes
            // back to Standoff.
            _context.TransitionAttackSubState(AttackSubState.FaceToPlayer); 
        }
    }

    public void Exit()
    {
        _context.Agent.isStopped = false;
        _context.Agent.updateRotation = true;
        //关闭Boss不转头
        _context.AttackState.IsFacingLocked = false;

        // Resets any unconsumed Combo3 trigger so an early exit cannot fire the animation later.
        _context.Animator.ResetTrigger("Combo3");
    }
}
