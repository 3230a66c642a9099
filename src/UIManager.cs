using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens panels by name from their Resources prefabs under the scene's Canvas and keeps the open
/// ones in panelDict; BasePanel.ClosePanel removes them again.
/// </summary>
public class UIManager
{
    private static UIManager _instance;

    public static UIManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UIManager();
            }
            return _instance;
        }
    }

    // 界面名称 -> 预制体路径
    private Dictionary<string, string> pathDict = new Dictionary<string, string>
    {
        { UIConst.MainPanel, "Prefabs/Panel/MainPanel" },
        { UIConst.TalkPanel, "Prefabs/Panel/TalkPanel" },
        { UIConst.SettingPanel, "Prefabs/Panel/SettingPanel" },
        { UIConst.PlayerStateMainPanel, "Prefabs/Panel/PlayerStateMainPanel" },
        { UIConst.PackagePanel, "Prefabs/Panel/PackagePanel" },
        { UIConst.LotteryPanel, "Prefabs/Panel/LotteryPanel" },
    };

    // 预制体缓存
    private Dictionary<string, GameObject> prefabDict = new Dictionary<string, GameObject>();

    // 已打开界面
    public Dictionary<string, BasePanel> panelDict = new Dictionary<string, BasePanel>();

    private Transform _uiRoot;

    /// <summary>
    /// Found again once the cached Canvas has been destroyed.
    /// </summary>
    private Transform UIRoot
    {
        get
        {
            if (_uiRoot == null)
            {
                _uiRoot = GameObject.Find("Canvas").transform;
            }
            return _uiRoot;
        }
    }

    public BasePanel OpenPanel(string name)
    {
        // A recorded panel that has been destroyed (Unity null) no longer counts as open.
        if (panelDict.TryGetValue(name, out BasePanel panel) && panel != null)
        {
            Debug.Log("界面已打开: " + name);
            return panel;
        }

        if (!pathDict.TryGetValue(name, out string path))
        {
            Debug.LogError("界面名称错误，或未配置路径: " + name);
            return null;
        }

        if (!prefabDict.TryGetValue(name, out GameObject panelPrefab))
        {
            panelPrefab = Resources.Load<GameObject>(path);
            prefabDict.Add(name, panelPrefab);
        }

        GameObject panelObject = Object.Instantiate(panelPrefab, UIRoot);
        panel = panelObject.GetComponent<BasePanel>();
        panelDict[name] = panel;
        panel.OpenPanel(name);
        return panel;
    }

    public bool ClosePanel(string name)
    {
        if (!panelDict.TryGetValue(name, out BasePanel panel) || panel == null)
        {
            Debug.Log("界面未打开: " + name);
            return false;
        }

        panel.ClosePanel();
        return true;
    }
}
