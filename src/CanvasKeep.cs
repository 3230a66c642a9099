/*
 * Keeps the object carrying this component, with its children, alive across scene loads.
 */
using UnityEngine;

public class CanvasKeep : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
