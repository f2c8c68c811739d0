/*
 * Waiting screen showing a set message, with a button that opens the quit screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitingWindow : GameUIState
{
	public Text Message;

	public void SetText(string message)
	{
		Message.text = message;
	}

	public void QuitPressed()
	{
		PlayerManager.Instance.PushQuitGame();
	}
}
