/*
 * A homing projectile. Initialize aims it at the target, stops it colliding with the caster's
 * collider and schedules destruction after _lifetime. Each frame it turns toward the target at a
 * rate scaled by trackRate and flies forward. Hitting the player deals damage and removes it,
 * unless the player is dashing: then it triggers slow motion, restores mana and flies on. Any
 * other non-trigger collider destroys it.
 */
using System.Collections;
using UnityEngine;

public class MagicProjectile : MonoBehaviour
{
    [SerializeField] private float _speed = 20f;
    [SerializeField] private float _rotationSpeed = 1f;
    [SerializeField] private float _lifetime = 5f; // 自动销毁时间

    private Transform _target;
    private int _damage;
    private float _trackRate;
    private Collider _casterCollider;
    private Coroutine _destroyCoroutine;
    

    GameObject player;
    KinematicCharacterController.Examples.ExampleCharacterController ECC;
    /// <summary>
    /// A Player-tagged object with ExampleCharacterController must exist when the projectile is
    /// created, since the dash check relies on ECC.
    /// </summary>
    private void Awake()
    {
         player = GameObject.FindGameObjectWithTag("Player");
         ECC = player.GetComponent<KinematicCharacterController.Examples.ExampleCharacterController>();
    }

    public void Initialize(Transform target, int damage, float trackRate, Collider casterCollider)
    {
        _target = target;
        _damage = damage;
        // Clamp01 keeps the turn factor in [0, 1]: 0 flies straight, and 1 turns at the full
        // _rotationSpeed.
        _trackRate = Mathf.Clamp01(trackRate);
        _casterCollider = casterCollider;
        


        // 初始朝向发射方向
        if (_target != null)
        {
            Vector3 direction = (_target.position - transform.position).normalized;
            // A zero vector gives LookRotation nothing to face, so the spawn rotation is kept.
            if (direction != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(direction);
            }
        }

        // 忽略施法者碰撞
        Collider projectileCollider = GetComponent<Collider>();
                if (projectileCollider && _casterCollider)
        {
            Physics.IgnoreCollision(projectileCollider, _casterCollider);
        }

        // 启动自动销毁协程
        _destroyCoroutine = StartCoroutine(DestroyAfterTime(_lifetime));
    }

    private IEnumerator DestroyAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        
        // 确保对象仍有效
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
    
    private void Update()
    {
        // 检查目标有效性
        if (_target == null)
        {
            // If the target object is destroyed, the projectile goes with it instead of flying on.
            Destroy(gameObject);
            return;
        }

        // 寻找目标
        Vector3 direction = (_target.position - transform.position).normalized;

        
        if (direction != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(direction);
            // Slerp turns a fraction of the remaining angle each frame: with speed 1, trackRate
            // 0.5 and a 0.02 s frame, t is 0.01, so it covers 1% of the gap.
            transform.rotation = Quaternion.Slerp(
                transform.rotation, 
                targetRotation, 
                _rotationSpeed * Time.deltaTime*_trackRate
            );
        }
        
        // 沿当前朝向移动
        Vector3 moveDirection = transform.forward;
        
        // 持续向前移动
        transform.Translate(moveDirection * _speed * Time.deltaTime, Space.World);
    }

    private void OnDestroy()
    {
        // 清除残留协程
        if (_destroyCoroutine != null)
        {
            StopCoroutine(_destroyCoroutine);
        }
        
    }

    private void OnTriggerEnter(Collider other)
    {
        // 跳过施法者碰撞
        if (other == _casterCollider) return;
          
        // A dashing player is not damaged, and the projectile is not destroyed, so it keeps
        // flying.
        if (other.CompareTag("Player"))
        {
            // 玩家闪避
            if(ECC.IsDash)
            {
                // 触发时间膨胀
                TimeManager.Instance.DoSlowMotion();
                // 回复法力
                PlayerHealth.Instance.AddMana(10);
                
                return;
            }
            
            
            // PlayerHealth is looked up on the collider's own GameObject only.
            other.GetComponent<PlayerHealth>()?.TakeDamage(_damage);
            Destroy(gameObject);
        }
        else if (!other.isTrigger)
        {
            // Triggers are passed through; any solid collider ends the projectile.
            Destroy(gameObject);
        }
    } 
}
