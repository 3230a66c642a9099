/*
 * Tracks enemy health with floating damage numbers, a short invulnerability window after each hit
 * and a one-time death sequence. TakeDamage lowers HP through the clamped HP setter, which raises
 * OnHealthChanged. It spawns a number, starts the invincibility coroutine, and then either plays
 * Hit or, the first time HP reaches zero, drops items, closes the attack collider, triggers Dead,
 * swaps the music and destroys the object after deathDelay.
 */
using System.Collections;
using DamageNumbersPro;
using KinematicCharacterController.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemyHealth : Health
{
    Animator _animator;

    [SerializeField] float deathDelay = 5f;

    [SerializeField] public float MaxHP = 100f;
    public float _currentHP;

    public DamageNumber damageNumberPrefab;
    public AttackTestDamg ATD;

    // 受伤无敌：无敌开启期间不扣血
    public bool isInvincible = false;
    public float invincibleDuration = 0.25f; // 秒，按需要调
    
    //刷新物品复活只执行一次
    public bool DeadItem=true;

    public event System.Action<float> OnHealthChanged;

    void Awake()
    {

        _animator = GetComponent<Animator>();
        ATD = GetComponentInChildren<AttackTestDamg>();

        InitPrefab();
        
        DeadItem = true;
    }

    /// <summary>
    /// Clamps into [0, MaxHP] and skips the event when nothing changes: with 10 HP left a 25-point
    /// hit stores 0, and a later hit at 0 raises no event.
    /// </summary>
    public override float HP
    {
        get => _currentHP;
        set
        {
            float clampedValue = Mathf.Clamp(value, 0, MaxHP);
            if (Mathf.Approximately(_currentHP, clampedValue)) return;

            _currentHP = clampedValue;
            OnHealthChanged?.Invoke(_currentHP);
        }
    }

    private void InitPrefab()
    {
        Debug.Log("this initPrefab");
        damageNumberPrefab = Resources.Load<DamageNumberMesh>("Prefabs/Panel/Enemy/DamageNumber");
        if (damageNumberPrefab == null)
        {
            Debug.Log("damageNumberPrefab == null");
        }
    }

    void Start()
    {
        // The field is written directly and the event raised by hand, so subscribers get the full
        // value even though the setter would see no change.
        _currentHP = MaxHP;
        OnHealthChanged?.Invoke(_currentHP);
    }

    public void TakeDamage(float damage)
    {
        // While invincible, the HP loss, number and coroutine are skipped, but the death and Hit
        // branches below still run.
        if (!isInvincible)
        {
            HP -= damage;
            Debug.Log($"受伤: -{damage} | 剩余 HP: {HP}");

            damageNumberPrefab.Spawn(transform.position  + Vector3.up * 2f, damage);

            StartCoroutine(InvincibilityCoroutine());
        }
        
        //进入死亡
        if (HP <= 0 &&DeadItem)
        {
            // Clearing the flag first makes this block run once; later hits on a zero-HP enemy
            // match neither branch.
            DeadItem = false;
            
            //掉落物品
            GameManager.Instance.GetMainItemRandom1(5);
            //随机物品
            int r = UnityEngine.Random.Range(1, 3);
            // r is 1 or 2, so one or two extra items drop, each a lottery or food item with even
            // odds.
            for (int i = 0; i < r; i++)
            {
                int a= UnityEngine.Random.Range(1, 3);
                if (a == 1)
                {
                    GameManager.Instance.GetLotteryRandom1(true);
                }
                else if(a==2)
                {
                    GameManager.Instance.GetFoodRandom1(true);
                }
                
                
            }


            // The interrupted attack clip never closes its zone, so the corpse could still hit.
            ATD.CloseColider();
            _animator.SetTrigger("Dead");
            //切换音乐-boss死亡
            AudioManager.StopAudio(AudioName.夜幕永不终结);
            AudioManager.PlayAudio(AudioName.山霁浮古今);
            
            StartCoroutine(DieWithDelay());
        }
        else if (HP > 0)
        {
            ATD.CloseColider();
            _animator.Play("Hit");
        }

    }

    private bool HasAnimationState(string stateName) //现在没用到
    {
        if (_animator == null) return false;
        int hash = Animator.StringToHash(stateName);
        return _animator.HasState(0, hash);
    }

    private IEnumerator InvincibilityCoroutine()
    {
        isInvincible = true;
        float _startTime = Time.time;

        // Polling Time.time follows scaled time, so during TimeManager slow motion the 0.25-second
        // window lasts longer in real time.
        while (Time.time < _startTime + invincibleDuration)
        {
            yield return null; // 等下一帧继续检查时间
        }

        isInvincible = false;
        Debug.Log("无敌状态结束");
    }
    
    private IEnumerator DieWithDelay()
    {
        // The wait is in scaled time. Destroy then disables the object, which fires PooledEnemy's
        // callback if this enemy came from a spawner pool.
        yield return new WaitForSeconds(deathDelay);
        Destroy(gameObject);
    }
}
