using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the package, one row per entry; clicking a weapon row equips it, or unequips it when worn.
/// </summary>
public class PackagePanel : BasePanel
{
    #region UI
    private Transform UIBack;
    private Transform UIContent;
    #endregion
    private GameObject PackageItemPrefab;

    protected override void Awake()
    {
        base.Awake();
        InitUI();
        InitPrefab();
    }

    private void Start()
    {
        RefreshUI();
    }

    private void InitUI()
    {
        InitUIName();
        InitClick();
    }

    private void InitUIName()
    {
        UIBack = transform.Find("Back");
        UIContent = transform.Find("Content");
    }

    private void InitClick()
    {
        UIBack.GetComponent<Button>().onClick.AddListener(OnClickBack);
    }

    private void InitPrefab()
    {
        PackageItemPrefab = Resources.Load<GameObject>("Prefabs/Panel/Package/PackageItem");
    }

    private void RefreshUI()
    {
        // Destroy takes effect at frame end, so the old rows stay beside the new ones this frame.
        foreach (Transform child in UIContent)
        {
            Destroy(child.gameObject);
        }

        foreach (PackageLocalItem localItem in PackageLocalData.Instance.items)
        {
            PackageTableItem tableItem = GameManager.Instance.GetPackageItemById(localItem.id);
            bool isEquipped = EquipmentManager.Instance.equippedItems.ContainsKey(localItem.uid);

            GameObject row = Instantiate(PackageItemPrefab, UIContent);
            row.GetComponentInChildren<TextMeshProUGUI>().text = $"{tableItem.name} x{localItem.num}" + (isEquipped ? " (已装备)" : "");

            // 只有武器（表格type 1）可以穿戴
            if (tableItem.type == 1)
            {
                row.GetComponent<Button>().onClick.AddListener(() => OnClickWeapon(localItem.uid, tableItem.attackBonus));
            }
        }
    }

    private void OnClickWeapon(string uid, float attackBonus)
    {
        if (EquipmentManager.Instance.equippedItems.ContainsKey(uid))
        {
            EquipmentManager.Instance.UnequipItem(uid);
        }
        else
        {
            EquipmentManager.Instance.EquipItem(uid, attackBonus);
        }
        RefreshUI();
    }

    private void OnClickBack()
    {
        ClosePanel();
        UIManager.Instance.OpenPanel("MainPanel");
        // Resumes time, paused by MainPanel when it opened this panel.
        TimeManager.Instance.ResumeGame();
        Debug.Log("OnClickBack");
    }
}
