/// <summary>
/// Top-level enemy state (patrol, chase, attack); EnemyAI calls Exit on the old state before Enter
/// on the new one, and Update every frame.
/// </summary>
public interface IEnemyState
{
    void Enter();
    void Update();
    void Exit();
}
