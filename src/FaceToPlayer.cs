/*
 * Turns the boss back toward the player for a fixed 0.3 s after an attack, holding it in place
 * with facing locked so that only this code rotates it. The target direction is recomputed every
 * frame, so a moving player stays tracked. It then returns to Standoff.
 */
using UnityEngine;

public class FaceToPlayer : IAttackSubState
{
    private readonly EnemyAI _context;

    private float _timer;
    private Quaternion _targetRotation;
    /// <summary>
    /// After 0.3 s the turn ends whether or not the boss fully faces the player; at 60 fps that is
    /// about 18 Slerp steps.
    /// </summary>
    private float _faceDuration = 0.3f;


    public FaceToPlayer (EnemyAI context) => _context = context;

    public void Enter()
    {
        // 停止移动，禁用自动旋转
        _context.Agent.isStopped = true; // 停止移动
        _context.Agent.updateRotation = false; //禁止自动旋转

        //开启Boss不转头
        _context.AttackState.IsFacingLocked = true;

        UpdateTargetRotation();
        _timer = 0f;
    }

    public void Update()
    {
        // Refreshed each frame, so the turn follows a player who moves during it.
        UpdateTargetRotation();
        // Same 20 × deltaTime factor as AttackState.FacePlayer, about a third of the remaining
        // angle per frame at 60 fps.
        _context.transform.rotation = Quaternion.Slerp(
            _context.transform.rotation,
            _targetRotation,
            Time.deltaTime * 20f
        );

        _timer += Time.deltaTime;

        if (_timer >= _faceDuration)
        {
            // Leaving for Standoff runs Exit, which unlocks facing so AttackState's own FacePlayer
            // takes over again.
            _context.TransitionAttackSubState(AttackSubState.Standoff);
        }
    }

    private void UpdateTargetRotation()
    {
        Vector3 direction = (_context.Player.position - _context.transform.position).normalized;
        direction.y = 0; // 只绕竖轴转身
        // Keeps the previous target if the player stands right above or below the boss.
        if (direction != Vector3.zero)
        {
            _targetRotation = Quaternion.LookRotation(direction);
        }
    }

    public void Exit()
    {
        _context.Agent.isStopped = false;
        _context.Agent.updateRotation = true;
        //关闭Boss不转头
        _context.AttackState.IsFacingLocked = false;
    }
}
