/*
 * On each F key press, collects every IInteractable on colliders within two units and calls
 * Interact on the nearest one. It persists as a single instance across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInteract:MonoBehaviour
{

     public static PlayerInteract Instance { get; private set; }

    void Awake()
    {
        // 单例初始化
        if (Instance != null && Instance != this)
        {
            // A second instance destroys its whole GameObject, not just this component, and the
            // first instance stays.
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            var interact = GetInteractableObject();
            if (interact != null)
            {
                interact.Interact();
            }
        }
    }



     public IInteractable GetInteractableObject()
    {
        List<IInteractable> interactableList = new List<IInteractable>();
        float interactRange = 2f;
        Collider[] colliderArray = Physics.OverlapSphere(transform.position, interactRange);
        foreach (var collider in colliderArray)
        {
            // TryGetComponent checks only the collider's own GameObject; an object with several
            // colliders is added once per collider, which does not change the nearest result.
            if (collider.TryGetComponent(out IInteractable interactable))
            {
                interactableList.Add(interactable);
            }
        }

        IInteractable closestInteractable = null;
        foreach (var interactable in interactableList)
        {
            if (closestInteractable == null)
            {
                closestInteractable = interactable;
            }
            else
            {
                // Distance is measured to each GetTransform position, not the collider surface, so
                // a large object can lose to a smaller one whose pivot is nearer.
                if (Vector3.Distance(transform.position, interactable.GetTransform().position) <
                    Vector3.Distance(transform.position, closestInteractable.GetTransform().position))
                {
                    closestInteractable = interactable;
                }
            }
        }

        return closestInteractable;
    }


}
