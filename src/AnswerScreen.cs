using UnityEngine;
using UnityEngine.UI;

public class AnswerScreen : GameUIState
{
	public Text QuestionText;
	public Text BigAnswerText;
	public Text TimerText;
	public RectTransform AnswerParent;
	public AnswerEntry AnswerEntryPrefab;

	public void SetQuestion(string question)
	{
		QuestionText.text = question;
	}

	public AnswerEntry ShowAnswer(int id)
	{
		BigAnswerText.text = GameMaker.Instance.GetTextForAnswer(id);
		AnswerEntry entry = Instantiate(AnswerEntryPrefab);
		entry.transform.SetParent(AnswerParent);
		entry.AnswerText.text = BigAnswerText.text;
		entry.gameObject.SetActive(false);
		return entry;
	}

	public void FadeOutAnswer()
	{
		BigAnswerText.text = string.Empty;
	}

	public void ShowWinner(RemotePlayer player, int votes)
	{
		if ( votes == 0 )
		{
			BigAnswerText.text = "Nobody got a vote";
		} else {
			BigAnswerText.text = ((object)player == null ? "Lou Cipher" : player.Name) + " wins the round";
		}
	}
}
