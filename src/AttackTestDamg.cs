/*
 * Turns this trigger on an enemy into a hit-or-dodge check. When the Player enters it while
 * dashing, the enemy freezes, unless the freeze is on cooldown, and slow motion starts in both
 * cases. Freezing disables this collider, stops the animator and makes the rigidbody kinematic.
 * When the player is not dashing, it deals the linked EnemyAI's current combo damage instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Examples;

public class AttackTestDamg : MonoBehaviour
{
    public GameObject player;
    [SerializeField]
    public GameObject Enemy;
    public PlayerHealth playerHealth;
    public ExampleCharacterController ECC;
    public Animator ani;
    public Rigidbody rb;
    public Collider collider;

    // 关联的EnemyAI组件
    public EnemyAI linkedEnemy;

    // 存储当前伤害值
    private int _currentDamage;

    // 冻结冷却设置
    [Header("Freeze Settings")]
    [SerializeField]
    private float freezeCooldown = 10f; // 冻结冷却时间

    // 冻结冷却计时器
    private float _freezeCooldownTimer = 0f;

    // 冻结状态
    private bool _isFrozen = false;

    private Coroutine _unfreezeCoroutine;

    /// <summary>
    /// Needs a Player-tagged object and Enemy set in the inspector before Awake runs; the Animator
    /// and Rigidbody come from Enemy or its parents.
    /// </summary>
    private void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        playerHealth = player.GetComponent<PlayerHealth>();
        ECC = player.GetComponent<ExampleCharacterController>();
        ani = Enemy.GetComponentInParent<Animator>();
        rb = Enemy.GetComponentInParent<Rigidbody>();
        collider = GetComponent<Collider>();

        // 关联EnemyAI组件
        linkedEnemy = GetComponentInParent<EnemyAI>();
    }

    private void Update()
    {
        if(_freezeCooldownTimer > 0)
        {
            // Unscaled time keeps the cooldown at real speed during slow motion; the timer may dip
            // slightly below zero, which the checks treat as ready.
            _freezeCooldownTimer -= Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// 获取当前攻击伤害
    /// </summary>
    /// <returns></returns>
    private float GetCurrentDamage()
    {
        return linkedEnemy.CurrentComboDamage;
    }

    //设置冻结方法
    public void Freeze()
    {
        // A second dodge during the freeze or cooldown does nothing.
        if(_freezeCooldownTimer > 0 || _isFrozen)
        {
            return;
        }
        _isFrozen = true;
        // Cooldown starts when the freeze starts, so with the 10 s default and the 5 s freeze, the
        // next freeze is ready 5 s after unfreezing.
        _freezeCooldownTimer = freezeCooldown;
        collider.enabled = false;
        ani.speed = 0;
        rb.isKinematic = true;
        // Realtime wait means the 5 s freeze is not stretched by slow motion.
        _unfreezeCoroutine = StartCoroutine(UnfreezeAfterDelay(5f));
    }

    IEnumerator UnfreezeAfterDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        Unfreeze();
    }

    /// <summary>
    /// Restores fixed values, animator speed 1 and a non-kinematic body, rather than whatever they
    /// were before freezing.
    /// </summary>
    public void Unfreeze()
    {
        _isFrozen = false;
        collider.enabled = true;
        ani.speed = 1;
        rb.isKinematic = false;
    }

    public void OpenColider()
    {
        collider.enabled = true;
    }
    public void CloseColider()
    {
        collider.enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // A dash always counts as a dodge, so no damage is dealt whether or not the freeze
            // fires.
            if(ECC.IsDash)
            {
                if (_freezeCooldownTimer <= 0)
                {
                    Debug.Log("闪避成功，触发冻结");
                    Freeze();
                    TimeManager.Instance.DoSlowMotion();
                }
                else
                {
                    TimeManager.Instance.DoSlowMotion();
                    Debug.Log($"冷却中，剩余 {_freezeCooldownTimer:F1} 秒");
                }
                return;
            }
            playerHealth.TakeDamage(GetCurrentDamage());
            Debug.Log("对玩家照成" + GetCurrentDamage() + "点伤害");
        }
    }
}
