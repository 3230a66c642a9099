/*
 * Base for UI panels. OpenPanel stores the key the panel was opened under and shows it. ClosePanel
 * flags the panel, hides it, destroys it and drops that key from UIManager's panel map.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasePanel : MonoBehaviour
{
    protected bool isRemove;//面板移除标志
    protected string name;

    protected virtual void Awake()
    {
    }
    public virtual void SetActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    public virtual void OpenPanel(string name)
    {
        this.name = name;
        SetActive(true);
    }
    public virtual void ClosePanel()
    {
        isRemove = true;
        SetActive(false);
        Destroy(this.gameObject);
        if (UIManager.Instance.panelDict.ContainsKey(name))
        {
            UIManager.Instance.panelDict.Remove(name);
        }
    }
}
