/*
 * Opens a chest on interaction: plays its open animation and particles, grants one to three random
 * items through GameManager, disables its box collider and destroys the object two seconds later.
 */
using UnityEngine;

public class ChestInteractable : MonoBehaviour,IInteractable
{
    Animator anim;
    [SerializeField] ParticleSystem openParticle;
    Collider colliderChest;
    void Awake()
    {
        anim = GetComponent<Animator>();
        colliderChest = GetComponent<BoxCollider>();
    }
    
    void OpenChest()
    {
        anim.Play("ChestOpen");
        openParticle.Play();
        AddRandomItemsToInventory(); // 打开时随机增加1到3个物品到背包
        Invoke("DestroyChest", 2f); // 在2秒后销毁物体
    }

    void AddRandomItemsToInventory()
    {
        int numberOfItems = Random.Range(1, 4); // 随机生成1到3个物品
        for (int i = 0; i < numberOfItems; i++)
        {
            
            // Integer Range excludes the upper bound, so r is 1 or 2 and each item is a lottery or
            // food item with even odds.
            int r = UnityEngine.Random.Range(1, 3);
            if (r == 1)
            {
                GameManager.Instance.GetLotteryRandom1(true);
            }
            else if(r==2)
            {
                GameManager.Instance.GetFoodRandom1(true);
            }
            
            Debug.Log("获取了Type为"+r+"的物品");
               
        }

        // Disabling the collider drops the chest from PlayerInteract's OverlapSphere search during
        // the two-second wait.
        colliderChest.enabled = false;

        Debug.Log("获取了" + numberOfItems + "件物品");
    }

    void DestroyChest()
    {
        Destroy(gameObject);
    }

    #region IInteractable接口

    public void Interact()
    {
        OpenChest();
    }

    public string GetInteractText()
    {
        return "打开宝箱";
    }

    public Transform GetTransform()
    {
        return transform;
    }

    #endregion
}
