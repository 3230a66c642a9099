/*
 * Drives a world-space health bar for one enemy. Awake finds the lock markers and slider under
 * Center and links the enemy's health component and the main camera. Start fills the slider and
 * listens for health changes. LateUpdate keeps the bar above its target and turned toward the
 * camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : MonoBehaviour
{
    public Transform target; // 敌人的Transform
    public Vector3 worldOffset; // 头顶偏移量
    public Camera mainCamera;
    public RectTransform rectTransform;
    public EnemyHealth EnemyHealth;
    private Slider EnemySlider;

    GameObject UILock; // 敌人Lock
    GameObject UILockBottom; // 敌人Lock

    private void Awake()
    {
        InitUI();

        rectTransform = GetComponent<RectTransform>();
        EnemyHealth = GetComponentInParent<EnemyHealth>();
        mainCamera = Camera.main;
        // The bar sits two levels below the enemy, so it follows its grandparent.
        target = transform.parent.parent;
    }

    private void InitUI()
    {
        InitUIName();
    }

    private void InitUIName()
    {
        UILock = transform.Find("Center/Lock").gameObject;
        UILockBottom = transform.Find("Center/LockBottom").gameObject;
        EnemySlider = transform.Find("Center/EnemyHPSlider").GetComponent<Slider>();
    }

    private void Start()
    {
        EnemyHealth.OnHealthChanged += UpdateHealthDisplay;

        SetLockActiveFalse();

        EnemySlider.minValue = 0;
        // The slider range is 0 to MaxHP, so OnHealthChanged values go straight in with no
        // scaling.
        EnemySlider.maxValue = EnemyHealth.MaxHP;
        EnemySlider.value = EnemyHealth.HP;
    }

    private void UpdateHealthDisplay(float newHealth)
    {
        if (EnemySlider != null)
        {
            EnemySlider.value = newHealth;
            Debug.Log($"UI更新血量: {newHealth}");
        }
    }

    /// <summary>
    /// LateUpdate runs after every Update, so the bar uses the target's position after this frame's
    /// movement.
    /// </summary>
    void LateUpdate()
    {
        if(target == null || mainCamera == null)
        {
            return;
        }

        // 计算世界坐标
        rectTransform.position = target.position + worldOffset;

        // 始终面向摄像机
        Vector3 directionToCamera = mainCamera.transform.position - rectTransform.position;
        directionToCamera.y = 0; // 保持水平朝向
        // With the height zeroed, the bar only turns about the vertical axis. Its forward points
        // away from the camera, so the canvas front faces the viewer.
        rectTransform.rotation = Quaternion.LookRotation(-directionToCamera);
    }

    public void SetLockActiveTrue()
    {
        UILock.SetActive(true);
        UILockBottom.SetActive(true);
    }

    public void SetLockActiveFalse()
    {
        UILock.SetActive(false);
        UILockBottom.SetActive(false);
    }
}
