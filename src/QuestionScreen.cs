using UnityEngine;
using UnityEngine.UI;

public class QuestionScreen : GameUIState
{
	public Text QuestionText;
	public Text QuestionShadow;
	public Text ReadyText;

	protected override void OnUnsupressed()
	{
		base.OnUnsupressed();
		if ( GameMaker.Instance.GameInProgress )
		{
			GameMaker.Instance.NewQuestion();
		}
	}

	public void SetText(string question)
	{
		QuestionText.text = question;
		QuestionShadow.text = question;
	}

	public void PlayerReady(int idx)
	{
		ReadyText.text += GameMaker.Instance.Players[idx].Name + " is ready. ";
	}

	public void Reset()
	{
		SetText(string.Empty);
		ReadyText.text = string.Empty;
	}
}
