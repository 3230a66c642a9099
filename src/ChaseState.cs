/// <summary>
/// Chases the player by setting the agent's destination to the player every frame, at 1.5 times the
/// agent speed while active, and swaps the background music on entry. With default ranges it
/// attacks at 10 m or closer and falls back to patrol beyond 30 m (20 × 1.5).
/// </summary>
public class ChaseState : IEnemyState
{
    private readonly EnemyAI _context;

    public ChaseState(EnemyAI context) => _context = context;

    public void Enter()
    {
        _context.Agent.speed *= 1.5f; // 加速

        AudioManager.StopAudio(AudioName.山霁浮古今);
        AudioManager.PlayAudio(AudioName.夜幕永不终结, false);
    }

    public void Update()
    {
        _context.Agent.SetDestination(_context.Player.position);

        if (_context.PlayerInAttackRange())
        {
            _context.TransitionToState(_context.AttackState);
        }
        else if (_context.PlayerTooFar())
        {
            _context.TransitionToState(new PatrolState(_context));
        }
    }

    public void Exit()
    {
        _context.Agent.speed /= 1.5f; // 恢复速度
    }
}
