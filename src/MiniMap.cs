/*
 * Keeps the minimap camera over the player in x and z while holding its own height. It runs in
 * LateUpdate, so it follows the position the player has after this frame's movement.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour
{
    private GameObject playerObject;
    private Transform playerPosition;
    private static MiniMap _instance;

    void Awake()
    {
        // A reloaded scene's copy removes itself, so only the first minimap persists.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;

        playerObject = GameObject.FindGameObjectWithTag("PlayerRoot");
        playerPosition = playerObject.transform;
        DontDestroyOnLoad(gameObject);
    }
    void LateUpdate()
    {
        // 创建新Vector3保留原始y轴值
        Vector3 position = playerPosition.position;
        // Keeps the height set in the scene so the view distance never changes.
        position.y = transform.position.y;
        transform.position = position;
    }
}
