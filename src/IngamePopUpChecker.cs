/*
 * Implements the controller lifecycle and update hooks with empty bodies.
 */
using UnityEngine;


public class IngamePopUpChecker : MonoBehaviour, IController, IUpdateController
{
    public void Init()
    {
    }

    public void LevelStart()
    {
    }
    public void LevelFinish()
    {
    }

    public void OnUpdate()
    {
    }
}
