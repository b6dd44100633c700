/*
 * Holds the panels in the order they are revealed.
 */
using UnityEngine;

public class UI_CaricaturePart : MonoBehaviour
{
    public RectTransform[] caricatureParts;
}
