/*
 * Voting screen state with question and answer text fields, adding no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class VotingScreen : GameUIState
{
	public Text QuestionText;

	public Text[] Answers;

	protected override void OnUnsupressed()
	{
		base.OnUnsupressed();
	}
}
