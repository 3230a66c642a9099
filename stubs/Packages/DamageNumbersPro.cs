// Stand-in for the Damage Numbers Pro package, written from the game's calls. Not the package: Spawn clones the
// number prefab at a point, holding the number, and the clone removes itself after its lifetime; nothing is drawn.
using UnityEngine;

namespace DamageNumbersPro
{
    public class DamageNumber : MonoBehaviour
    {
        public float number;
        public float lifetime = 1f;

        public DamageNumber Spawn(Vector3 newPosition, float newNumber)
        {
            DamageNumber spawned = Instantiate(this, newPosition, Quaternion.identity);
            spawned.number = newNumber;
            return spawned;
        }

        void Update()
        {
            if ((lifetime -= Time.deltaTime) <= 0) Destroy(gameObject);
        }
    }

    public class DamageNumberMesh : DamageNumber
    {
    }
}
