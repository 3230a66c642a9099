/*
 * Keeps the player's equipped items as a map from backpack uid to a bonus value, capped at
 * maxEquipSlots. EquipItem and UnequipItem change the map, then recompute the attack, health and
 * mana totals from backpack and table data. They push those totals to PlayerHealth and raise
 * OnEquipmentChanged. The map and slot cap are written to PlayerPrefs on quit and on destroy.
 * LoadEquippedItems restores them and drops any uid no longer in the backpack.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// 装备管理器
public class EquipmentManager : MonoBehaviour
{
    // 单例
    public static EquipmentManager Instance { get; private set; }
    // 装备回调
    public static event System.Action<string, bool> OnEquipmentChanged; // itemId, isEquipped

    [Header("装备设置")]
    // 最大装备数
    public int maxEquipSlots = 5;
    // 当前装备(装备Uid ，属性值)
    public Dictionary<string, float> equippedItems = new Dictionary<string, float>();

    /// <summary>
    /// These PlayerPrefs keys must stay the same between saving and loading, or saved equipment is
    /// not found.
    /// </summary>
    private const string EQUIP_KEY = "EquippedItems";
    private const string SLOTS_KEY = "EquipSlots";

    private void Awake()
    {
        // 单例赋值
        if (Instance != null && Instance != this)
        {
            // A second manager removes itself so Instance stays the first one created. The return
            // skips the singleton setup and package load below.
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        PackageLocalData.Instance.LoadPackage();
    }

    // 穿戴装备 传入背包装备Uid,属性加成值
    public bool EquipItem(string uid, float attackBonus)
    {
        // The slot check comes first. With 5 of 5 slots used, even an already-equipped uid gets
        // the "slot full" warning. On either refusal no event is raised.
        if (equippedItems.Count >= maxEquipSlots)
        {
            Debug.LogWarning("装备槽已满！");
            return false;
        }

        if (equippedItems.ContainsKey(uid))
        {
            Debug.LogWarning("装备 " + uid + " 已穿戴！");
            return false;
        }

        // 增加装备属性并增加玩家属性
        equippedItems.Add(uid, attackBonus);
        // Every change recomputes all three totals from scratch instead of adding or removing just
        // this item's bonus.
        UpdatePlayerAttackPower();
        // 传递 回调
        OnEquipmentChanged?.Invoke(uid, true);
        return true;
    }

    // 脱下装备 传入背包装备Uid
    public bool UnequipItem(string uid)
    {
        // 减少装备属性并减少玩家属性
        if (equippedItems.ContainsKey(uid))
        {
            
            equippedItems.Remove(uid);
            UpdatePlayerAttackPower();
            // 传递 回调
            OnEquipmentChanged?.Invoke(uid, false);
            return true;
        }
        Debug.LogWarning("未找到装备 " + uid + "！");
        return false;
    }

    // 获取当前装备总攻击加成
    public float GetTotalAttackBonus()
    {
        // The total comes from backpack and table data, not from the value stored per uid.
        // Example: a table attackBonus of 10 plus AttackPower states of 5 and 3 gives 18. A uid
        // missing from the backpack adds nothing.
        float total = 0;
        foreach (var uid in equippedItems.Keys)
        {
            // 找到Item并获取表格中属性
            PackageLocalItem item = GameManager.Instance.GetPackageLocalItemByUId(uid);
            if(item != null)
            {
                PackageTableItem item1 = GameManager.Instance.GetPackageItemById(item.id);
                total += item1.attackBonus;

                // 添加背包中装备增加的属性
                foreach(var states in item.states)
                {
                    // 遍历查找所有攻击力属性XXX%
                    if (states.bonusType == StatesType.AttackPower)
                    {
                        total += states.value;
                    }
                }
            }
            
        }
        return total;
    }

    // 获取当前装备总血量加成
    public float GetTotalAddHealth()
    {
        // Unlike attack, there is no table base value here; only MaxHealth states on the backpack
        // item count.
        float total = 0;
        foreach (var uid in equippedItems.Keys)
        {
            // 找到Item并获取表格中属性
            PackageLocalItem item = GameManager.Instance.GetPackageLocalItemByUId(uid);
            if (item != null)
            {
                // 添加背包中装备增加的属性
                foreach (var states in item.states)
                {
                    // 遍历查找所有血量属性
                    if (states.bonusType == StatesType.MaxHealth)
                    {
                        total += states.value;
                    }
                }
            }

        }
        return total;
    }

    // 获取当前装备总法力加成
    public float GetTotalAddMana()
    {
        // Mana follows the health rule, summing only MaxMana states.
        float total = 0;
        foreach (var uid in equippedItems.Keys)
        {
            // 找到Item并获取表格中属性
            PackageLocalItem item = GameManager.Instance.GetPackageLocalItemByUId(uid);
            if (item != null)
            {
                // 添加背包中装备增加的属性
                foreach (var states in item.states)
                {
                    // 遍历查找所有法力属性
                    if (states.bonusType == StatesType.MaxMana)
                    {
                        total += states.value;
                    }
                }
            }

        }
        return total;
    }

    // 更新玩家面板属性
    public void UpdatePlayerAttackPower()
    {
        // 遍历所有装备属性
        float attackPower = GetTotalAttackBonus();
        // The totals are sent whole, so after the last item is unequipped all three are sent as 0.
        float healthPower = GetTotalAddHealth();
        float manaPower = GetTotalAddMana();

        // 应用到玩家系统
        PlayerHealth.Instance.SetAttackBonus(attackPower);
        PlayerHealth.Instance.SetHealthBonus(healthPower);
        PlayerHealth.Instance.SetManaBonus(manaPower);
    }

    #region 持久化存储

    // 游戏退出时保存数据
    private void OnApplicationQuit()
    {
        SaveEquippedItems();
    }
    
    /// <summary>
    /// Saves again on destroy so a scene unload also writes PlayerPrefs; a duplicate removing
    /// itself holds no equipment and saves nothing.
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this) SaveEquippedItems();
    }

    // 保存装备数据
    public void SaveEquippedItems()
    {
        // 保存最大槽数
        PlayerPrefs.SetInt(SLOTS_KEY, maxEquipSlots);

        // 保存装备列表（格式："uid|attackBonus,uid|attackBonus"）
        List<string> equipData = new List<string>();
        foreach (var item in equippedItems)
        {
            // Example: uid a1 with 12.5 becomes a1|12.5. Invariant culture keeps the dot on any
            // device locale, so the comma stays only a separator.
            string entry = $"{item.Key}|{item.Value.ToString(CultureInfo.InvariantCulture)}";
            equipData.Add(entry);
        }

        // An empty map saves an empty string, which loading treats as nothing equipped.
        PlayerPrefs.SetString(EQUIP_KEY, string.Join(",", equipData));
    }

    // 加载装备数据
    public void LoadEquippedItems()
    {
        // Clearing first makes a load replace the current equipment rather than merge with it.
        equippedItems.Clear();

        // 加载最大槽数
        maxEquipSlots = PlayerPrefs.GetInt(SLOTS_KEY, 5);

        // 加载装备列表
        string data = PlayerPrefs.GetString(EQUIP_KEY, "");
        if (!string.IsNullOrEmpty(data))
        {
            string[] entries = data.Split(',');
            foreach (string entry in entries)
            {
                // Skips empty pieces, such as those left by a trailing comma.
                if (string.IsNullOrEmpty(entry)) continue;

                string[] parts = entry.Split('|');
                // Entries that don't split into exactly a uid and a value are skipped without a
                // warning.
                if (parts.Length == 2)
                {
                    string uid = parts[0];
                    // Invariant culture on both sides, so a decimal comma never splits an entry.
                    if (float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float bonus))
                    {
                        // 验证装备是否存在于背包中
                        if (GameManager.Instance.GetPackageLocalItemByUId(uid) != null)
                        {
                            // Only uids still found in the backpack are restored.
                            equippedItems.Add(uid, bonus);
                        }
                    }
                }
            }
        }

        // 更新玩家属性
        UpdatePlayerAttackPower();
    }

    #endregion
}
