/*
 * Answer card: clicking sends its ID as the local player's answer, then pushes a blank waiting
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour
{
	public int ID{ get; private set; }
	public Text CardTextField;

	public void Clicked()
	{
		PlayerManager.Instance.LocalPlayer.CmdSetAnswer(this.ID);
		PlayerManager.Instance.PushWaiting(string.Empty);
	}

	public void SetData(int id, string text)
	{
		ID = id;
		CardTextField.text = text;
	}
}
