/*
 * Binds two volume sliders to the BGM and SFX exposed parameters of an AudioMixer loaded from
 * Resources. It also wires Back, which returns to MainPanel and resumes time, and Exit, which
 * quits the application.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettingPanel : BasePanel
{
    #region UI
    private Transform UIBack;
    private Slider UIBGMSlider;
    private Slider UISFXSlider;
    private Transform UIExitGame;
    private AudioMixer audioMixer;
    #endregion
    private float bgmValue;
    private float sfxValue;
    protected override void Awake()
    {
        base.Awake();
        InitUI();
    }
    private void Start()
    {
    }
    private void InitUI()
    {
        audioMixer = Resources.Load<AudioMixer>("Music/AudioMixer");
        if (audioMixer == null)
        {
            Debug.Log("audioMixer == NULL");
        }
        else
        {
            Debug.Log("audioMixer = !NULL");
        }

        InitUIName();
        InitClick();
    }
    private void InitUIName()
    {
        UIBack = transform.Find("Center/Back");
        UIBGMSlider = transform.Find("Center/BGMSlider").GetComponent<Slider>();
        UISFXSlider = transform.Find("Center/SFXSlider").GetComponent<Slider>();
        UIExitGame = transform.Find("Center/ExitGame");
        audioMixer.GetFloat("BGM",out bgmValue);
        audioMixer.GetFloat("SFX", out sfxValue);
        Debug.Log(bgmValue);
        // The sliders are set before their listeners exist, so this initial sync writes nothing
        // back to the mixer.
        UIBGMSlider.value = bgmValue;
        UISFXSlider.value = sfxValue;
        // 为每个滑条添加事件监听器，动态调节大小
        UIBGMSlider.onValueChanged.AddListener((value) =>
        {
            // Slider values reach the mixer unchanged, so the slider range must use the
            // parameter's units. At the slider's minimum the value drops to -80 dB, the mixer's
            // silent floor; for example, a minValue of -40 is sent as -80.
            audioMixer.SetFloat("BGM", value);
            if (value == UIBGMSlider.minValue)
            {
                audioMixer.SetFloat("BGM", -80f);
            }
        });

        UISFXSlider.onValueChanged.AddListener((value) =>
        {
            audioMixer.SetFloat("SFX", value);
            if (value == UISFXSlider.minValue)
            {
                audioMixer.SetFloat("SFX", -80f);
            }
        });
    }

    private void InitClick()
    {
        UIBack.GetComponent<Button>().onClick.AddListener(OnClickBack);
        UIExitGame.GetComponent<Button>().onClick.AddListener(OnClickExitGame);
    }
    private void OnClickExitGame()
    {
        Debug.Log("退出游戏");
        Application.Quit();
    }
    private void OnClickBack()
    {
        ClosePanel();
        UIManager.Instance.OpenPanel("MainPanel");
        TimeManager.Instance.ResumeGame();
        Debug.Log("OnClickBack");
    }
}
