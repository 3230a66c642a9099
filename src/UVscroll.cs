/*
 * Scrolls the main texture of the material at materialId each frame by elapsed time times the
 * per-axis speeds.
 */
using UnityEngine;

public class UVscroll : MonoBehaviour
{
    public float scrollSpeedX = 0.5f;
    public float scrollSpeedY = 0.5f;

    public int materialId;
 
    private Renderer rend;

    void Start()
    {
        rend = GetComponent<Renderer>();
    }

    void Update()
    {
        // At 0.5 speed after 4 s the offset is 2.
        float tileOffsetX = Time.time * scrollSpeedX;
        float tileOffsetY = Time.time * scrollSpeedY;

        rend.materials[materialId].SetTextureOffset("_MainTex", new Vector2(tileOffsetX, tileOffsetY));
    }
}
