/*
 * Drives the host scene in offline mode with remote players created through PhotonNetwork and
 * steered by their Cmd methods, stepping frames with Play until the expected screen appears. Host
 * must run first and sets m_game; Join adds players to m_players, which Answer, HostAnswer and
 * PlayGame then act on. PlayGame plays ten rounds and leaves m_winner set and the game on the
 * credits screen, which NewGame needs in order to return to the lobby. m_paidQuestionAsked
 * records, across games, whether a question numbered 17 or higher was asked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HostTests
{
	GameMaker m_game;
	List<RemotePlayer> m_players = new List<RemotePlayer>();
	WinnerScreen m_winner;
	bool m_paidQuestionAsked;

	GameMaker Host()
	{
		Play.Load("ServerMain");
		return m_game = GameMaker.Instance;
	}

	RemotePlayer Join(string name, string guid = null)
	{
		RemotePlayer p = PhotonNetwork.Instantiate("RemotePlayer", Vector3.zero, Quaternion.identity, 0).GetComponent<RemotePlayer>();
		Play.Frames(1);
		// A passed guid lets a player rejoin as someone who left; otherwise each join gets a new
		// identity.
		p.CmdSetProfile(name, guid ?? System.Guid.NewGuid().ToString(), null);
		m_players.Add(p);
		return p;
	}

	void Answer()
	{
		Play.Until(() => m_game.CurrentState is QuestionScreen && m_players[0].ScreenState == RemotePlayer.PlayerScreen.Deck);
		// Questions from 17 on may only appear once the full game is owned.
		Assert.True(m_game.FullGame || m_game.CurrentQuestion < 17);
		m_paidQuestionAsked |= m_game.CurrentQuestion >= 17;
		foreach ( RemotePlayer p in m_players ) p.CmdSetAnswer(p.Deck[0]);
	}

	int HostAnswer()
	{
		// The host's own entry is the one whose id no player gave; -1 is returned if every entry
		// matches a player.
		foreach ( AnswerEntry e in (m_game.CurrentState as AnswerScreen).AnswerParent.GetComponentsInChildren<AnswerEntry>() )
		{
			int id = m_game.GetAnswerID(e.AnswerText.text);
			if ( !m_players.Exists(p => p.Answer == id) ) return id;
		}
		return -1;
	}

	void PlayGame(bool hostWinsRoundOne = false)
	{
		m_players[0].CmdReadyToStartGame();
		if ( m_players.Count > 2 )
		{
			Lobby lobby = (Lobby)m_game.DefaultInstance;
			Play.Until(() => lobby.HostPlaysPanel.gameObject.activeInHierarchy);
			lobby.HostPlaysResponse(true);
		}
		// Each round, everyone plays their first card, the deck is back to CardsInDeck, and the
		// vote list holds one entry per player plus the host's.
		for ( int round = 0; round < 10; round++ )
		{
			Answer();
			Assert.Equal(RemotePlayer.CardsInDeck, m_players[0].Deck.Count);
			Play.Until(() => m_players[0].ScreenState == RemotePlayer.PlayerScreen.Vote);
			Assert.Equal(m_players.Count + 1, (m_game.CurrentState as AnswerScreen).AnswerParent.childCount);
			// All votes go to the first player, except in round one when hostWinsRoundOne sends
			// them to the host.
			int vote = round == 0 && hostWinsRoundOne ? HostAnswer() : m_players[0].Answer;
			foreach ( RemotePlayer p in m_players ) p.CmdSetVote(vote);
		}
		Play.Until(() => m_game.CurrentState is WinnerScreen);
		m_winner = (WinnerScreen)m_game.CurrentState;
		Play.Until(() => m_game.CurrentState is CreditsScreen);
	}

	void NewGame(params string[] names)
	{
		((CreditsScreen)m_game.CurrentState).BackToLobby();
		Play.Until(() => m_game.CurrentState is Lobby);
		Play.Frames(2);
		Assert.False(m_game.GameInProgress);
		m_players.Clear();
		foreach ( string name in names ) Join(name);
	}

	void EveryoneLeaves()
	{
		// With no players left, the game moves to QuitGame and pauses time.
		foreach ( RemotePlayer p in m_players ) Object.Destroy(p.gameObject);
		m_players.Clear();
		Play.Until(() => m_game.CurrentState is QuitGame);
		Play.Frames(1);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void GamesAreScoredAndTheCardStoreFollowsTheFreeCards()
	{
		Lobby lobby = (Lobby)Host().CurrentState;
		Play.Frames(2);
		string code = lobby.RoomCodeText.text;
		Assert.Matches("^[A-Z]{4}$", code);
		RemotePlayer ann = Join("ann");
		Join("bob");
		Play.Frames(1);
		Assert.Equal("ANN, BOB", lobby.PlayersText.text);
		PlayGame(true);
		Assert.Equal("ANN wins!", m_winner.WinnerText.text);
		Assert.Equal("Lou Cipher 200, ANN " + (8 * 700 + 1400) + ", BOB 0", m_winner.ScoresText.text);

		NewGame("cy", "di", "ed", "flo");
		Assert.NotEqual(code, lobby.RoomCodeText.text);
		Assert.True(ann == null);
		PlayGame();
		Assert.StartsWith("Lou Cipher 0, CY ", m_winner.ScoresText.text);
		Play.Until(() => m_game.CurrentState is IapMenu);
		((IapMenu)m_game.CurrentState).BuyFullGame();
		Play.Frames(1);
		Assert.False(m_game.FullGame);
		BelmelorStoreKit.Instance.CompletePurchase("fullgame");
		Assert.True(m_game.FullGame);
		Assert.IsType<CreditsScreen>(m_game.CurrentState);
		// Up to two more short games are played until a paid question turns up.
		for ( int game = 0; game < 2 && !m_paidQuestionAsked; game++ )
		{
			NewGame("cy", "di");
			PlayGame();
		}
		Assert.True(m_paidQuestionAsked);
	}

	[Fact]
	public void WithThreePlayersTheHostIsAskedAndLeavingForTheLobbyEndsTheGame()
	{
		Lobby lobby = (Lobby)Host().CurrentState;
		Join("ann");
		Join("bob");
		Join("cy");
		m_players[0].CmdReadyToStartGame();
		Play.Until(() => lobby.HostPlaysPanel.gameObject.activeInHierarchy);
		// The host declines, so the vote list below holds only the three players' answers.
		lobby.HostPlaysResponse(false);
		Answer();
		Play.Until(() => m_players[0].ScreenState == RemotePlayer.PlayerScreen.Vote);
		Assert.Equal(3, (m_game.CurrentState as AnswerScreen).AnswerParent.childCount);

		string code = lobby.RoomCodeText.text;
		EveryoneLeaves();
		((QuitGame)m_game.CurrentState).GoToLobby();
		Play.Until(() => m_game.CurrentState == lobby);
		Play.Frames(2);
		Assert.False(m_game.GameInProgress);
		Assert.NotEqual(code, lobby.RoomCodeText.text);
	}

	[Fact]
	public void TheQuitWindowWaitsForPlayersAndARejoinedPlayerGetsHisGameBack()
	{
		string guid = System.Guid.NewGuid().ToString();
		Host();
		Join("ann", guid);
		Join("bob");
		m_players[0].CmdReadyToStartGame();
		Answer();
		List<int> deck = new List<int>(m_players[0].Deck);
		EveryoneLeaves();
		QuitGame quit = (QuitGame)m_game.CurrentState;
		Assert.False(quit.KeepPlayingButton.gameObject.activeInHierarchy);

		// The same guid under a new name restores ANN, her deck and a waiting screen.
		RemotePlayer ann = Join("someone", guid);
		Assert.Equal("ANN", ann.Name);
		Assert.Equal(deck, ann.Deck);
		Assert.Equal(RemotePlayer.PlayerScreen.Waiting, ann.ScreenState);
		Assert.True(quit.KeepPlayingButton.gameObject.activeInHierarchy);
		IAPToggle cardStore = Object.FindObjectOfType<IAPToggle>();
		BelmelorStoreKit.Instance.CompletePurchase("fullgame");
		Assert.False(cardStore.gameObject.activeInHierarchy);
		quit.CardStore();
		Assert.IsType<IapMenu>(m_game.CurrentState);
		Play.Frames(1);
		// Leaving the quit window for the card store restores normal time.
		Assert.Equal(1f, Time.timeScale);
	}
}
