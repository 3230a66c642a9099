/*
 * Drives the player status screen. On open it calls GameManager.SetPlayerPosition, moves the
 * character to a fixed spot, and builds the state and weapon subpanels under Group from Resources
 * prefabs. Two tab buttons switch between the subpanels and also change the showcase animator and
 * the UI camera angle. Back teleports the character to GameManager.GetPlayerPosition(), reopens
 * MainPanel and loads the previous scene. Awake must find the transforms before Start instantiates
 * and refreshes the subpanels.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using KinematicCharacterController.Examples;
using UnityEngine.SceneManagement;

public class PlayerStateMainPanel : BasePanel
{
    #region UI
    private Transform UIState;
    private Transform UIWeapon;
    private Transform UIStateText; 
    private Transform UIStateImage;
    private Transform UIWeaponText; 
    private Transform UIWeaponImage; 
    private Transform UIBack;
    private Transform UIGroup;
    private GameObject StatePrefab;
    private Transform StatePanel;
    private GameObject WeaponPrefab;
    private Transform WeaponPanel;
    private ExampleCharacterController _playerController;
    public PlayerState playerState;
    public PlayerWeapon playerWeapon;
    Animator anim;
    #endregion
    public GameObject mainCamera;
    public UICamera uiCamera;
    //注册UI事件
    protected override void Awake()
    {
        base.Awake();
        InitUI();
        InitPrefab();
        _playerController = FindObjectOfType<ExampleCharacterController>();
        anim = GameObject.FindGameObjectWithTag("UIPlayer").GetComponent<Animator>();
        mainCamera = GameObject.FindGameObjectWithTag("UICamera");
        uiCamera = mainCamera.GetComponent<UICamera>();
        GameManager.Instance.SetPlayerPosition();
        _playerController.TeleportToPosition(new Vector3(-1376, 1, 0));
    }

    private void InitPrefab()
    {
        StatePrefab = Resources.Load("Prefabs/Panel/PlayerState/State") as GameObject;
        WeaponPrefab = Resources.Load("Prefabs/Panel/PlayerState/Weapon") as GameObject;
        if (StatePrefab == null|| WeaponPrefab   == null) {
            Debug.Log("Prefab == null");
        }
    }

    private void Start()
    {
        // InitPrefab only logs a missing prefab, so these guards are what skip instantiation.
        if (StatePrefab != null)
        {
            StatePanel = Instantiate(StatePrefab.transform, UIGroup);
        }

        if (WeaponPrefab != null)
        {
            WeaponPanel = Instantiate(WeaponPrefab.transform, UIGroup);
        }
        
        // These lookups run after instantiation so they find the components on the new subpanels.
        // GetComponentInChildren skips inactive objects by default, which is why the weapon panel
        // is hidden only after both lookups.
        playerState = GetComponentInChildren<PlayerState>();
        if (playerState != null)
        {
            playerState.UpdatePlayerState();
        }
        
        playerWeapon = GetComponentInChildren<PlayerWeapon>();
        if (playerWeapon != null)
        {
            playerWeapon.UpdatePlayerWeapon();
        }
        StatePanel.gameObject.SetActive(true);
        WeaponPanel.gameObject.SetActive(false);
    }

    #region 初始化
    private void InitUI()
    {
        InitUIName();
        InitClick();
    }
    private void InitUIName()
    {
        UIState = transform.Find("LeftCenter/Group/State");
        UIWeapon = transform.Find("LeftCenter/Group/Weapon");
        UIStateText = transform.Find("LeftCenter/Group/State/Text");
        UIStateImage = transform.Find("LeftCenter/Group/State/Image");
        UIWeaponText = transform.Find("LeftCenter/Group/Weapon/Text");
        UIWeaponImage = transform.Find("LeftCenter/Group/Weapon/Image");
        UIGroup = transform.Find("Group");
        UIBack = transform.Find("Back");
    }
    private void InitClick()
    {
        UIState .GetComponent<Button>().onClick.AddListener(OnClickState);
        UIWeapon.GetComponent<Button>().onClick.AddListener(OnClickWeapon);
        UIBack.GetComponent<Button>().onClick.AddListener(OnClickBack);
    }
    private void OnClickBack()
    {
        Debug.Log("OnClickBack");
        _playerController.TeleportToPosition(GameManager.Instance.GetPlayerPosition());
        ClosePanel();
        UIManager.Instance.OpenPanel("MainPanel");
        SceneManager.LoadScene(GameManager.Instance.GetPreSceneIndex());
    }

    private void OnClickWeapon()
    {
        Debug.Log("OnClickWeapon");
        // Highlights the weapon tab and unhighlights the state tab; OnClickState does the reverse.
        UIWeaponText.gameObject.SetActive(true);
        UIWeaponImage.gameObject.SetActive(true);
        UIStateText.gameObject.SetActive(false);
        UIStateImage.gameObject.SetActive(false);

        StatePanel.gameObject.SetActive(false);
        WeaponPanel.gameObject.SetActive(true);
        
        // The list is rebuilt on every visit, so it matches the current equipment.
        playerWeapon.UpdatePlayerWeapon();
        anim.SetBool("StartWeapon", true);
        anim.SetTrigger("StartWeaponT");
        // SwitchCameraPosition ignores requests while a move is running. Quick tab switches can
        // therefore change the panels while the camera stays at the other angle.
        uiCamera.SwitchCameraPosition(1);
    }

    private void OnClickState()
    {
        Debug.Log("OnClickState");
        UIWeaponText.gameObject.SetActive(false);
        UIWeaponImage.gameObject.SetActive(false);
        UIStateText.gameObject.SetActive(true);
        UIStateImage.gameObject.SetActive(true);

        StatePanel.gameObject.SetActive(true);
        WeaponPanel.gameObject.SetActive(false);
        
        playerState.UpdatePlayerState();
        anim.SetBool("StartWeapon", false);
        uiCamera.SwitchCameraPosition(0);
    }
    #endregion
}
