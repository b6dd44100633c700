using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screens are prefabs under Prefabs/UI, kept by name under the canvas object "UI". The last opened
/// screen that is still open is the top one.
/// </summary>
public class UIMgr : MonoSinglton<UIMgr>
{
    const string UI_PATH = "Prefabs/UI/";

    Dictionary<string, UIBase> loadedUIs = new Dictionary<string, UIBase>();
    List<UIBase> openedUIs = new List<UIBase>();

    public Transform UIRoot
    {
        get { return GameObject.Find("UI").transform; }
    }

    public float canvasWidth
    {
        get
        {
            float width = UIRoot.GetComponent<RectTransform>().sizeDelta.x;
            return width > 0 ? width : 750;
        }
    }

    public float canvasHeigth
    {
        get
        {
            float height = UIRoot.GetComponent<RectTransform>().sizeDelta.y;
            return height > 0 ? height : 1334;
        }
    }

    public UIBase TopUI
    {
        get
        {
            openedUIs.RemoveAll(ui => ui == null);
            return openedUIs.Count > 0 ? openedUIs[openedUIs.Count - 1] : null;
        }
    }

    /// <summary>
    /// A new or closed screen is shown in front of the others; an open one only gets OnView again.
    /// </summary>
    public T OpenUI<T>(string uiName) where T : UIBase
    {
        UIBase ui = FindUI<UIBase>(uiName);
        if (ui == null)
        {
            GameObject prefab = Resources.Load<GameObject>(UI_PATH + uiName);
            if (prefab == null)
            {
                Debug.LogError("Can't Load UI By Name = " + uiName);
                return null;
            }
            ui = Instantiate(prefab, UIRoot).GetComponent<UIBase>();
            ui.Identity = uiName;
            loadedUIs[uiName] = ui;
        }
        if (!openedUIs.Contains(ui))
        {
            openedUIs.Add(ui);
            ui.gameObject.SetActive(true);
            ui.transform.SetAsLastSibling();
        }
        ui.OnView();
        return ui as T;
    }

    /// <summary>
    /// Also finds a closed screen; null when it was never opened or was destroyed.
    /// </summary>
    public T FindUI<T>(string uiName) where T : UIBase
    {
        UIBase ui;
        if (loadedUIs.TryGetValue(uiName, out ui) && ui != null)
        {
            return ui as T;
        }
        return null;
    }

    /// <summary>
    /// destroy true destroys the screen, false only hides it. A screen that is not open is left alone.
    /// </summary>
    public void CloseUI(string uiName, bool destroy = false)
    {
        UIBase ui = FindUI<UIBase>(uiName);
        if (ui == null || !openedUIs.Contains(ui))
        {
            return;
        }
        openedUIs.Remove(ui);
        ui.OnDisview();
        if (destroy)
        {
            loadedUIs.Remove(uiName);
            Destroy(ui.gameObject);
        }
    }

    public void RemoveOpened(UIBase ui)
    {
        openedUIs.Remove(ui);
    }
}
