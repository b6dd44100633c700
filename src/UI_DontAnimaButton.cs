/*
 * Declares an empty MonoBehaviour that has no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_DontAnimaButton : MonoBehaviour
{
}
