/*
 * Grants 1000 coins, then loads the lobby scene when triggered.
 */
using NorlaNex;
using UnityEngine;

public class Ingame : MonoBehaviour
{
	#region Event handling

	public void OnMoveToLobby()
	{
        DataManager.UserInfo.EarnCoin(1000);
        SceneController.SwitchScene(EnumSceneNames._2_Lobby);
    }
	#endregion
}
