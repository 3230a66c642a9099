/*
 * Holds inspector flags for red and blue keys and a child transform used for plug following.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AN_HeroInteractive : MonoBehaviour
{
    [Tooltip("Are you have any key?")]
    public bool RedKey = false;

    [Tooltip("Are you have any key?")]
    public bool BlueKey = false;

    [Tooltip("Child empty object for plug following")]
    public Transform GoalPosition;
}
