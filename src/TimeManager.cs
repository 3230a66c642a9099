/*
 * A persistent singleton that owns Time.timeScale. DoSlowMotion drops the scale to slowdownFactor,
 * and Update raises it back to 1 over slowdownLength real seconds. PauseGame and ResumeGame freeze
 * and restore the scale and fixed step, and recovery is suspended while paused.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public static TimeManager Instance { get; private set; }

    public float slowdownFactor = 0.05f; //慢动作越低越慢
    public float slowdownLength = 1;//持续性
    
    private bool _isPaused = false;
    private float _pausedTimeScale;
    private float _pausedFixedDeltaTime;
    
    void Awake()
    {
        // 单例初始化
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    
    void Update()
    {
        // 只有在非暂停状态下才执行恢复
        if (!_isPaused)
        {
            // unscaledDeltaTime keeps recovery independent of the slowed clock: with
            // slowdownLength 1, the scale climbs from 0.05 to 1 in about 0.95 real seconds.
            Time.timeScale += (1f / slowdownLength) * Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale, 0f, 1f);
            // Multiplying the 0.02 step by timeScale keeps physics steps 0.02 real seconds apart,
            // for example 0.001 game seconds at scale 0.05.
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
        }
    }
    
    public void DoSlowMotion()
    {
        // Ignored while paused, so slow motion cannot overwrite the zero scale.
        if (!_isPaused)
        {
            Time.timeScale = slowdownFactor;
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
        }
    }
    
    public void PauseGame()
    {
        // The saved scale may be mid slow-motion; ResumeGame restores exactly that, and Update
        // then continues recovering from it.
        if (_isPaused) return;
        
        // 保存当前时间比例供恢复使用
        _pausedTimeScale = Time.timeScale;
        _pausedFixedDeltaTime = Time.fixedDeltaTime;
        
        // 完全暂停
        Time.timeScale = 0f;
        Time.fixedDeltaTime = 0f;
        _isPaused = true;
        
        Debug.Log("游戏已暂停");
    }
    
    public void ResumeGame()
    {
        if (!_isPaused) return;
        
        // 恢复保存的时间比例
        Time.timeScale = _pausedTimeScale;
        Time.fixedDeltaTime = _pausedFixedDeltaTime;
        _isPaused = false;
        
        Debug.Log("游戏已恢复");
    }
}
