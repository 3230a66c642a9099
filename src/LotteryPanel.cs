/*
 * Panel for drawing a weapon: Awake finds the Draw, Back and Result children and hooks up their
 * buttons. A draw asks GameManager to add a random weapon to the package and writes its table name
 * into Result. Back closes the panel, reopens the main panel and resumes time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draw adds one random weapon to the package and shows its name.
/// </summary>
public class LotteryPanel : BasePanel
{
    #region UI
    private Transform UIDraw;
    private Transform UIBack;
    private Transform UIResult;
    #endregion

    protected override void Awake()
    {
        // base.Awake runs before the children are looked up.
        base.Awake();
        InitUI();
    }

    private void InitUI()
    {
        InitUIName();
        InitClick();
    }

    private void InitUIName()
    {
        UIDraw = transform.Find("Draw");
        UIBack = transform.Find("Back");
        UIResult = transform.Find("Result");
    }

    private void InitClick()
    {
        // Draw and Back must each have a Button, or hooking up the listeners fails here.
        UIDraw.GetComponent<Button>().onClick.AddListener(OnClickDraw);
        UIBack.GetComponent<Button>().onClick.AddListener(OnClickBack);
    }

    private void OnClickDraw()
    {
        // Passing true also raises GameManager's acquired-items event for this one item.
        PackageLocalItem item = GameManager.Instance.GetLotteryRandom1(true);
        UIResult.GetComponent<TextMeshProUGUI>().text = GameManager.Instance.GetPackageItemById(item.id).name;
        Debug.Log("OnClickDraw");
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
