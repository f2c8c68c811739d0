using UnityEngine;
using UnityEngine.UI;

public class Lobby : GameUIState
{
	public Connector Connector;
	public Text RoomCodeText;
	public Text PlayersText;
	public RectTransform HostPlaysPanel;

	protected override void Update()
	{
		base.Update();
		RoomCodeText.text = Connector.RoomCode;
		PlayersText.text = string.Join(", ", GameMaker.Instance.Players.ConvertAll(p => p.Name));
	}

	public void AskIfHostPlays()
	{
		HostPlaysPanel.gameObject.SetActive(true);
	}

	public void HostPlaysResponse(bool hostPlays)
	{
		HostPlaysPanel.gameObject.SetActive(false);
		GameMaker.Instance.SetHostPlaying(hostPlays);
	}
}
