/*
 * Client voting screen showing the question and one ClientVoteEntry per answer, retrying every
 * second until data arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class VoteWindow : GameUIState
{
	public RectTransform AnswerParent;
	public ClientVoteEntry AnswerEntryPrefab;
	public Text QuestionText;

	protected override void OnUnsupressed()
	{
		base.OnUnsupressed();
		this.Invoke("CheckForProblems", 1f);
	}

	private void CheckForProblems()
	{
		// The retry stops once both a question and entries exist; missing data keeps the
		// one-second loop going.
		if (QuestionText.text == string.Empty || AnswerParent.transform.childCount == 0)
		{
			PlayerManager.Instance.LocalPlayer.CmdResendVoteData();
			this.Invoke("CheckForProblems", 1f);
		}
	}

	public void SetQuestion(string q)
	{
		QuestionText.text = q;
	}

	public void FillCards(int[] answerIDs, string[] answerText)
	{
		//Clears all cards
		int childCount = AnswerParent.transform.childCount;
		// Always takes child 0: detaching drops the child count at once, since Destroy only takes
		// effect at frame end.
		for (int i = 0; i < childCount; i++)
		{
			try
			{
				GameObject go = AnswerParent.transform.GetChild(0).gameObject;
				go.transform.SetParent(null);
				GameObject.Destroy(go);
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.Message);
			}
		}

		//Fills them all out again
		for (int i = 0; i < answerIDs.Length; i++)
		{
			try
			{
				GameObject go = AnswerParent.transform.GetChild(i).gameObject;
				if (go)
				{
					go.transform.parent = null;
				}
				GameObject.Destroy(go);
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.Message);
			}

			try
			{
				// Pairs answerIDs[i] with answerText[i]; a shorter text array throws, which is
				// caught and logged.
				ClientVoteEntry entry = GameObject.Instantiate(AnswerEntryPrefab);
				entry.SetData(answerText[i], answerIDs[i]);
				entry.transform.SetParent(AnswerParent);
				// SetParent keeps world placement, so local position and scale are reset to fit
				// the layout.
				entry.transform.localPosition = Vector3.zero;
				entry.transform.localScale = Vector3.one;
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.Message);
			}
		}
	}
}
