/*
 * Shows each equipped weapon as a card instantiated from the WeaponItem prefab under
 * RightCenter/Group. Every UpdatePlayerWeapon call clears the old cards and rebuilds the whole
 * list from EquipmentManager.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class PlayerWeapon : MonoBehaviour
{
    #region UI
    private Transform UIWeaponGroup;
    #endregion

    private GameObject weaponItemPrefab;

    #region WeaponItemData
    /// <summary>
    /// Display data for one card. AttackBonus carries the value stored in
    /// EquipmentManager.equippedItems, not a field of the package item.
    /// </summary>
    public struct WeaponItemData
    {
        public string Name;
        public float AttackBonus;
        public string Icon;
        public int Star;

        public WeaponItemData(string name, float attack, string icon, int star)
        {
            Name = name;
            AttackBonus = attack;
            Icon = icon;
            Star = star;
        }
    }
    #endregion
    #region Awake
    private void Awake()
    {
        InitUI();
        InitPrefab();
    }
    private void InitUI()
    {
        InitUIName();
    }
    private void InitUIName()
    {
        UIWeaponGroup = transform.Find("RightCenter/Group");
    }
    private void InitPrefab()
    {
        weaponItemPrefab = Resources.Load("Prefabs/Panel/PlayerState/WeaponItem") as GameObject;
        if (weaponItemPrefab == null)
        {
            Debug.Log("weaponItemPrefab == null");
        }
    }
    #endregion
    public void UpdatePlayerWeapon()
    {
        Debug.Log("UpdatePlayerWeapon");
        ClearExistingItems();
        CreateEquippedWeaponItems();
    }

    private void ClearExistingItems()
    {
        // Destroy takes effect at the end of the frame, so the old cards are still children while
        // the new ones are added.
        foreach (Transform child in UIWeaponGroup)
            Destroy(child.gameObject);
    }

    private void CreateEquippedWeaponItems()
    {
        Debug.Log("CreateEquippedWeaponItems");
        // 纯数据驱动
        foreach (var equippedWeaponData in EquipmentManager.Instance.equippedItems)
        {
            var itemGO = Instantiate(weaponItemPrefab, UIWeaponGroup);
            var weaponItem = itemGO.GetComponent<PlayerWeaponItem>();
            // Each entry's key is a local item's UId. That local item's id then leads to the
            // shared package item, which supplies the name, icon path and star count.
            var packageLocalItem = GameManager.Instance.GetPackageLocalItemByUId(equippedWeaponData.Key);
            var packageItem = GameManager.Instance.GetPackageItemById(packageLocalItem.id);
            // 构造数据结构
            var data = new WeaponItemData(
                name: packageItem.name,
                attack: equippedWeaponData.Value,
                icon: packageItem.imagePath,
                star: packageItem.star
            );

            weaponItem.Initialize(data, packageLocalItem);
        }
    }
}
