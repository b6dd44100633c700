/*
 * Edits the colour of the object's Renderer material, or of its Light when there is no Renderer.
 * The setters change one RGB channel, and a pointer click sets a random opaque colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;  // required when using IPointerClickHandler

public class ChangeColor : MonoBehaviour, IPointerClickHandler
{
    void OnEnable() {
    }

    public void SetRed(float value)
    {
        OnValueChanged(value, 0);
    }

    public void SetGreen(float value)
    {
        OnValueChanged(value, 1);
    }

    public void SetBlue(float value)
    {
        OnValueChanged(value, 2);
    }
    
    /// <summary>
    /// The channel indexes Color's components 0 to 2. The Renderer is checked before the Light, so
    /// with both present only the material changes. With neither present, a white colour is edited
    /// and then discarded.
    /// </summary>
    public void OnValueChanged(float value, int channel)  // channel : 0 --> red, 1 --> green, 2 --> blue
    {
        Color color = Color.white;
        if (GetComponent<Renderer>() != null)
        {
            color = GetComponent<Renderer>().material.color;
        }
        else if (GetComponent<Light>() != null)
        {
            color = GetComponent<Light>().color;
        }

        color[channel] = value;
        if (GetComponent<Renderer>() != null)
        {
            GetComponent<Renderer>().material.color = color;
        }
        else if (GetComponent<Light>() != null)
        {
            GetComponent<Light>().color = color;
        }
    }

    public void OnPointerClick(PointerEventData data)  // called when the UI object is clicked
    {
        if (GetComponent<Renderer>() != null)
        {
            // Alpha is fixed at 1, so only RGB is randomised.
            GetComponent<Renderer>().material.color = new Color(Random.value, Random.value, Random.value, 1.0f);
        }
        else if (GetComponent<Light>() != null)
        {
            GetComponent<Light>().color = new Color(Random.value, Random.value, Random.value, 1.0f);
        }
    }
}
