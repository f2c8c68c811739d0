/*
 * Represents one connected player as a Photon-networked object. Cmd methods run on a client and
 * send an RPC to the master client, where the matching Server method updates state and calls into
 * GameMaker. The master sends voting data back to the other clients, and OnPhotonSerializeView
 * streams the screen, deck and name. s_playerData keeps each player's name, deck, screen and
 * voting data by profile GUID, so ServerSetProfile can restore a player who reconnects with the
 * same GUID.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RemotePlayer : Photon.MonoBehaviour {
	/// <summary>
	/// FillDeck tops each hand up to this size.
	/// </summary>
	public const int CardsInDeck = 10;

	public enum PlayerScreen
	{
		JoinGame,
		WaitForOthers,
		Waiting,
		Deck,
		Vote,
		Selfie,
		GameOver
	};
	
	/// <summary>
	/// Saved state for a player. FillDeck and a first ServerSetProfile store references to the
	/// player's own lists, so later edits to those lists also show in the record.
	/// </summary>
	protected internal class DataPacket
	{
		public string Name;
		public int CurrentScreen;
		public List<int> Deck = new List<int>();
		public List<string> DeckText = new List<string>();
		public object[] VotingData;
	}

	protected static Dictionary<Guid, DataPacket> s_playerData = new Dictionary<Guid, DataPacket>();
	public static void ClearPlayerData()
	{
		s_playerData.Clear();
	}
	public int m_screenState;
	public string Name{ get; set;}
	public Guid ID{ get; private set;}
	public int Answer{ get; set;}
	public int Vote{ get; set;}
	public int Score{ get; set;}
	int OldID {get;set;}
	public List<int> Deck = new List<int>();
	public List<string> DeckText = new List<string>();
	public float LastSync {get; private set;}

	object[] m_votingData = null;
	int m_failSendCount = 0;

	/// <summary>
	/// The setter mirrors the screen into the saved record, so a reconnecting player resumes on the
	/// same screen.
	/// </summary>
	public PlayerScreen ScreenState
	{
		get { return (PlayerScreen)m_screenState; }
		set
		{
			m_screenState = (int)value;
			if ( s_playerData.ContainsKey(ID) )
			{
				s_playerData[ID].CurrentScreen = m_screenState;
			}
		}
	}
	
	/// <summary>
	/// The local player, or any player when there is no PlayerManager, remembers its view ID and
	/// listens for ownership transfers. When a GameMaker exists, the player registers with it and
	/// hands the view to the master client.
	/// </summary>
	void Start() {
		if ( PlayerManager.Instance == null || this == PlayerManager.Instance.LocalPlayer) {
			OldID = photonView.instantiationId;
			PhotonNetwork.OnOwnershipTransfered += OwnershipTransfered;
		}
		if ( GameMaker.Instance != null ) {
			GameMaker.Instance.AddPlayer(this);
			photonView.TransferOwnership(PhotonNetwork.masterClient);
		}
	}

	void OnDestroy()
	{
		PhotonNetwork.OnOwnershipTransfered -= OwnershipTransfered;
	}

	/// <summary>
	/// Acts only on the transfer of this view: moves to the waiting screen and has the view observe
	/// this component with reliable delta-compressed sync.
	/// </summary>
	void OwnershipTransfered(object id, EventArgs args)
	{
		if ( OldID == (int)id ) {
			OldID = photonView.instantiationId;
			Debug.LogError("BOTH: transfer complete id is " + id + " waiting for id " + OldID);
			ScreenState = PlayerScreen.WaitForOthers;
			photonView.ObservedComponents[0] = this;
			photonView.synchronization = ViewSynchronization.ReliableDeltaCompressed;
		}
	}

	/// <summary>
	/// Seconds since the last serialize call, which resets it.
	/// </summary>
	void Update() {
		LastSync += Time.deltaTime;
	}

	/// <summary>
	/// Writing and reading must keep the same order: screen, deck IDs, deck text, name. A reader
	/// that receives an empty name sends its own profile to the master client.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		LastSync = 0.0f;
		if ( stream.isWriting ) {
			stream.SendNext(m_screenState);
			stream.SendNext(Deck.ToArray());
			stream.SendNext(DeckText.ToArray());
			stream.SendNext(Name);
		} else {
			Deck.Clear();
			DeckText.Clear();
			m_screenState = (int)stream.ReceiveNext();
			Deck.AddRange(stream.ReceiveNext() as int[]);
			DeckText.AddRange(stream.ReceiveNext() as string[]);
			string n = (string)stream.ReceiveNext();
			if ( n == null || n == string.Empty )
			{
				if ( PlayerManager.Instance != null )
				{
					CmdSetProfile(PlayerManager.Instance.PlayerName, PlayerManager.Instance.PlayerGuid, null);
				}
			}
		}
	}

	public void OnNetworkDestroy() {
		//go to join screen
		PlayerManager.Instance.PopToDefault();
	}

	/// <summary>
	/// Draws CardsInDeck minus the current count; for example, a hand of 9 after playing a card
	/// draws 1.
	/// </summary>
	public void FillDeck() {
		int cardsToDraw = CardsInDeck - Deck.Count;
		for(int i=0; i < cardsToDraw; i++) {
			int card = GameMaker.Instance.DrawAnswerCard();
			Deck.Add(card);
			DeckText.Add(GameMaker.Instance.GetTextForAnswer(card));
		}
		if ( s_playerData.ContainsKey(ID) )
		{
			s_playerData[ID].Name = Name;
			s_playerData[ID].Deck = Deck;
			s_playerData[ID].DeckText = DeckText;
			s_playerData[ID].CurrentScreen = m_screenState;
		}
	}

	public void ClearAnswer()
	{
		Answer = -1;
	}

	//server-only
	public void RpcVoteForAnswers(string question, int[] answerIDs, string[] answerText)
	{
		try {
		ScreenState = PlayerScreen.Vote;
		object[] votingData = new object[]{question, answerIDs, answerText};
		m_votingData = votingData;
		if ( s_playerData.ContainsKey(ID) )
		{
			s_playerData[ID].VotingData = votingData;
		}
		photonView.RPC("ClientVoteForAnswers", PhotonTargets.Others, votingData);
		m_failSendCount = 0;
		} catch ( System.Exception e) {
			Debug.LogError("CAUGHT EXCEPTION" + e);
			if ( m_failSendCount < 10 && this != null )
			{
				StartCoroutine(TrySendAgain(question, answerIDs, answerText));
			}
		}
	}

	IEnumerator TrySendAgain(string question, int[] ids, string[] answerText)
	{
		yield return new WaitForSeconds(0.1f);
		m_failSendCount++;
		RpcVoteForAnswers(question, ids, answerText);
	}

	[PunRPC]
	void ClientVoteForAnswers(string question, int[] answerIDs, string[] answerText)
	{
		Debug.Log("Got voting data!");
		StartCoroutine(WaitForVoteWindow(question, answerIDs, answerText));
	}

	/// <summary>
	/// The RPC can arrive before the vote window is on screen, so the cards are filled only once it
	/// is the current state.
	/// </summary>
	IEnumerator WaitForVoteWindow(string question, int[] answerIDs, string[] answerText)
	{
		while ( (PlayerManager.Instance.CurrentState is VoteWindow) == false )
		{
			yield return null;
		}
		VoteWindow window = PlayerManager.Instance.CurrentState as VoteWindow;
		window.SetQuestion(question);
		window.FillCards(answerIDs, answerText);
	}

	public void CmdResendVoteData()
	{
		photonView.RPC("ServerResendVoteData", PhotonTargets.MasterClient);
	}

	[PunRPC]
	void ServerResendVoteData()
	{
		photonView.RPC ("ClientVoteForAnswers", PhotonTargets.Others, m_votingData);
	}

	public void CmdSetAnswer(int answerID)
	{
		// -1 means no card is chosen, so nothing is sent.
		if ( answerID == -1 ) return;
		photonView.RPC("ServerSetAnswer", PhotonTargets.MasterClient, answerID);
	}

	[PunRPC]
	public void ServerSetAnswer(int answerID)
	{
		int cardIndex = -1;
		for ( int i=0;i<Deck.Count;i++) {
			if ( Deck[i] == answerID) {
				cardIndex = i;
			}
		}
		if ( cardIndex < 0 ) {
			Debug.LogError(answerID + " is not in this player's deck!");
			return;
		}
		ScreenState = PlayerScreen.Waiting;
		if ( Answer >= 0 ) {
			Debug.LogError("Duplicate answers this round. Old answer was " + Answer);
		}
		Answer = answerID;
		GameMaker.Instance.PlayerAnswered(this);
		Deck.RemoveAt(cardIndex);
		DeckText.RemoveAt(cardIndex);
		FillDeck();
	}

	public void CmdSetVote(int vote)
	{
		photonView.RPC ("ServerSetVote", PhotonTargets.MasterClient, vote);
	}

	[PunRPC]
	void ServerSetVote(int vote)
	{
		ScreenState = PlayerScreen.Waiting;
		// Only the first vote of a round counts, because Vote is reset to -1 before voting opens.
		if ( Vote >= 0 ) return;
		Vote = vote;
		GameMaker.Instance.PlayerVoted();
	}

	public void CmdSetProfile(string name, string guid, byte[] pic)
	{
		object[] data = new object[]{name, guid, pic};
		Debug.LogError("CLIENT: Sending server guid " + data[1]);
		photonView.RPC("ServerSetProfile", PhotonTargets.MasterClient, data);
	}

	[PunRPC]
	void ServerSetProfile(string name, string guid, byte[] pic)
	{
		Name = name.ToUpper();
		ID = new Guid(guid);
		if ( s_playerData.ContainsKey(ID) )
		{
			Debug.LogError("SERVER: Restoring player " + s_playerData[ID].Name);
			Name = s_playerData[ID].Name;
			Deck.Clear();
			DeckText.Clear();
			Deck.AddRange(s_playerData[ID].Deck);
			DeckText.AddRange(s_playerData[ID].DeckText);
			m_screenState = s_playerData[ID].CurrentScreen;
			m_votingData = s_playerData[ID].VotingData;
			if ( ScreenState == PlayerScreen.Vote )
			{
				Vote = -1;
				ServerResendVoteData();
			}
		} else {
			Debug.LogError("SERVER: Saving Data for ID " + ID);
			DataPacket p = new DataPacket();
			s_playerData.Add(ID, p);
			s_playerData[ID].Name = Name;
			s_playerData[ID].Deck = Deck;
			s_playerData[ID].DeckText = DeckText;
			s_playerData[ID].CurrentScreen = m_screenState;
		}
	}

	public void CmdReadyToStartGame()
	{
		photonView.RPC ("ServerReadyToStartGame", PhotonTargets.MasterClient);
	}

	[PunRPC]
	void ServerReadyToStartGame()
	{
		// Ignored while a game runs, so only the first ready request starts a game.
		if ( GameMaker.Instance.GameInProgress ) return;
		GameMaker.Instance.BeginGame();
		ScreenState = PlayerScreen.Waiting;
	}
}
