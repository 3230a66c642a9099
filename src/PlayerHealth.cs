/*
 * Keeps the player's health, mana and attack in one persistent singleton, applies damage with a
 * short invincibility window and a delayed death, and saves or restores the values through
 * PlayerPrefs. Each value is a GameResource whose maximum is base plus equipment bonus, and whose
 * current value is clamped to that maximum on every read and write. Awake fills in default bases,
 * Start then overwrites them from saved data, and quitting writes them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Examples;

public class PlayerHealth : MonoBehaviour
{
    #region 单例
    /// <summary>
    /// 单例
    /// </summary>
    public static PlayerHealth Instance { get; private set; }
    #endregion

    #region 序列化字段
    /// <summary>
    /// One stat. maxValue is derived and never stored. The two callbacks report current changes and
    /// maximum changes separately, and OnMaxValueChanged fires only from the bonus setter, not when
    /// baseValue is assigned directly.
    /// </summary>
    [System.Serializable]
    public class GameResource
    {
        public string name;
        public float baseValue;

        // 添加隐藏字段
        [SerializeField]
        private float _equipmentBonus;
        [SerializeField]
        private float _currentValue;

        public Action<float> OnCurrentValueChanged;
        public Action<float> OnMaxValueChanged;
    
        // 属性访问器
        public float equipmentBonus
        {
            get => _equipmentBonus;
            set
            {
                if (Mathf.Approximately(_equipmentBonus, value)) return;
                _equipmentBonus = value;
                OnMaxValueChanged?.Invoke(maxValue);
            }
        }

        public float currentValue
        {
            // After the bonus shrinks, the stored value can sit above the maximum, and reading
            // clamps it without writing back. Example: with base 100, bonus 20 and current 120,
            // setting the bonus to 0 reads 100, and restoring the bonus to 20 reads 120 again.
            get => Mathf.Clamp(_currentValue, 0, maxValue);
            set
            {
                float clampedValue = Mathf.Clamp(value, 0, maxValue);
                // This compares against the raw stored value, so a write that clamps to the same
                // amount raises no event. Example: at 100 of 100 health, healing by 10 clamps to
                // 100 and notifies nobody.
                if (Mathf.Approximately(_currentValue, clampedValue)) return;
                _currentValue = clampedValue;
                OnCurrentValueChanged?.Invoke(_currentValue);
            }
        }

        public float maxValue => baseValue + equipmentBonus;

        public void Initialize(float baseVal)
        {
            baseValue = baseVal;
            // Writes the field directly, so a resource starts full without raising
            // OnCurrentValueChanged.
            _currentValue = maxValue;
        }
    }

    [Header("角色资源")]
    [SerializeField] GameResource health = new GameResource { name = "Health" };
    [SerializeField] GameResource mana = new GameResource { name = "Mana" };
    [SerializeField] GameResource attackPower = new GameResource { name = "AttackPower" };

    [Header("战斗设置")]
    [SerializeField] float deathDelay = 1.5f;
    public float invincibleDuration = 0.25f;

    [Header("调试信息")]
    [SerializeField] private float _debugHealth;
    [SerializeField] private float _debugMana;
    [SerializeField] private float _debugAttack;
    [SerializeField] private float _debugHealthMax;
    [SerializeField] private float _debugManaMax;
    #endregion

    #region 公共字段
    public bool isInvincible = false;
    #endregion

    #region 私有字段
    Animator _animator;
    private ExampleCharacterController EKCC;
    private bool isDead;
    #endregion

    #region Unity生命周期
    void Awake()
    {
        // Only the first instance survives; any later copy destroys its whole GameObject before
        // initializing anything.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        InitializeResources();
        _animator = GetComponent<Animator>();
        EKCC = GetComponent<ExampleCharacterController>();
    }

    void Update()
    {
    }
    #endregion

    #region 初始化方法
    private void InitializeResources()
    {
        health.Initialize(100f);
        mana.Initialize(50f);
        attackPower.Initialize(20f);
        // The public AttackPower reads maxValue rather than this current value, so an attack bonus
        // shows up there at once.
        attackPower.currentValue = attackPower.maxValue;
    }
    #endregion

    #region 属性访问器
    public float Health => health.currentValue;
    public float Mana => mana.currentValue;
    public float AttackPower => attackPower.maxValue;
    public float MaxHealth => health.maxValue;
    public float MaxMana => mana.maxValue;
    #endregion

    #region 公共方法
    #region 数值修改接口
    public void ModifyHealth(float amount)
    {
        // Positive amounts heal and negative ones damage, clamped to 0..max. Example: 30 health
        // minus 50 gives 0.
        health.currentValue += amount;
    }

    public void ModifyMana(float amount)
    {
        mana.currentValue += amount;
    }

    public void SetHealthBonus(float bonus)
    {
        health.equipmentBonus = bonus;
    }

    public void SetManaBonus(float bonus)
    {
        mana.equipmentBonus = bonus;
    }

    public void SetAttackBonus(float bonus)
    {
        attackPower.equipmentBonus = bonus;
    }

    // 事件接口
    public event Action<float> OnHealthChanged
    {
        add => health.OnCurrentValueChanged += value;
        remove => health.OnCurrentValueChanged -= value;
    }

    public event Action<float> OnManaChanged
    {
        add => mana.OnCurrentValueChanged += value;
        remove => mana.OnCurrentValueChanged -= value;
    }

    /// <summary>
    /// Fires only on attackPower.currentValue changes. SetAttackBonus raises the resource's
    /// OnMaxValueChanged instead, which this class does not expose.
    /// </summary>
    public event Action<float> OnAttackChanged
    {
        add => attackPower.OnCurrentValueChanged += value;
        remove => attackPower.OnCurrentValueChanged -= value;
    }
    #endregion
    /// <summary>
    /// A hit taken while isInvincible is dropped, including its hit animation. An accepted hit
    /// opens a window during which no further hit is accepted, so only one window runs at a time.
    /// </summary>
    public void TakeDamage(float damage)
    {
        if (!isInvincible)
        {
            ModifyHealth(-damage);
            _animator.SetTrigger("IsHit");
            StartCoroutine(InvincibilityCoroutine());
        }

        // Checked even while invincible, so a hit at zero health still starts dying, but only once.
        if (Health <= 0 && !isDead)
        {
            StartCoroutine(DieWithDelay());
        }
    }
    public void UseMana(float amount)
    {
        ModifyMana(-amount);
    }

    #region 道具接口
    public void AddMana(float amount)
    {
        ModifyMana(amount);
    }

    public void AddHealth(float amount)
    {
        ModifyHealth(amount);
    }
    #endregion
    #endregion

    #region 协程
    private IEnumerator InvincibilityCoroutine()
    {
        isInvincible = true;
        // Time.time is scaled time, so the window stretches while Time.timeScale is lowered and
        // stalls at zero.
        float _startTime = Time.time;

        // 无敌持续期间等待
        while (Time.time < _startTime + invincibleDuration)
        {
            yield return null;
        }

        // 无敌结束
        isInvincible = false;
        Debug.Log("无敌状态结束");
    }
    #endregion
    #region 存档系统
    public void SaveGame()
    {
        // 保存基础属性
        PlayerPrefs.SetFloat("HealthBase", health.baseValue);
        // Only clamped values are written, and attack has no current value saved because
        // AttackPower comes from base and bonus alone.
        PlayerPrefs.SetFloat("HealthCurrent", Health);
        PlayerPrefs.SetFloat("HealthBonus", health.equipmentBonus);

        PlayerPrefs.SetFloat("ManaBase", mana.baseValue);
        PlayerPrefs.SetFloat("ManaCurrent", Mana);
        PlayerPrefs.SetFloat("ManaBonus", mana.equipmentBonus);

        PlayerPrefs.SetFloat("AttackBase", attackPower.baseValue);
        PlayerPrefs.SetFloat("AttackBonus", attackPower.equipmentBonus);

        // 保存装备
        EquipmentManager.Instance.SaveEquippedItems();
    }

    public void LoadGame()
    {
        // 加载基础属性（带默认值）
        health.baseValue = PlayerPrefs.GetFloat("HealthBase", 100f);
        health.equipmentBonus = PlayerPrefs.GetFloat("HealthBonus", 0f);
        health.currentValue = PlayerPrefs.GetFloat("HealthCurrent", MaxHealth);

        mana.baseValue = PlayerPrefs.GetFloat("ManaBase", 50f);
        mana.equipmentBonus = PlayerPrefs.GetFloat("ManaBonus", 0f);
        mana.currentValue = PlayerPrefs.GetFloat("ManaCurrent", MaxMana);

        attackPower.baseValue = PlayerPrefs.GetFloat("AttackBase", 20f);
        attackPower.equipmentBonus = PlayerPrefs.GetFloat("AttackBonus", 0f);

        // 加载装备
        EquipmentManager.Instance.LoadEquippedItems();
    }
    #endregion

    #region 死亡
    private IEnumerator DieWithDelay()
    {
        // isDead is set before the wait, so hits during deathDelay cannot start a second death,
        // and the disabled controller keeps the character still meanwhile.
        EKCC.enabled = false;
        isDead = true;
        _animator.SetTrigger("Die");
        yield return new WaitForSeconds(deathDelay);

        // 角色死亡逻辑
        HandlePlayerDeath();
    }
    private void HandlePlayerDeath()
    {
        // 实现玩家死亡逻辑
        Debug.Log("玩家死亡");
        Destroy(gameObject);
    }
    #endregion
    void Start()
    {
        // Start runs after Awake's InitializeResources, so saved values replace the defaults, and
        // any key missing from PlayerPrefs falls back to those same defaults.
        LoadGame();
    }
    void OnApplicationQuit()
    {
        SaveGame();
    }
}
