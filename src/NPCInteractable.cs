/*
 * Starts a dialogue when interacted with. It swaps MainPanel for TalkPanel and hands its dialogue
 * TextAsset to DialoguePanel. If that panel was not yet active, it activates it and puts the
 * player into dialogue state.
 */
using KinematicCharacterController.Examples;
using UnityEngine;

public class NPCInteractable : MonoBehaviour, IInteractable
{
    [SerializeField]
    private string interactText;
    public TextAsset dialogDataFile;

    #region IInteractable接口
    
    public void Interact()
    {
       Debug.Log("Interact"); 
       //打开对话菜单，禁用Player行为
       UIManager.Instance.ClosePanel("MainPanel");
       UIManager.Instance.OpenPanel("TalkPanel");
       DialoguePanel.Instance.SetNPCDialogData(dialogDataFile);
       Debug.Log(DialoguePanel.Instance.IsPanelActive());
       // This check stops a repeated press during a conversation from re-activating the panel or
       // setting dialogue state again.
       if (!DialoguePanel.Instance.IsPanelActive())
       {
           DialoguePanel.Instance.SetActivePanel();
           KinematicCharacterController.Examples.ExamplePlayer.Instance?.SetDialogueState(true);
           
       }

       
        
    }

    public string GetInteractText()
    {
        return interactText;
    }

    public Transform GetTransform()
    {
        return transform;
    }


    #endregion
}
