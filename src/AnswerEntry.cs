using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AnswerEntry : MonoBehaviour
{
	public Text AnswerText;
	public Text NameText;
	public Text VotesText;

	public IEnumerator SetNameAndVotes(string name, int votes, bool goFast, bool ownerVotedForSelf)
	{
		NameText.text = ownerVotedForSelf ? name + " (voted for self)" : name;
		int shown = goFast ? votes : 0;
		VotesText.text = shown + " votes";
		while ( shown < votes )
		{
			yield return new WaitForSeconds(0.25f);
			shown++;
			VotesText.text = shown + " votes";
		}
	}
}
