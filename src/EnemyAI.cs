/*
 * Runs a boss's AI on a NavMeshAgent with a three-level state machine: patrol, chase and attack,
 * the last holding its own sub-states. Update ticks the current state and feeds agent speed to the
 * Animator. The states read ranges, damage and speed settings from here and switch through
 * TransitionToState and TransitionAttackSubState. Animation callbacks raise and clear
 * attackAniState and magicAttack, which the attack sub-states poll to decide when to act and when
 * to leave. A child AttackTestDamg's collider is opened and closed through the two ATD methods.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// AI 怪物主类，负责根据状态切换行为、播放动画、寻找玩家等
/// </summary>
[RequireComponent(typeof(NavMeshAgent), typeof(Animator))]
public class EnemyAI : MonoBehaviour
{
    #region ==== 组件与变量引用 ====
    private NavMeshAgent _agent;
    private Animator _animator;
    public AttackTestDamg ATD;//挂在子物体下的部分，新增控制器为了防止玩家扣血
    private Transform _player;
    private IEnemyState _currentState;
    #endregion

    #region ==== 公共访问属性 ====
    public AttackState AttackState { get; private set; }

    // 玩家引用
    public Transform Player => _player;

    // 获取导航组件
    public NavMeshAgent Agent => _agent;

    // 当前速度（由导航组件计算）
    public float CurrentSpeed => _agent.velocity.magnitude;

    // 动画组件引用
    public Animator Animator => _animator;

    // 追击范围
    public float ChaseDistance => _chaseDistance;

    // 攻击范围
    public float AttackDistance => _attackDistance;
    #endregion

    #region ==== 检测范围参数 ====
    [Header("Detection Settings")]
    [SerializeField] private float _chaseDistance = 20f;     // 发现玩家后进入追击的距离
    [SerializeField] private float _attackDistance = 10f;     // 可直接攻击的距离
    #endregion

    #region ==== 攻击状态机参数 ====
    [Header("Combat Settings")]
    public float approachDistance = 10f;     // 接近时的预设距离
    public float attackThreshold = 3f;       // 攻击判定范围
    public float runJumpAttack = 10f;        // 跳跃接近返回
    public float slowSpeed = 2f;      // 移动慢速
    public float normalSpeed = 3.5f; // 移动正常速度
    #endregion

    #region ==== 连击动作参数 ====
    [Header("Combo Damage Settings")]
    public int combo1Damage = 15;    // 一段攻击伤害值（近战）
    public int combo2Damage = 20;    // 二段攻击伤害值（近战）
    public int combo3Damage = 25;    // 三段攻击伤害值（近战）
    public int Run_AttackDamage = 40;    // 近距离动作，攻击伤害值（近战）
    public int CurrentComboDamage { get; set; }
    #endregion

    #region ==== 魔法攻击参数 ====
    [Header("Magic Attack Settings")]
    public GameObject magicProjectilePrefab;    // 魔法投射物预制体
    public Transform magicSpawnPoint;           // 魔法生成位置（如手部骨骼）
    public float magicTrackIntensity = 0.3f;    // 追踪强度（0-1）
    public int magicDamage = 35;         // 单次伤害值
    public float magicCastDistance = 10f;   // 施法触发距离
    public bool magicAttack =false;
    #endregion

    #region ==== 生命周期 ====
    void Awake()
    {
        _agent = GetComponent<NavMeshAgent>();
        _animator = GetComponent<Animator>();
        // Needs an object tagged PlayerRoot when Awake runs, otherwise reading .transform throws.
        _player = GameObject.FindGameObjectWithTag("PlayerRoot").transform;
        ATD = GetComponentInChildren<AttackTestDamg>();//查找子物体下攻击判定碰撞体的脚本

        

        // Created once and reused by every ChaseState transition, so its sub-state carries over
        // between fights.
        AttackState = new AttackState(this);
        // AttackState must exist before any state starts, since chase hands over to it.
        TransitionToState(new PatrolState(this));

        attackAniState = false;
        // The hit collider starts closed and is opened only through OpenATDColider.
        ATD.CloseColider();
    }
    #endregion

    public void OpenATDColider()//开启子物体下的攻击碰撞体组件的方法
    {
        ATD.OpenColider();
    }

    public void CloseATDColider()//关闭子物体下的攻击碰撞体组件的方法
    {
        ATD.CloseColider();
    }
    void Update()
    {
        _currentState?.Update();
        // Sets the Animator's Speed parameter every frame from the agent's actual velocity, not
        // its set speed.
        _animator.SetFloat("Speed", CurrentSpeed);
    }

    #region ==== 状态控制方法 ====
    /// <summary>
    /// 切换顶层状态（巡逻/追击/攻击）
    /// </summary>
    public void TransitionToState(IEnemyState newState)
    {
        // Exit always runs before the next Enter; passing the state that is already current exits
        // and re-enters it.
        _currentState?.Exit();
        _currentState = newState;
        _currentState.Enter();
    }

    /// <summary>
    /// 动画播放攻击状态
    /// </summary>
    public bool attackAniState;
    /// <summary>
    /// 动画开始触发  
    /// </summary>
    public void AttackAniStateStar()
    {
        attackAniState = true;
    }
    /// <summary>
    /// 动画关键帧末尾
    /// </summary>
    public void AttackAniStateEnd()
    {
        attackAniState = false;
    }

    public void MagicAttack()
    {
        // MagicAttackSubState casts only while this is true and resets it on Exit.
        magicAttack=true;
    }
    #endregion

    #region ==== 状态检查工具 ====
    /// <summary>
    /// 检查玩家是否在追踪范围内
    /// </summary>
    public bool PlayerInChaseRange()
    {
        return Vector3.Distance(transform.position, _player.position) <= _chaseDistance;
    }

    /// <summary>
    /// 检查玩家是否在可直接攻击范围内
    /// </summary>
    public bool PlayerInAttackRange()
    {
        return Vector3.Distance(transform.position, _player.position) <= _attackDistance;
    }

    /// <summary>
    /// 判断玩家是否已经离开追击范围（用于丢失目标）
    /// </summary>
    public bool PlayerTooFar()
    {
        // Uses a wider radius than chase entry: with the default 20, chase starts at 20 m or
        // closer but is only dropped beyond 30 m.
        return Vector3.Distance(transform.position, _player.position) > _chaseDistance * 1.5f;
    }

    /// <summary>
    /// 攻击状态中切换内部子状态（站桩、攻击等）
    /// </summary>
    public void TransitionAttackSubState(AttackSubState newState)
    {
        AttackState.TransitionSubState(newState);
    }
    #endregion
}
