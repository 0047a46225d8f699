/*
 * Popup whose OnApplicationQuit handler quits the application.
 */
using UnityEngine;


public class ExitPopup : DefaultPopup
{
    public void OnApplicationQuit()
    {
        Application.Quit();
    }
}
