/*
 * Base health component; EnemyHealth overrides its virtual HP with clamped storage.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    public virtual float HP { get; set; }

}
