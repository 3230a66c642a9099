using UnityEngine;

/// <summary>
/// Anything PlayerInteract can use with F; it must sit on the same GameObject as its collider.
/// </summary>
public interface IInteractable
{
    void Interact();
    string GetInteractText();
    Transform GetTransform();
}
