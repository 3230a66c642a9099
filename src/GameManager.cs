using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton: opens the HUD, hands out items from the PackageTable into the package,
/// and remembers the scene and player position to come back to.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    // 获得物品回调（MainPanel显示获得的物品）
    public event System.Action<List<PackageLocalItem>> OnItemsAcquired;

    private PackageTable packageTable;

    private int preSceneIndex;
    private bool isTP;
    private Vector3 playerPosition;

    private void Awake()
    {
        // A second copy, as when scene 0 is loaded again, removes itself.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        packageTable = Resources.Load<PackageTable>("TableData/PackageTable");
    }

    private void Start()
    {
        UIManager.Instance.OpenPanel(UIConst.MainPanel);
        AudioManager.PlayAudio(AudioName.山霁浮古今);
    }

    #region 表格与背包查询
    public PackageTableItem GetPackageItemById(int id)
    {
        foreach (PackageTableItem item in packageTable.DataList)
        {
            if (item.id == id)
            {
                return item;
            }
        }
        return null;
    }

    public PackageLocalItem GetPackageLocalItemByUId(string uid)
    {
        foreach (PackageLocalItem item in PackageLocalData.Instance.items)
        {
            if (item.uid == uid)
            {
                return item;
            }
        }
        return null;
    }

    public int GetItemCount(int id)
    {
        int count = 0;
        foreach (PackageLocalItem item in PackageLocalData.Instance.items)
        {
            if (item.id == id)
            {
                count += item.num;
            }
        }
        return count;
    }
    #endregion

    #region 获得与消耗物品
    // 随机一件武器（表格type 1），带随机词条
    public PackageLocalItem GetLotteryRandom1(bool showItems)
    {
        return AddItem(GetRandomTableItem(1), RollWeaponStates(), showItems);
    }

    // 随机一件食物（表格type 2）
    public PackageLocalItem GetFoodRandom1(bool showItems)
    {
        return AddItem(GetRandomTableItem(2), new List<WeaponStates>(), showItems);
    }

    // 指定表格id的物品，总是显示
    public PackageLocalItem GetMainItemRandom1(int id)
    {
        return AddItem(GetPackageItemById(id), new List<WeaponStates>(), true);
    }

    /// <summary>
    /// Takes one unit from a random entry of this id; an entry that reaches 0 is removed.
    /// </summary>
    public void RandomDeleteItem1(int id)
    {
        List<PackageLocalItem> items = PackageLocalData.Instance.items;
        List<PackageLocalItem> matches = items.FindAll(item => item.id == id);
        PackageLocalItem target = matches[Random.Range(0, matches.Count)];
        target.num--;
        if (target.num <= 0)
        {
            items.Remove(target);
        }
        PackageLocalData.Instance.SavePackage();
    }

    private PackageTableItem GetRandomTableItem(int type)
    {
        List<PackageTableItem> candidates = packageTable.DataList.FindAll(item => item.type == type);
        return candidates[Random.Range(0, candidates.Count)];
    }

    private PackageLocalItem AddItem(PackageTableItem tableItem, List<WeaponStates> states, bool showItems)
    {
        PackageLocalItem localItem = new PackageLocalItem
        {
            uid = System.Guid.NewGuid().ToString(),
            id = tableItem.id,
            num = tableItem.num,
            level = 1,
            states = states
        };
        PackageLocalData.Instance.items.Add(localItem);
        PackageLocalData.Instance.SavePackage();

        if (showItems)
        {
            OnItemsAcquired?.Invoke(new List<PackageLocalItem> { localItem });
        }
        return localItem;
    }

    /// <summary>
    /// 1 to 3 states of a random type, each worth 1 to 10, all unlocked at level 1: nothing raises an
    /// item's level, so a state locked above it would count in the totals without ever being shown.
    /// </summary>
    private List<WeaponStates> RollWeaponStates()
    {
        List<WeaponStates> states = new List<WeaponStates>();
        int count = Random.Range(1, 4);
        for (int i = 0; i < count; i++)
        {
            states.Add(new WeaponStates
            {
                bonusType = (StatesType)Random.Range(0, 3),
                value = Random.Range(1, 11),
                unlockLevel = 1
            });
        }
        return states;
    }
    #endregion

    #region 场景切换
    // 记录要返回的场景，并标记传送
    public void ThisSceneIndex(int index)
    {
        preSceneIndex = index;
        isTP = true;
    }

    public int GetPreSceneIndex()
    {
        return preSceneIndex;
    }

    public bool GetTP()
    {
        return isTP;
    }

    public void NOTP()
    {
        isTP = false;
    }

    public void SetPlayerPosition()
    {
        playerPosition = GameObject.FindGameObjectWithTag("Player").transform.position;
    }

    public Vector3 GetPlayerPosition()
    {
        return playerPosition;
    }
    #endregion
}
