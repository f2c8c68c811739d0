// Stand-in for the game's three Unity scenes, AppMain, ServerMain and ClientMain, built in code: their
// objects, screens and prefabs, blank audio clips and the card files.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Scenes
{
	static Transform s_prefabs;

	public static void Build(string scene)
	{
		s_prefabs = Make("Prefabs", null, false).transform;
		if ( scene == "AppMain" ) AppMain();
		else if ( scene == "ServerMain" ) ServerMain();
		else ClientMain();
	}

	static GameObject Make(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name) { m_active = active };
		go.transform.SetParent(parent);
		return go;
	}

	static T Make<T>(string name, Transform parent) where T : Component, new()
	{
		return Make(name, parent).AddComponent<T>();
	}

	static T Prefab<T>(string name) where T : Component, new()
	{
		return Make<T>(name, s_prefabs);
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Make<Text>(name, parent);
		label.text = text;
		return label;
	}

	static RectTransform Panel(string name, Transform parent, bool active)
	{
		return (RectTransform)Make(name, parent, active).transform;
	}

	static AudioClip[] Clips(string name, int count)
	{
		return Enumerable.Range(0, count).Select(i => new AudioClip { name = name + i, length = 1.0f }).ToArray();
	}

	static TextAsset Cards(string file)
	{
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file))) { name = file };
	}

	static QuitGame QuitWindow()
	{
		QuitGame quit = Prefab<QuitGame>("QuitGame");
		quit.KeepPlayingButton = Make<Button>("KeepPlayingButton", quit.transform);
		return quit;
	}

	static void RemotePlayerPrefab()
	{
		GameObject player = Make("RemotePlayer", s_prefabs);
		player.AddComponent<PhotonView>();
		player.AddComponent<RemotePlayer>();
		PhotonNetwork.s_prefabs["RemotePlayer"] = player;
	}

	static void AppMain()
	{
		AppMainScreenUI menu = Make<AppMainScreenUI>("AppMain", null);
		Label("Title", menu.transform, "Host a game on this screen, or join one from a phone");
		menu.TutorialPanel = Panel("Tutorial", menu.transform, true);
		Label("TutorialText", menu.TutorialPanel, "Answer each question with your funniest card, then vote for the best answer");
		menu.LoadingPanel = Panel("Loading", menu.transform, false);
	}

	static void ServerMain()
	{
		GameMaker game = Make<GameMaker>("GameMaker", null);
		game.AllQuestions = Cards("Questions.txt");
		game.Answers = Cards("Answers.txt");
		game.QuestionAudio = Clips("Question", game.AllQuestions.text.Split('\n').Length);
		game.AnswerAudio = Clips("Answer", game.Answers.text.Split('\n').Length);
		game.WelcomeMessageAudio = Clips("Welcome", 1)[0];
		game.PlayerCountAudio = Clips("PlayerCount", 8);
		game.InstructionAudio = Clips("Instructions", 1)[0];
		game.ExplainVoting = Clips("ExplainVoting", 1)[0];
		game.VoteAudio = Clips("Vote", 2);
		game.DoneVotingAudio = Clips("DoneVoting", 2);
		game.FinalRoundAudio = Clips("FinalRound", 1)[0];
		game.TimeToAnnounceWinner = Clips("AnnounceWinner", 1)[0];
		game.BuyIAPAudio = Clips("BuyIAP", 1)[0];
		game.QuestionSpeaker = Make<AudioSource>("QuestionSpeaker", game.transform);
		game.AnswerSpeaker = Make<AudioSource>("AnswerSpeaker", game.transform);

		Lobby lobby = Prefab<Lobby>("Lobby");
		lobby.Connector = lobby.gameObject.AddComponent<Connector>();
		lobby.RoomCodeText = Label("RoomCode", lobby.transform);
		lobby.PlayersText = Label("Players", lobby.transform);
		lobby.HostPlaysPanel = Panel("HostPlaysQuestion", lobby.transform, false);
		game.DefaultStatePrefab = lobby;

		QuestionScreen question = Prefab<QuestionScreen>("QuestionScreen");
		question.QuestionText = Label("Question", question.transform);
		question.QuestionShadow = Label("QuestionShadow", question.transform);
		question.ReadyText = Label("Ready", question.transform);
		game.QuestionScreenPrefab = question;

		AnswerScreen answers = Prefab<AnswerScreen>("AnswerScreen");
		answers.QuestionText = Label("AnswerQuestion", answers.transform);
		answers.BigAnswerText = Label("BigAnswer", answers.transform);
		answers.TimerText = Label("Timer", answers.transform);
		answers.AnswerParent = Panel("Answers", answers.transform, true);
		AnswerEntry entry = answers.AnswerEntryPrefab = Prefab<AnswerEntry>("AnswerEntry");
		entry.AnswerText = Label("Answer", entry.transform);
		entry.NameText = Label("Name", entry.transform);
		entry.VotesText = Label("Votes", entry.transform);
		game.AnswerScreenPrefab = answers;

		WinnerScreen winner = game.WinnerPrefab = Prefab<WinnerScreen>("WinnerScreen");
		winner.ScoresText = Label("Scores", winner.transform);
		winner.WinnerText = Label("Winner", winner.transform);
		game.CreditsScreenPrefab = Prefab<CreditsScreen>("CreditsScreen");
		game.IAPPrefab = Prefab<IapMenu>("IapMenu");
		game.QuitGamePrefab = QuitWindow();
		Make<IAPToggle>("CardStoreButton", game.QuitGamePrefab.transform);
		RemotePlayerPrefab();
	}

	static void ClientMain()
	{
		PlayerManager manager = Make<PlayerManager>("PlayerManager", null);
		JoinGameWindow join = Prefab<JoinGameWindow>("JoinGameWindow");
		join.NameLabel = Label("Name", Make("NamePanel", join.transform).transform);
		Transform code = Make("CodePanel", join.transform, false).transform;
		join.CodeLabel0 = Label("Code0", code);
		join.CodeLabel1 = Label("Code1", code);
		join.CodeLabel2 = Label("Code2", code);
		join.CodeLabel3 = Label("Code3", code);
		join.ResponseField = Label("Response", join.transform, "Enter your name");
		manager.DefaultStatePrefab = join;

		manager.SelfieWindowPrefab = Prefab<SelfieWindow>("SelfieWindow");
		manager.ConnectingWindowPrefab = Prefab<ConnectingWindow>("ConnectingWindow");
		manager.WaitingWindowPrefab = Prefab<WaitingWindow>("WaitingWindow");
		manager.WaitingWindowPrefab.Message = Label("Message", manager.WaitingWindowPrefab.transform);
		manager.DeckPrefab = Prefab<GameUIState>("Deck");
		for ( int i = 0; i < RemotePlayer.CardsInDeck; i++ )
		{
			Card card = Make<Card>("Card" + i, manager.DeckPrefab.transform);
			card.CardTextField = Label("Card" + i, card.transform);
		}
		VoteWindow vote = manager.VoteWindowPrefab = Prefab<VoteWindow>("VoteWindow");
		vote.QuestionText = Label("VoteQuestion", vote.transform);
		vote.AnswerParent = Panel("VoteAnswers", vote.transform, true);
		vote.AnswerEntryPrefab = Prefab<ClientVoteEntry>("ClientVoteEntry");
		vote.AnswerEntryPrefab.AnswerText = Label("VoteAnswer", vote.AnswerEntryPrefab.transform);
		manager.QuitGamePrefab = QuitWindow();
		RemotePlayerPrefab();
	}
}
