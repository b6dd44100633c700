/*
 * Provides one public method that closes the running application.
 */
using UnityEngine;

public class ApplicationManager : MonoBehaviour {
    public void Quit()
    {
        Application.Quit();
    }
}
