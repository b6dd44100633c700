/*
 * Shows a short fading text tip through one lazily created instance under the UI root. Each call
 * stops the running fade and resets position, font, text and full alpha. The tip then fades to
 * transparent over HintTime and the instance is destroyed. Unity compares a destroyed instance
 * equal to null, so the next call creates a new one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Tips : MonoBehaviour
{

    public float HintTime = 1.5f;
    public Text hint;
    public Font normalFont;
    public Font hotFont;

    private static UI_Tips Instance { get; set; }

    private void showTips(string tip, int moveY, float hintTime = 1.5f, bool normal = false)
    {
            hint.DOKill();
        hint.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, moveY + 337);
        hint.font = normal ? normalFont: hotFont;
        // An empty tip shows the default text.
        hint.text = "".Equals(tip) ? "广告加载中..." : tip;
        var color = hint.color;
        hint.color = new Color(color.r, color.g, color.b, 1);
        hint.DOColor(new Color(color.r, color.g, color.b, 0), HintTime).OnComplete(() => { Close(); });
    }

    public static void ShowTips(string tip = "", int moveY = 0, float hintTime = 1.5f, bool normal = false)
    {
        if (Instance != null)
        {
            Instance.showTips(tip, moveY, hintTime, normal);
        }
        else
        {
            Instance = Instantiate(Resources.Load<GameObject>("Prefabs/UI/UI_Tips").gameObject, MonoSinglton<UIMgr>.Instance.UIRoot.transform).GetComponent<UI_Tips>();
            Instance.showTips(tip, moveY, hintTime, normal);
        }
    }

    static private void Close()
    {
        Destroy(Instance.gameObject);
    }
}
