/*
 * Plays the upgrade clip once through the main camera's AudioSource.
 */
using UnityEngine;

public class AudioManager : MonoSinglton<AudioManager>
{
    public void ClcickButton()
    {
        Camera.main.GetComponent<AudioSource>().PlayOneShot(Resources.Load<AudioClip>("Sound/Upgrade"));
    }
}
