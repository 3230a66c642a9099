/*
 * Runs the in-game HUD panel. Awake finds the child widgets by path and wires the button clicks.
 * Start reads the PlayerHealth and GameManager singletons, fills the HP and MP sliders and
 * subscribes to change and item events, which OnDestroy removes again. Each frame, Update shows or
 * hides the interaction prompt and refreshes three cooldown readouts. Menu buttons close this
 * panel, open another through UIManager and pause the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using KinematicCharacterController.Examples;
using UnityEngine.SceneManagement;

public class MainPanel : BasePanel
{
    private Transform UIGlobe; // 地球
    private Transform UITask; // 任务
    private Transform UIPackage; // 包裹
    private Transform UISetting; // 设置
    private Transform UIChat; // 聊天
    private Transform UIUidText; // UID文本
    private Transform UILottery; // 抽奖

    private Transform UISkill1ReadyIcon;// 技能1
    private Transform UISkill1CDText;// 技能1
    private Transform UISkill2ReadyIcon;// 技能2
    private Transform UISkill2CDText;// 技能2
    private Transform UIDashReadyIcon;// 闪避
    private Transform UIDashCDText;// 闪避

    private Transform UIInteractable; // 交互面板
    private Transform UIInteractableText; // 交互文本
    private Transform UIInteractableButton; // 交互按钮
    private Transform UIGetItemContent; // 显示获取物品
    private Transform UIPlayerState; // 显示玩家状态
    private Transform UIMiniMap; // 显示小地图

    private Slider UIHPSlider; // HP
    private Slider UIMPSlider; // MP

    private PlayerHealth _playerHealth;
    private PlayerHealth _playerMP;
    private GameManager _gameManager;

    private ExampleCharacterController _playerController;
    /// <summary>
    /// Seconds an acquired-item row stays on screen. WaitForSeconds counts scaled time, so the wait
    /// does not finish while timeScale is zero.
    /// </summary>
    [SerializeField] private float displayDuration = 5f; // 显示持续时

    protected override void Awake()
    {
        base.Awake();
        // Lookup and click wiring happen in Awake, so the widgets are set before Start and Update
        // use them.
        InitUI();
    }

    // Start is called before the first frame update
    private void Start()
    {
        // If no controller is found in the scene, the cooldown readouts are never refreshed.
        _playerController = FindObjectOfType<ExampleCharacterController>();
        _playerHealth = PlayerHealth.Instance;
        _gameManager = GameManager.Instance;

        // On this early return nothing is subscribed and the sliders keep their prefab values, but
        // Update still runs.
        if (_playerHealth == null || _gameManager == null)
        {
            Debug.Log("Instance is null");
            return;
        }

        Debug.Log($"MainPanel Awake: {GetInstanceID()}");

        // 初始化玩家HP
        UIHPSlider.minValue = 0;
        // The maxima are read only here; the change handlers below only move the slider values.
        UIHPSlider.maxValue = _playerHealth.MaxHealth;
        UIHPSlider.value = _playerHealth.Health;
        // 初始化玩家MP
        UIMPSlider.minValue = 0;
        UIMPSlider.maxValue = _playerHealth.MaxMana;
        UIMPSlider.value = _playerHealth.Mana;

        _playerHealth.OnHealthChanged += UpdateHealthDisplay;
        _playerHealth.OnManaChanged += UpdateMPDisplay;
        _gameManager.OnItemsAcquired += ShowAcquiredItems;

        // The minimap shows a render texture loaded from Resources at Camera/MapCamera.
        UIMiniMap.GetComponent<RawImage>().texture = Resources.Load<RenderTexture>("Camera/MapCamera");

        // The prompt starts hidden; after this, Update decides its visibility every frame.
        CloseInteractableUI();

    }

    private void UpdateHealthDisplay(float newHealth)
    {
        if (UIHPSlider != null)
        {
            UIHPSlider.value = newHealth;
            Debug.Log($"UI更新HP: {newHealth}");
        }
    }

    private void UpdateMPDisplay(float newMP)
    {
        if (UIMPSlider != null)
        {
            UIMPSlider.value = newMP;
            Debug.Log($"UI更新MP: {newMP}");
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the singletons' events from calling handlers on a destroyed panel.
        if (_playerHealth != null)
        {
            _playerHealth.OnHealthChanged -= UpdateHealthDisplay;
            _playerHealth.OnManaChanged -= UpdateMPDisplay;
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnItemsAcquired -= ShowAcquiredItems;
        }
        Debug.Log($"MainPanel Destroyed: {GetInstanceID()}");

        StopAllCoroutines();
    }

    private void InitUI()
    {
        InitUIName();
        InitClick();
    }

    private void InitUIName()
    {
        // Transform.Find returns null for a missing path, and InitClick then fails on it, so these
        // paths must match the prefab hierarchy.
        UIGlobe = transform.Find("LeftTop/Globe");
        UITask = transform.Find("LeftTop/Task");
        UIPackage = transform.Find("RightTop/Package");
        UISetting = transform.Find("RightTop/Setting");
        UILottery = transform.Find("RightTop/Lottery");

        UIPlayerState = transform.Find("RightTop/PlayerState");
        UIChat = transform.Find("LeftBottom/Chat");
        UIUidText = transform.Find("RightBottom/UidText");

        UISkill1ReadyIcon = transform.Find("RightBottom/Skill1/Skill1Icon/ready");
        UISkill1CDText = transform.Find("RightBottom/Skill1/cd");

        UISkill2ReadyIcon = transform.Find("RightBottom/Skill2/Skill2Icon/ready");
        UISkill2CDText = transform.Find("RightBottom/Skill2/cd");

        UIDashReadyIcon = transform.Find("RightBottom/Dash/DashIcon/ready");
        UIDashCDText = transform.Find("RightBottom/Dash/cd");


        UIInteractable = transform.Find("RightCenter/Interactable");
        UIInteractableText = transform.Find("RightCenter/Interactable/Text");
        UIInteractableButton = transform.Find("RightCenter/Interactable/Button");
        UIGetItemContent = transform.Find("LeftBottom/GetItemScroll/Viewport/Content");
        UIMiniMap = transform.Find("LeftTop/MiniMap");

        UIHPSlider = transform.Find("CenterBottom/HPSlider").GetComponent<Slider>();
        UIMPSlider = transform.Find("CenterBottom/MPSlider").GetComponent<Slider>();
    }

    private void InitClick()
    {
        UIGlobe.GetComponent<Button>().onClick.AddListener(OnClickGlobe);
        UITask.GetComponent<Button>().onClick.AddListener(OnClickTask);
        UIPackage.GetComponent<Button>().onClick.AddListener(OnClickPackage);
        UISetting.GetComponent<Button>().onClick.AddListener(OnClickSetting);
        UIPlayerState.GetComponent<Button>().onClick.AddListener(onClickPlayerState);
        UIChat.GetComponent<Button>().onClick.AddListener(OnClickChat);
        UILottery.GetComponent<Button>().onClick.AddListener(OnClickLottery);
        UIInteractableButton.GetComponent<Button>().onClick.AddListener(OnClickInteractableButton);
    }

    private void onClickPlayerState()
    {
        Debug.Log("onClickPlayerState");

        Scene currentScene = SceneManager.GetActiveScene();
        int currentSceneIndex = currentScene.buildIndex;
        // The current build index goes to GameManager before LoadScene replaces the active scene;
        // then build index 1 is loaded.
        GameManager.Instance.ThisSceneIndex(currentSceneIndex);
        ClosePanel();
        SceneManager.LoadScene(1);
    }

    public void OpenInteractableUI(IInteractable interactable)
    {
        // While a target is in range this runs every frame, so the text always follows the object
        // PlayerInteract returns.
        UIInteractableText.GetComponent<TextMeshProUGUI>().text = interactable.GetInteractText();
        UIInteractable.gameObject.SetActive(true);
    }

    public void CloseInteractableUI()
    {
        UIInteractable.gameObject.SetActive(false);
    }

    private void OnClickInteractableButton()
    {
        Debug.Log("OnClickInteractableButton");
    }

    private void OnClickLottery()
    {
        // Destroy takes effect at the end of the frame, so the calls after ClosePanel still run.
        // The package and setting buttons use the same close, open and pause order.
        ClosePanel();
        UIManager.Instance.OpenPanel("LotteryPanel");
        TimeManager.Instance.PauseGame();
        Debug.Log("OnClickLottery");
    }

    private void OnClickChat()
    {
        Debug.Log("OnClickChat");
    }

    private void OnClickGlobe()
    {
        Debug.Log("OnClickGlobe");
    }

    private void OnClickTask()
    {
        Debug.Log("OnClickTask");
    }

    private void OnClickPackage()
    {
        ClosePanel();
        UIManager.Instance.OpenPanel("PackagePanel");
        TimeManager.Instance.PauseGame();
        Debug.Log("OnClickPackage");
    }

    private void OnClickSetting()
    {
        ClosePanel();
        UIManager.Instance.OpenPanel("SettingPanel");
        TimeManager.Instance.PauseGame();
        Debug.Log("OnClickSetting");
    }

    // Update is called once per frame
    private void Update()
    {
        // Prompt visibility is rebuilt every frame from PlayerInteract, with no state kept between
        // frames.
        if (PlayerInteract.Instance.GetInteractableObject() != null)
        {
            OpenInteractableUI(PlayerInteract.Instance.GetInteractableObject());
        }
        else
        {
            CloseInteractableUI();
        }

        UpdateSkill1CDDisplay();
        UpdateSkill2CDDisplay();
        UpdateDashCDDisplay();
    }


    private void UpdateSkill1CDDisplay()
    {
        if (_playerController != null && UISkill1CDText != null)
        {
            float remainingCD = _playerController.Skill1CD;
            // A value at or below zero counts as ready. Example: 2.36 shows 2.4s with the ready
            // icon hidden, and 0 shows Ready with the icon shown. Skill 2 and dash follow the same
            // rule.
            if (remainingCD > 0)
            {
                UISkill1CDText.GetComponent<TextMeshProUGUI>().text = remainingCD.ToString("0.0") + "s";
                UISkill1ReadyIcon.gameObject.SetActive(false);
            }
            else
            {
                UISkill1CDText.GetComponent<TextMeshProUGUI>().text = "Ready";
                UISkill1ReadyIcon.gameObject.SetActive(true);
            }
        }
    }

    private void UpdateSkill2CDDisplay()
    {
        if (_playerController != null && UISkill2CDText != null)
        {
            float remainingCD = _playerController.Skill2CD;
            if (remainingCD > 0)
            {
                UISkill2CDText.GetComponent<TextMeshProUGUI>().text = remainingCD.ToString("0.0") + "s";
                UISkill2ReadyIcon.gameObject.SetActive(false);
            }
            else
            {
                UISkill2CDText.GetComponent<TextMeshProUGUI>().text = "Ready";
                UISkill2ReadyIcon.gameObject.SetActive(true);
            }
        }
    }

    private void UpdateDashCDDisplay()
    {
        if (_playerController != null && UIDashCDText != null)
        {
            float remainingCD = _playerController.DashCD;
            if (remainingCD > 0)
            {
                UIDashCDText.GetComponent<TextMeshProUGUI>().text = remainingCD.ToString("0.0") + "s";
                UIDashReadyIcon.gameObject.SetActive(false);
            }
            else
            {
                UIDashCDText.GetComponent<TextMeshProUGUI>().text = "Ready";
                UIDashReadyIcon.gameObject.SetActive(true);
            }
        }
    }

    private void ShowAcquiredItems(List<PackageLocalItem> items)
    {
        if (this == null)
        {
            Debug.Log("this is null");
        }
        // A Unity object compares equal to null once destroyed. These checks drop item events that
        // arrive while the panel is disabled, inactive or gone.
        if (this == null || !this.isActiveAndEnabled || UIGetItemContent == null)
        {
            Debug.Log("ShowAcquiredItems NULL1");
            return;
        }
        if (!this.gameObject.activeInHierarchy || this == null)
        {
            Debug.Log("ShowAcquiredItems NULL2");
            return;
        }
        foreach (var localItem in items)
        {
            // Items with no table entry get no row.
            PackageTableItem tableItem = GameManager.Instance.GetPackageItemById(localItem.id);
            if (tableItem != null)
            {
                // The prefab is loaded again for each item. A failed load logs an error and skips
                // only that item.
                GameObject prefab = Resources.Load<GameObject>("Prefabs/Panel/MainMnues/GetItem");
                if (prefab == null)
                {
                    Debug.LogError($"GetItem预制体加载失败！请检查Resources路径");
                    continue;
                }

                GameObject itemObj = Instantiate(prefab, UIGetItemContent);
                SetupItemUI(itemObj, tableItem, localItem);
                // Each row gets its own timer, so rows from one event disappear together and later
                // rows stay their full time.
                StartCoroutine(DestroyAfterDelay(itemObj));
            }
        }
    }

    private void SetupItemUI(GameObject itemObj, PackageTableItem tableItem, PackageLocalItem localItem)
    {
        try
        {
            // A missing child makes the GetComponent call throw. The catch logs it and leaves the
            // row with its prefab defaults, and the row is still removed on schedule.
            Image itemImage = itemObj.transform.Find("Image").GetComponent<Image>();
            TextMeshProUGUI itemText = itemObj.transform.Find("Text").GetComponent<TextMeshProUGUI>();

            // Example: name Sword with num 3 shows as Swordx3.
            itemText.text = $"{tableItem.name}" + $"x{localItem.num}";
            StartCoroutine(LoadItemImage(tableItem.imagePath, itemImage));
        }
        catch (Exception ex)
        {
            Debug.LogError($"UI组件查找失败: {ex.Message}");
        }
    }

    private IEnumerator LoadItemImage(string path, Image targetImage)
    {
        ResourceRequest request = Resources.LoadAsync<Sprite>(path);
        // Yielding the request resumes the coroutine once the asynchronous load finishes.
        yield return request;

        // The row may be destroyed during the load. A missing sprite at the path leaves the prefab
        // image in place.
        if (request.asset != null && targetImage != null)
        {
            targetImage.sprite = (Sprite)request.asset;
        }
    }

    private IEnumerator DestroyAfterDelay(GameObject target)
    {
        if(this == null)
        {
            yield break;
        }
        // If the panel is destroyed first, this wait ends with it. The row, as a child of the
        // panel, is destroyed along with it.
        yield return new WaitForSeconds(displayDuration);
        if (target != null) { Destroy(target); }

    }
}
