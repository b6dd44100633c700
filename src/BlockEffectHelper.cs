/*
 * Singleton marker effect that starts hidden, jumps to a transform when shown, follows it plus
 * fellowOffset each frame, and hides itself after showTime seconds of real time.
 */
using UnityEngine;

public class BlockEffectHelper : MonoSinglton<BlockEffectHelper>
{
    public bool isShow;
    public float showTime;
    public Transform fellowTrans;
    public Vector3 fellowOffset;
    float _lastShowime;

    public override void Awake()
    {
        base.Awake();
        gameObject.SetActive(false);
    }

    public void Show(Transform fellow) { Show(fellow, showTime); }
    /// <summary>
    /// Overwrites showTime, so later one-argument calls reuse this duration.
    /// </summary>
    public void Show(Transform fellow, float showtime)
    {
        isShow = true;
        fellowTrans = fellow;
        showTime = showtime;
        transform.position = fellow.position;
        gameObject.SetActive(true);
        // Real time keeps running when Time.timeScale is 0, so the effect still expires during a
        // pause.
        _lastShowime = Time.realtimeSinceStartup;
    }

    public void Hide()
    {
        isShow = false;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (!isShow)
        {
            return;
        }
        if (Time.realtimeSinceStartup - _lastShowime> showTime)
        {
            Hide();
        }
        if (fellowTrans != null)
        {
            transform.position = fellowTrans.transform.position+fellowOffset;
        }
    }
}
