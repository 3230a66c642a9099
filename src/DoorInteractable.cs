/*
 * A two-step door. Interact only plays the button animation, and ButtonOK, called from outside
 * this class, sets a flag. Update turns that flag into the door animation and a three-second
 * countdown. When the countdown ends, the current build index is stored in GameManager and build
 * index 2 is loaded.
 */
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DoorInteractable : MonoBehaviour,IInteractable
{
    [Serialize] 
    public Animator animButton;
    public Animator animDoor;
    float time = 3f;
    private bool StartLoad=false;
    
    bool buttonOK=false;
    
    private bool LoadOK=false;
    
    
    
    void Awake()
    {
        
    }

    private void Update()
    {
        // The flag is cleared in the same frame, so OpenDoor plays once per ButtonOK call.
        if (buttonOK)
        {
            animDoor.Play("OpenDoor");
            buttonOK = false;
            StartLoad = true;
        }


        if (StartLoad)
        {
            time -= Time.deltaTime;
        }
        
        // time starts at 3 and only falls while StartLoad is set, so this is reached three seconds
        // of scaled time after the door starts opening.
        if (time <= 0)
        {
            LoadOK = true;
            LoadScene();
        }
        
        
    }

    public void LoadScene()
    {
        if (LoadOK)
        {
            LoadOK = false;

            // 获取当前活动场景
            Scene currentScene = SceneManager.GetActiveScene();
// 获取场景构建索引
            int buildIndex = currentScene.buildIndex;

            // The index is passed on before loading, while the active scene is still the one
            // holding this door.
            GameManager.Instance.ThisSceneIndex(buildIndex);
            SceneManager.LoadScene(2);
        }

        
        
    }

    #region IInteractable借口

    public void Interact()
    {
        animButton.Play("TakeDoorButton");
    }

    public void ButtonOK()
    {
        buttonOK = true;
    }

    public string GetInteractText()
    {
        return "打开大门";
    }

    public Transform GetTransform()
    {
        return transform;
    }


    #endregion
    
}
