/*
 * Pins the Renderer's sorting order to renderQ, which starts as the renderer's own value and can
 * be changed from outside.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class RenderQ : MonoBehaviour {
    public int renderQ;
    Renderer render;
    void Start () {
        render = GetComponent<Renderer>();
        renderQ = render.sortingOrder;
    }
	
	// Update is called once per frame
	void Update () {
        // Because this runs every frame, changes made elsewhere are undone.
        if (render.sortingOrder != renderQ)
        {
            render.sortingOrder = renderQ;
        }
    }
}
