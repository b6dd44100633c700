/*
 * Shows a box button using the small or big sprite chosen by SetBox, records its layout slot
 * through SetHost, and removes itself in Desrtroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Box : MonoBehaviour {
    public Sprite spriteSmallBox;
    public Sprite spriteBigBox;
    public Button boxButton;

    public BoxType boxType;

    public enum BoxType {
        SmallBox, // 小箱子
        BigBox // 大箱子
    }

    // 箱子占位格
    public RectTransform HostSlot;

    public void SetHost(RectTransform Host) {
        HostSlot = Host;
    }

    public void SetBox(BoxType boxType) {
        this.boxType = boxType;
        if (boxType == BoxType.SmallBox) {
            boxButton.image.sprite = spriteSmallBox;
        } else {
            boxButton.image.sprite = spriteBigBox;
        }
    }

    private void Start() {
        boxButton.onClick.AddListener(openBox);
    }

    private void openBox() {
    }

    public void Desrtroy() {
        
        // Detaching and deactivating first take the box out of the hierarchy and layout right
        // away, because Destroy itself only runs at the end of the frame.
        transform.SetParent(null);
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

}
