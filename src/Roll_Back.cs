/// <summary>
/// Plays a back roll with the agent halted, then returns straight to Standoff once attackAniState
/// clears, skipping FaceToPlayer. It never sets IsFacingLocked, so AttackState keeps turning the
/// boss toward the player throughout the roll.
/// </summary>
public class Roll_Back : IAttackSubState
{
    private readonly EnemyAI _context;
    

    public Roll_Back(EnemyAI context) => _context = context;

    public void Enter()
    {
        _context.Animator.SetTrigger("roll_back");
        _context.AttackAniStateStar();
        _context.Agent.isStopped = true;
    }

    public void Update()
    {

        //  这个方法判断动画是否播放完毕，如果播放完毕，返回姿态机的上一个状态
        if(!_context.attackAniState)
        {
            _context.TransitionAttackSubState(AttackSubState.Standoff); 
        }
    }

    public void Exit()
    {   
        _context.Animator.ResetTrigger("roll_back");
        _context.Agent.isStopped = false;
    }
}
