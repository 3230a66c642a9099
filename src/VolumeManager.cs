/*
 * Keeps one persistent instance. It reads the Color Adjustments override from its Volume profile
 * and sets saturation to -45 while dashing and 10 afterward.
 */
using UnityEngine.Rendering;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class VolumeManager : MonoBehaviour
{
    public static VolumeManager Instance;
    public Volume volume;
    ColorAdjustments colorAdjustments;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Awake continues after the destroy call, so a duplicate still fetches its Volume.
            Destroy(gameObject);
        }

        volume = GetComponent<Volume>();
    }
    // Start is called before the first frame update
    void Start()
    {
        if (volume != null)
        {
            volume.profile.TryGet<ColorAdjustments>(out colorAdjustments);
        }
        else
        {
            Debug.LogError("请确保Volume Profile包含Color Adjustments效果");
        }
    }
    /// <summary>
    /// Start must have run first, since colorAdjustments is only assigned there.
    /// </summary>
    public void StartDashVolume()
    {   
        colorAdjustments.saturation.Override(-45f);
    }
    public void EndDashVolume()
    {
        colorAdjustments.saturation.Override(10f);
    }
}
