/*
 * Starts with no saved prefs so the tutorial shows, then checks that it stays hidden on the next
 * load after HideTutorial and that the host and join buttons lead to the Lobby and the
 * JoinGameWindow.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void TutorialShowsUntilHiddenAndButtonsOpenTheirScenes()
	{
		// Removes the prefs file the stub reads, as on a first run.
		File.Delete(Path.Combine(System.AppContext.BaseDirectory, "PlayerPrefs.txt"));
		Play.Load("AppMain");
		AppMainScreenUI menu = Object.FindObjectOfType<AppMainScreenUI>();
		Assert.True(menu.TutorialPanel.gameObject.activeInHierarchy);
		menu.HideTutorial();

		Play.Load("AppMain");
		menu = Object.FindObjectOfType<AppMainScreenUI>();
		Assert.False(menu.TutorialPanel.gameObject.activeInHierarchy);
		menu.HostGameClicked();
		Assert.True(menu.LoadingPanel.gameObject.activeInHierarchy);
		Play.Frames(2);
		Assert.IsType<Lobby>(Object.FindObjectOfType<GameMaker>().CurrentState);

		Play.Load("AppMain");
		Object.FindObjectOfType<AppMainScreenUI>().JoinGameClicked();
		Play.Frames(2);
		Assert.IsType<JoinGameWindow>(Object.FindObjectOfType<PlayerManager>().CurrentState);
	}
}
