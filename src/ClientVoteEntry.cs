/*
 * Vote option row: clicking casts the ID set by SetData as the local player's vote, then shows
 * waiting.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClientVoteEntry : MonoBehaviour
{
	public int AnswerID{ get; private set; }
	public Text AnswerText;

	/// <summary>
	/// Changes the text only; AnswerID keeps its earlier value.
	/// </summary>
	public void SetAnswer(string answer)
	{
		AnswerText.text = answer;
	}

	public void SetData(string answer, int id)
	{
		AnswerText.text = answer;
		AnswerID = id;
	}

	public void Clicked()
	{
		PlayerManager.Instance.LocalPlayer.CmdSetVote(AnswerID);
		PlayerManager.Instance.PushWaiting(string.Empty);
	}
}
