/*
 * Weapon base holding an attack value; Attack does nothing unless a subclass overrides it.
 */
using Unity.VisualScripting;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public float attackValue;
    public virtual void Attack(Collider other) { }
}
