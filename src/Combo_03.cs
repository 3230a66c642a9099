/*
 * A weapon that hurts enemies through a mesh trigger and briefly freezes both fighters' animations
 * on each hit. The trigger only reports contacts while EnableMeshCollider has switched it on,
 * until DisableMeshCollider switches it off, because Unity sends no trigger events for disabled
 * colliders. A contact with an "Enemy"-tagged collider calls Attack, which finds EnemyHealth on
 * that collider or a parent. It then starts the hit pause, deals the player's attack power as
 * damage and adds 2.5 mana to the player.
 */
using System.Collections;
using UnityEngine;
using Unity.VisualScripting;

public class Combo_03 : Weapon
{
    [SerializeField] private Animator playerAnim;
    [SerializeField] private MeshCollider meshCollider;
    private float hitPauseDuration = 0.07f; // 定格时间，单位为秒
    /// <summary>
    /// Set and cleared inside one synchronous call, so it only blocks re-entry while Attack is
    /// still running.
    /// </summary>
    private bool isAttacking = false;

    public void Awake()
    {
        if (meshCollider == null)
        {
            // 获取 MeshCollider 组件
            meshCollider = GetComponent<MeshCollider>();
        }
    }

    public void EnableMeshCollider()
    {
        if (meshCollider!=null)
        {
            meshCollider.enabled = true;
        }
        else
        {
            Debug.Log("Mesh Collider 未找到！");
        }
    }
    public void DisableMeshCollider()
    {
        if (meshCollider!=null)
        {
            meshCollider.enabled = false;
        }
        else
        {
            Debug.Log("Mesh Collider 未找到！");
        }
    }

    public override void Attack(Collider other)
    {
        // 尝试获取敌人的生命健康组件
        EnemyHealth enemyHealth = other.GetComponent<EnemyHealth>();
        if (enemyHealth == null)
        {
            enemyHealth = other.GetComponentInParent<EnemyHealth>();
        }
        if (enemyHealth != null)
        {
            // 获取敌人的动画组件
            Animator enemyAnimator = enemyHealth.GetComponent<Animator>();
            // Looks on the EnemyHealth object first, then walks up from the struck collider, which
            // includes the collider's own object.
            if (enemyAnimator == null)
            {
                // 在父级查找 Animator
                enemyAnimator = other.GetComponentInParent<Animator>();
            }

            // The coroutine's first step runs at once, so both animators sit at speed 0 before the
            // damage lands.
            OnHitPause(enemyAnimator);

            // 对敌人造成伤害
            enemyHealth.TakeDamage(PlayerHealth.Instance.AttackPower);
            // 增加玩家的魔法值
            PlayerHealth.Instance.AddMana(2.5f);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // 检查碰撞体是否为敌人且当前不在攻击状态
        if (other.CompareTag("Enemy") && !isAttacking)
        {
            isAttacking = true;
            Attack(other);
            isAttacking = false;
        }
    }

    public void OnHitPause(Animator defenderAnimator)
    {
        StartCoroutine(HitPauseCoroutine(defenderAnimator));
    }

    private IEnumerator HitPauseCoroutine(Animator defenderAnimator)
    {
        // 暂停动画（通过设置 speed 为 0 实现定格）
        playerAnim.speed = 0; 
        if (defenderAnimator != null)
        {
            defenderAnimator.speed = 0; 
        }

        // 使用 WaitForSecondsRealtime 确保定格时间固定，不受 Time.timeScale 影响
        yield return new WaitForSecondsRealtime(hitPauseDuration);

        // 恢复攻击方动画
        playerAnim.speed = 1;
        if (defenderAnimator != null)
        {
            defenderAnimator.speed = 1; 
        }
    }
}
