/*
 * Acts as an arrival point. On Awake, if GameManager's teleport flag is set, the tagged Player
 * moves to this object's position and the flag is cleared, so the move happens once per flag.
 */
using UnityEngine;

public class TPScene2 : MonoBehaviour
{
    GameObject player;
    KinematicCharacterController.Examples.ExampleCharacterController ECC;
    private void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        ECC = player.GetComponent<KinematicCharacterController.Examples.ExampleCharacterController>();
        TP();
    }
    public void TP()
    {
        if (GameManager.Instance.GetTP())
        {
            ECC.TeleportToPosition(transform.position); 
            GameManager.Instance.NOTP();
            return;
        }
        else
        {
            return;
        }
    }
}
