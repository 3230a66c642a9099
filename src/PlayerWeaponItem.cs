/*
 * Fills one weapon card with an icon loaded from Resources, the name, the attack value, a star row
 * and up to three unlocked bonus lines. It receives a WeaponItemData and the owning local item
 * from PlayerWeapon.CreateEquippedWeaponItems.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerWeaponItem : PlayerWeapon
{
    #region UI
    private Transform UIWeaponIcon;
    private Transform UIWeaponName;
    private Transform UIWeaponAttack;
    private Transform UIWeaponStar;
    private Transform UIWeaponState1Text;
    private Transform UIWeaponState2Text;
    private Transform UIWeaponState3Text;
    #endregion

    private void Awake()
    {
        InitUI();
    }
    private void InitUI()
    {
        InitUIName();
    }
    private void InitUIName()
    {
        UIWeaponIcon = transform.Find("WeaponIcon");
        UIWeaponName = transform.Find("Name");
        UIWeaponAttack = transform.Find("Attack");
        UIWeaponStar = transform.Find("StarsW");
        UIWeaponState1Text = transform.Find("Group/WeaponState1/Text");
        UIWeaponState2Text = transform.Find("Group/WeaponState2/Text");
        UIWeaponState3Text = transform.Find("Group/WeaponState3/Text");
    }

    public void Initialize(WeaponItemData data, PackageLocalItem packageLocalItem)
    {
        // 通过Icon的路径给UIWeaponIcon.GetComponent<Image>()赋值
        Texture2D icon = Resources.Load(data.Icon) as Texture2D;
        // The sprite spans the whole texture, with its pivot at the bottom-left corner.
        UIWeaponIcon.GetComponent<Image>().sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0, 0));
        UIWeaponName.GetComponent<TextMeshProUGUI>().text = data.Name;
        UIWeaponAttack.GetComponent<TextMeshProUGUI>().text = "攻击力：" + data.AttackBonus.ToString();
        RefreshStars(data);
        // The lines are cleared first, so a slot without an unlocked state shows nothing instead
        // of prefab text.
        UIWeaponState1Text.GetComponent<TextMeshProUGUI>().text = "";
        UIWeaponState2Text.GetComponent<TextMeshProUGUI>().text = "";
        UIWeaponState3Text.GetComponent<TextMeshProUGUI>().text = "";
        // States are sorted by unlock level, and those at or below the item's level fill the three
        // slots in order; a fourth such state raises index but matches no case. Example: an item
        // at level 5 with states unlocking at 1, 3 and 6 fills slots one and two and leaves slot
        // three blank.
        var sortedStates = packageLocalItem.states.OrderBy(s => s.unlockLevel).ToList();
        
        int index = 0;
        foreach (var state in sortedStates)
        {
            if (state.unlockLevel <= packageLocalItem.level)
            {
                string formatted = FormatState(state);
                switch (index)
                {
                    case 0:
                        UIWeaponState1Text.GetComponent<TextMeshProUGUI>().text = formatted;
                        break;
                    case 1:
                        UIWeaponState2Text.GetComponent<TextMeshProUGUI>().text =formatted;
                        break;
                    case 2:
                        UIWeaponState3Text.GetComponent<TextMeshProUGUI>().text = formatted;
                        break;
                }
                index++;
            }
        }
    }

    private string FormatState(WeaponStates state)
    {
        string typeName = state.bonusType switch
        {
            StatesType.MaxHealth => "最大生命",
            StatesType.MaxMana => "最大魔法",
            StatesType.AttackPower => "攻击加成",
            _ => "未知属性"
        };
            
        // Attack is shown as a whole number and the other stats with one decimal. Example:
        // AttackPower 7.6 gives "攻击加成 +8".
        string valueFormat = state.bonusType == StatesType.AttackPower ? "+{0:F0}" : "+{0:F1}";
        return $"{typeName} {string.Format(valueFormat, state.value)}";
    }
    public void RefreshStars(WeaponItemData data)
    {
        // Example: Star 3 with five child icons activates children 0 to 2 and hides children 3 and
        // 4.
        for (int i = 0; i < UIWeaponStar.childCount; i++)
        {
            Transform child = UIWeaponStar.GetChild(i);
            if (data.Star > i)
            {
                // 当 i+1 <= data.Star 时，显示子物体
                child.gameObject.SetActive(true);
            }
            else
            {
                // 当 i+1 > data.Star 时，隐藏子物体
                child.gameObject.SetActive(false);
            }
        }
    }
}
