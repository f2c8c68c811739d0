using UnityEngine;

public class CreditsScreen : GameUIState
{
	public void BackToLobby()
	{
		GameMaker.Instance.QuitGame();
	}
}
