/*
 * Quit prompt that freezes game time while shown and restores it at the end of the frame after it
 * is hidden. Its buttons leave the game or swap to the purchase screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class QuitGame : GameUIState
{
	public Button KeepPlayingButton;

	protected override void OnUnsupressed()
	{
		base.OnUnsupressed();
		Time.timeScale = 0f;
	}

	protected override void OnSupression()
	{
		StartCoroutine(FixTimeLater());
		base.OnSupression();
	}

	private IEnumerator FixTimeLater()
	{
		yield return new WaitForEndOfFrame();
		Time.timeScale = 1f;
	}

	protected override void Update()
	{
		base.Update();
		if(GameMaker.Instance != null)
		{
			// Keep Playing shows only when a GameMaker exists with at least one player.
			KeepPlayingButton.gameObject.SetActive(GameMaker.Instance.PlayerCount > 0);
		}
	}

	public void GoToLobby()
	{
		Time.timeScale = 1f;
		if(PlayerManager.Instance != null){			
			PlayerManager.Instance.Reset();
		}else if(GameMaker.Instance != null){
			// In GameMaker's default state the app exits; otherwise only the current game is
			// ended.
			if(GameMaker.Instance.CurrentState == GameMaker.Instance.DefaultInstance){
				Application.Quit();
			}else{
			GameMaker.Instance.QuitGame();
			}
		}
	}

	public void CardStore()
	{
		base.PopFromStack();
		GameMaker.Instance.PushIAP();
	}
}
