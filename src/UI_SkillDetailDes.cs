/*
 * Shows a skill's detail panel: SetInfo fills the name, star level, attack and effect texts, SetBg
 * picks the background sprite and its mirroring from a toward code, and Show and Hide switch the
 * whole object on and off.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_SkillDetailDes : MonoBehaviour
{
    [Header("中间背景")]
    public Sprite normalSprite;
    [Header("边缘背景")]
    public Sprite edgeSprite;

    [Header("---------")]
    public Image Desbg;
    public Text starLevelText;
    public Text skillName;
    public Text atkText;
    public Text effectText;

    RectTransform _rect;
    /// <summary>
    /// Looks up the RectTransform on first access and caches it in _rect for later calls.
    /// </summary>
    public RectTransform rect
    {
        get
        {
            if (_rect == null)
            {
                _rect = GetComponent<RectTransform>();
            }
            return _rect;
        }
    }
    /// <summary>
    /// Codes 1 and 2 both use the edge sprite, and 2 mirrors it horizontally with an x scale of -1.
    /// Any value other than 0, 1 or 2 leaves the background unchanged.
    /// </summary>
    public void SetBg(int toward)
    {
        if (toward == 0)
        {
            Desbg.sprite = normalSprite;
            // Undoes the mirroring from toward 2, as toward 1 does.
            Desbg.rectTransform.localScale = Vector3.one;
        }
        else if (toward == 1)
        {
            Desbg.sprite = edgeSprite;
            Desbg.rectTransform.localScale = Vector3.one;
        }
        else if (toward == 2)
        {
            Desbg.sprite = edgeSprite;
            Desbg.rectTransform.localScale = new Vector3(-1, 1, 1);
        }
    }

    public void SetInfo(string name, int star, double atk, string effect)
    {
        this.skillName.text = name;
        starLevelText.text = star.ToString();
        atkText.text = Utils.GetNumberString(atk, "0.00");
        effectText.text = effect;
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
