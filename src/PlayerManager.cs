using UnityEngine;

public class PlayerManager : UIManager
{
	public SelfieWindow SelfieWindowPrefab;
	public ConnectingWindow ConnectingWindowPrefab;
	public WaitingWindow WaitingWindowPrefab;
	public GameUIState DeckPrefab;
	public VoteWindow VoteWindowPrefab;
	public QuitGame QuitGamePrefab;

	static string s_playerGuid = System.Guid.NewGuid().ToString();
	RemotePlayer.PlayerScreen m_shownScreen = RemotePlayer.PlayerScreen.JoinGame;

	public static PlayerManager Instance { get; private set; }
	public RemotePlayer LocalPlayer { get; private set; }
	public string PlayerName { get; private set; }
	public string PlayerGuid { get { return s_playerGuid; } }
	public Texture2D PlayerPic { get; set; }

	void Awake()
	{
		Instance = this;
	}

	public void JoinGame(string code, string name)
	{
		if ( !PhotonNetwork.JoinRoom(code) )
		{
			(CurrentState as JoinGameWindow).ResponseField.text = "There is no game with the code " + code;
			return;
		}
		PlayerName = name;
		Push(SelfieWindowPrefab);
	}

	public void ProfileComplete()
	{
		LocalPlayer = PhotonNetwork.Instantiate("RemotePlayer", Vector3.zero, Quaternion.identity, 0).GetComponent<RemotePlayer>();
	}

	public void PushWaiting(string message)
	{
		(Push(WaitingWindowPrefab) as WaitingWindow).SetText(message);
	}

	public void PushQuitGame()
	{
		Push(QuitGamePrefab);
	}

	public void Reset()
	{
		PhotonNetwork.LeaveRoom();
		PopToDefault();
		(DefaultInstance as JoinGameWindow).Reset();
	}

	protected override void Update()
	{
		base.Update();
		if ( !LocalPlayer )
		{
			m_shownScreen = RemotePlayer.PlayerScreen.JoinGame;
			return;
		}
		if ( LocalPlayer.ScreenState == m_shownScreen ) return;
		m_shownScreen = LocalPlayer.ScreenState;
		if ( m_shownScreen == RemotePlayer.PlayerScreen.GameOver )
		{
			Reset();
			return;
		}
		PopToDefault();
		switch ( m_shownScreen )
		{
			case RemotePlayer.PlayerScreen.WaitForOthers:
				Push(ConnectingWindowPrefab);
				break;
			case RemotePlayer.PlayerScreen.Waiting:
				PushWaiting(string.Empty);
				break;
			case RemotePlayer.PlayerScreen.Deck:
				Card[] cards = Push(DeckPrefab).GetComponentsInChildren<Card>();
				for ( int i = 0; i < cards.Length && i < LocalPlayer.Deck.Count; i++ )
				{
					cards[i].SetData(LocalPlayer.Deck[i], LocalPlayer.DeckText[i]);
				}
				break;
			case RemotePlayer.PlayerScreen.Vote:
				Push(VoteWindowPrefab);
				break;
		}
	}
}
