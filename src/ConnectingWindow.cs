/*
 * Buttons that mark the local player ready to start or push the quit screen.
 */
using UnityEngine;

public class ConnectingWindow : GameUIState
{
	public void StartGame()
	{
		PlayerManager.Instance.LocalPlayer.CmdReadyToStartGame();
	}

	public void QuitPressed()
	{
		PlayerManager.Instance.PushQuitGame();
	}
}
