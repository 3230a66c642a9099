/*
 * Performs the run attack. It mirrors the combo steps: record damage, halt, lock facing, fire the
 * Run_Attack trigger and wait for attackAniState to clear. Afterwards it turns back through
 * FaceToPlayer. Standoff enters this state only rarely, when the player is near the run-attack
 * distance.
 */
using UnityEngine;

public class Run_Attack : IAttackSubState//跑攻动作
{
    private readonly EnemyAI _context;

    // 强制保持起始朝向（方案1需要此数据）
    private UnityEngine.Quaternion _attackRotation;

    public Run_Attack(EnemyAI context) => _context = context;

    public void Enter()
    {
        Debug.Log(">>>> 进入Run_Attack状态");
        // 方案1：记录起始朝向
        _attackRotation = _context.transform.rotation;

        // The heaviest melee value by default, 40 compared with 15 to 25 for the combos.
        _context.CurrentComboDamage = _context.Run_AttackDamage;

        // 停止移动，禁用自动旋转
        _context.Agent.isStopped = true; // 停止移动
        _context.Agent.updateRotation = false; //禁止自动旋转

        //开启Boss不转头
        _context.AttackState.IsFacingLocked = true;

        _context.Animator.SetTrigger("Run_Attack");
        _context.AttackAniStateStar();
    }

    public void Update()
    {
        //  这个方法判断动画是否播放完毕，如果播放完毕，返回姿态机的上一个状态
        if(!_context.attackAniState)
        {
            _context.TransitionAttackSubState(AttackSubState.FaceToPlayer); 
        }
    }

    public void Exit()
    {
        Debug.Log("<<<< 退出Run_Attack状态");
        _context.Agent.isStopped = false;
        _context.Agent.updateRotation = true;
        //关闭Boss不转头
        _context.AttackState.IsFacingLocked = false;

        _context.Animator.ResetTrigger("Run_Attack");
    }
}
