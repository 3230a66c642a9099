using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器词条类型
/// </summary>
public enum StatesType
{
    MaxHealth,
    MaxMana,
    AttackPower,
}

/// <summary>
/// One rolled weapon bonus; the character screen lists it once the item's level reaches unlockLevel.
/// </summary>
[System.Serializable]
public class WeaponStates
{
    public StatesType bonusType;
    public float value;
    public int unlockLevel;
}

/// <summary>
/// One entry of the player's package; id points into PackageTable, uid is unique per entry.
/// </summary>
[System.Serializable]
public class PackageLocalItem
{
    public string uid;
    public int id;
    public int num;
    public int level;
    public List<WeaponStates> states;
}

/// <summary>
/// The player's package, saved in PlayerPrefs as one JSON string.
/// </summary>
public class PackageLocalData
{
    private const string PACKAGE_KEY = "PackageLocalData";

    private static PackageLocalData _instance;

    public static PackageLocalData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PackageLocalData();
            }
            return _instance;
        }
    }

    public List<PackageLocalItem> items;

    /// <summary>
    /// Always reads PlayerPrefs again, replacing the list held in memory.
    /// </summary>
    public List<PackageLocalItem> LoadPackage()
    {
        string json = PlayerPrefs.GetString(PACKAGE_KEY, "");
        if (string.IsNullOrEmpty(json))
        {
            items = new List<PackageLocalItem>();
        }
        else
        {
            items = JsonUtility.FromJson<PackageLocalData>(json).items;
        }
        return items;
    }

    public void SavePackage()
    {
        PlayerPrefs.SetString(PACKAGE_KEY, JsonUtility.ToJson(this));
    }
}
