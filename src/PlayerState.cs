/*
 * Writes the three stat labels of the player state view from the PlayerHealth singleton. The
 * labels are found by path in Awake and refreshed only when UpdatePlayerState is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerState : MonoBehaviour
{
    #region UI
    private Transform UIHPNumberText;
    private Transform UIAttackNumberText;
    private Transform UIManaNumberText;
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
        UIHPNumberText = transform.Find("RightCenter/State/PState/Group/Live/Num");
        UIAttackNumberText = transform.Find("RightCenter/State/PState/Group/Attack/Num");
        UIManaNumberText = transform.Find("RightCenter/State/PState/Group/Mana/Num");
    }
    public void UpdatePlayerState()
    {
        // 动态更新显示当前血量数据
        UIHPNumberText.GetComponent<TextMeshProUGUI>().text = PlayerHealth.Instance.Health.ToString() + " / " + PlayerHealth.Instance.MaxHealth.ToString();
        UIAttackNumberText.GetComponent<TextMeshProUGUI>().text = PlayerHealth.Instance.AttackPower.ToString();
        UIManaNumberText.GetComponent<TextMeshProUGUI>().text = PlayerHealth.Instance.Mana.ToString() + " / " + PlayerHealth.Instance.MaxMana.ToString();
    }
}
