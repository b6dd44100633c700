/*
 * Plain data holder: a sprite and a list index, with no behaviour.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Headicon : MonoBehaviour
{
    public Sprite sprite;   //头像小图片
    public int discipleIndex; //弟子列表下标
}
