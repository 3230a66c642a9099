/// <summary>
/// Sub-state inside AttackState; AttackState.TransitionSubState builds a fresh one for each change.
/// </summary>
public interface IAttackSubState
{
    void Enter();
    void Update();
    void Exit();
}

/// <summary>
/// 攻击状态内部的子状态
/// </summary>
public enum AttackSubState
{
    Standoff,
    Combo1,
    Combo2,
    Combo3,
    Roll_Back,
    FaceToPlayer,
    Run_Attack,
    MagicAttack,
}
