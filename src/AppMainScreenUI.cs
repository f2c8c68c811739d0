/*
 * Main menu: host and join show a loading panel and load the server or client scene, and a
 * tutorial panel shows until it is dismissed.
 */
using UnityEngine;

public class AppMainScreenUI : MonoBehaviour
{
	public RectTransform TutorialPanel;
	public RectTransform LoadingPanel;

	void Start()
	{
		// Defaults to true when nothing is saved, so the tutorial keeps appearing until
		// HideTutorial stores false.
		bool firstRun = SaveSystem.GetBool("FirstRun", true);
		TutorialPanel.gameObject.SetActive(firstRun);
	}

	public void HostGameClicked()
	{
		LoadingPanel.gameObject.SetActive(true);
		UnityEngine.SceneManagement.SceneManager.LoadScene("ServerMain");
	}

	public void JoinGameClicked()
	{
		LoadingPanel.gameObject.SetActive(true);
		UnityEngine.SceneManagement.SceneManager.LoadScene("ClientMain");
	}

	public void HideTutorial()
	{
		TutorialPanel.gameObject.SetActive(false);
		SaveSystem.SetBool("FirstRun", false);
	}
}
