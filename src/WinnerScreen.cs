using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WinnerScreen : GameUIState
{
	public Text ScoresText;
	public Text WinnerText;

	public IEnumerator StartSequence(bool hostPlaying, int hostScore)
	{
		string winner = "Lou Cipher";
		int bestScore = hostPlaying ? hostScore : -1;
		string scores = hostPlaying ? "Lou Cipher " + hostScore : string.Empty;
		foreach ( RemotePlayer p in GameMaker.Instance.Players )
		{
			scores += (scores.Length > 0 ? ", " : string.Empty) + p.Name + " " + p.Score;
			if ( p.Score > bestScore )
			{
				bestScore = p.Score;
				winner = p.Name;
			}
		}
		ScoresText.text = scores;
		yield return new WaitForSeconds(2.0f);
		WinnerText.text = winner + " wins!";
		yield return new WaitForSeconds(2.0f);
	}
}
