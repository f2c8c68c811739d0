/*
 * Runs the host side of a party card game on top of UIManager's screen stack. Start splits two
 * text assets into question and answer cards and sorts their line indices into free and
 * purchasable pools. BeginGame redeals every RemotePlayer's deck, and DoStartNewGame plays the
 * intro audio and waits for the host-plays decision before pushing the question screen.
 * NewQuestion draws a card, PlayerAnswered counts answers, and AllPlayersReady pushes the answer
 * screen. There ReadbackAnswers reads the answers aloud, collects votes and scores them, then pops
 * back for the next round or, after the tenth round, runs the winner and credits screens. Every
 * draw moves an index from an available list to a used list, and the used list refills the
 * available one once it is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameMaker : UIManager
{
	/// <summary>
	/// Each line of these assets becomes one card, and its ID is its line index, which also indexes
	/// QuestionAudio and AnswerAudio.
	/// </summary>
	public TextAsset AllQuestions;
	public TextAsset Answers;
	public AudioClip[] QuestionAudio;
	public AudioClip[] AnswerAudio;
	public AudioClip WelcomeMessageAudio;
	/// <summary>
	/// Indexed by player count minus one, so entry 0 is the clip for a single player.
	/// </summary>
	public AudioClip[] PlayerCountAudio;
	public AudioClip InstructionAudio;
	public AudioClip ExplainVoting;
	public AudioClip[] VoteAudio;
	public AudioClip[] DoneVotingAudio;
	public AudioClip FinalRoundAudio;
	public AudioClip TimeToAnnounceWinner;
	public AudioClip[] WinnerAudio;
	public AudioClip BuyIAPAudio;

	public QuestionScreen QuestionScreenPrefab;
	public AnswerScreen AnswerScreenPrefab;
	public CreditsScreen CreditsScreenPrefab;
	public QuitGame QuitGamePrefab;
	public WinnerScreen WinnerPrefab;
	public IapMenu IAPPrefab;
	public List<RemotePlayer> Players {get;private set;}

	public AudioSource QuestionSpeaker;
	public AudioSource AnswerSpeaker;

	List<string> QuestionCards = new List<string>();
	List<string> AnswerCards = new List<string>();

	/// <summary>
	/// Pools of card IDs: the plain lists are drawable, the used lists hold drawn cards until the
	/// drawable list empties, and the paid lists are held back until ItemPurchased releases them.
	/// </summary>
	List<int> m_questions = new List<int>();
	List<int> m_paidQuestions = new List<int>();
	List<int> m_usedQuestions = new List<int>();
	List<int> m_answers = new List<int>();
	List<int> m_paidAnswers = new List<int>();
	List<int> m_usedAnswers = new List<int>();

	public int CurrentQuestion { get; private set; }
	public string QuestionText { get; private set; }
	public static GameMaker Instance { get; private set; }

	int m_answerCount = 0;
	int m_voteCount = 0;
	int m_roundCount = 0;
	int m_hostVotes = 0;
	/// <summary>
	/// -1 means the host has no answer this round; ReadbackAnswers sets it when it draws a card for
	/// the host.
	/// </summary>
	int m_hostAnswer = -1;
	int m_hostScore = 0;
	public static Belmelor Utils = new Belmelor();
	/// <summary>
	/// DoStartNewGame waits while this is true; only SetHostPlaying clears it.
	/// </summary>
	bool m_waitingForHostPlayingResponse = true;
	bool m_hasExplainedVoting = false;
	/// <summary>
	/// Set when the free question pool is recycled without the full game, which makes the end of
	/// the game offer the purchase.
	/// </summary>
	bool m_runOutOfFreeCards = false;

	private void Awake()
	{
		// Players must exist before any RemotePlayer.Start calls AddPlayer through Instance.
		Instance = this;
		Players = new List<RemotePlayer>();
	}

	protected override void Start()
	{
		// The host counts as playing until SetHostPlaying says otherwise.
		HostPlaying = true;
		base.Start();

		QuestionCards.AddRange(AllQuestions.text.Split('\n'));
		AnswerCards.AddRange(Answers.text.Split('\n'));

		for ( int i = 0; i < QuestionCards.Count; i++ ) {
			// Without FullGame only IDs 0 to 16 are drawable; for example, a 40-line file gives 17
			// free and 23 paid questions.
			if ( FullGame || i < 17 ) {
				m_questions.Add(i);
			} else {
				m_paidQuestions.Add(i);
			}
		}

		for ( int i = 0; i < AnswerCards.Count; i++ ) {
			// Same split for answers, with IDs 0 to 199 free.
			if ( FullGame || i < 200 ) {
				m_answers.Add(i);
			} else {
				m_paidAnswers.Add(i);
			}
		}

		// The store passes the SKU as the sender, so its string form is what ItemPurchased
		// matches.
		BelmelorStoreKit.Instance.OnItemPurchased += (object sender, System.EventArgs e) => {
			ItemPurchased(sender.ToString());
		};
	}

	public void AddPlayer(RemotePlayer player)
	{
		Players.Add(player);
	}

	/// <summary>
	/// Clearing each deck first makes FillDeck draw a full CardsInDeck cards for every player.
	/// </summary>
	public void BeginGame()
	{
		m_answerCount = 0;
		m_voteCount = 0;
		m_roundCount = 0;
		m_hostVotes = 0;
		m_hostAnswer = -1;
		m_hostScore = 0;
		m_waitingForHostPlayingResponse = true;

		foreach( RemotePlayer player in Players ) {
			player.Deck.Clear();
			player.DeckText.Clear();
			player.FillDeck();
			player.ScreenState = RemotePlayer.PlayerScreen.Waiting;
		}

		StartCoroutine(DoStartNewGame());
	}

	/// <summary>
	/// Each clip is awaited by polling isPlaying once per frame, so clips never overlap.
	/// </summary>
	IEnumerator DoStartNewGame()
	{
		GameInProgress = true;
		QuestionSpeaker.clip = WelcomeMessageAudio;
		QuestionSpeaker.Play();
		while (QuestionSpeaker.isPlaying)
		{
			yield return null;
		}

		// Needs between 1 and PlayerCountAudio.Length players, because the index is Players.Count
		// - 1.
		QuestionSpeaker.clip = PlayerCountAudio[Players.Count - 1];
		QuestionSpeaker.Play();
		while (QuestionSpeaker.isPlaying)
		{
			yield return null;
		}

		// With two or fewer players the lobby is told that the host plays, without asking;
		// otherwise it asks. The wait below lasts until SetHostPlaying runs.
		if (PlayerCount <= 2)
		{
			Lobby l = FindObjectOfType<Lobby>();
			if (l)
			{
				l.HostPlaysResponse(true);
			}
		} else {
			Lobby l = FindObjectOfType<Lobby>();
			if (l)
			{
				l.AskIfHostPlays();
			}
		}

		while (m_waitingForHostPlayingResponse)
		{
			yield return null;
		}

		QuestionSpeaker.clip = InstructionAudio;
		QuestionSpeaker.Play();
		while (QuestionSpeaker.isPlaying)
		{
			yield return null;
		}

		foreach( RemotePlayer player in Players )
		{
			player.ScreenState = RemotePlayer.PlayerScreen.Deck;
		}

		PushQuestionScreen();
	}

	/// <summary>
	/// Plays one round's reveal, vote and scoring on the given answer screen.
	/// </summary>
	IEnumerator ReadbackAnswers(AnswerScreen screen)
	{
		m_voteCount = 0;
		m_answerCount = 0;

		AudioSource qAudio = QuestionSpeaker;
		AudioSource aAudio = AnswerSpeaker;
		List<AnswerEntry> answers = new List<AnswerEntry>();
		List<int> answerIds = new List<int>();
		List<string> answerText = new List<string>();

		Dictionary<int, RemotePlayer> randomOrder = new Dictionary<int, RemotePlayer>();

		bool addedHost = false;
		// One slot per player, plus one for the host when playing.
		int keyCount = Players.Count;
		if ( HostPlaying ) keyCount++;
		// The flag is not reset by BeginGame, so voting is explained only once for the life of
		// this object.
		if ( !m_hasExplainedVoting ) {
			AnswerSpeaker.clip = ExplainVoting;
			AnswerSpeaker.Play();
			while ( AnswerSpeaker.isPlaying ) yield return null;
			m_hasExplainedVoting = true;
		}

		// With nobody connected, the quit prompt is shown and the round waits until a player
		// joins.
		if ( Players.Count == 0)
		{
			Push(QuitGamePrefab);
			while ( Players.Count == 0 ) yield return null;
		}

		// Builds a random reading order. Random player indices are added until each appears once,
		// and the host takes key int.MaxValue with a null value, on a 25% roll or on the first
		// repeated index. For example, with 3 players and the host playing, keyCount is 4. Values
		// are read in enumeration order, which for this add-only Dictionary follows insertion.
		while (randomOrder.Keys.Count != keyCount )
		{
			if ( HostPlaying && !addedHost && Random.Range(0.0f, 1.0f) < 0.25f ) {
				randomOrder.Add(int.MaxValue, null);
				addedHost = true;
			} else {
				int test = Random.Range(0, Players.Count);
				if ( randomOrder.ContainsKey(test) == false ) {
					randomOrder.Add(test, Players[test]);
				} else if ( HostPlaying && !addedHost ) {
					randomOrder.Add(int.MaxValue, null);
					addedHost = true;
				}
			}
		}
		foreach ( RemotePlayer player in randomOrder.Values ) {
			int answer = 0;

			// The cast to object compares the raw reference and skips Unity's overloaded ==; null
			// marks the host slot.
			if ( (object)player == null )
			{
				answer = DrawAnswerCard();
				m_hostAnswer = answer;
			} else {
				answer = player.Answer;
			}

			// qAudio still holds the question clip, so the question is replayed before each
			// answer.
			qAudio.Play();
			while ( qAudio.isPlaying )
				yield return null;

			// An ID with no clip keeps the previous clip and pauses for a second.
			if ( AnswerAudio.Length <= answer ) {
				Debug.LogError(answer + " is an invalid answer ID!");
				yield return new WaitForSeconds(1);
			} else {
				aAudio.clip = AnswerAudio[answer];
			}
			answers.Add(screen.ShowAnswer(answer));
			answerIds.Add(answer);
			answerText.Add(GetTextForAnswer(answer));
			aAudio.Play();
			while ( aAudio.isPlaying )
				yield return null;
			screen.FadeOutAnswer();
			yield return new WaitForSeconds(1.0f);
		}

		// Reactivates every entry shown above so all the answers are visible for voting.
		foreach( AnswerEntry e in answers ) {
			e.gameObject.SetActive(true);
		}
		QuestionSpeaker.clip = VoteAudio[Random.Range(0, VoteAudio.Length)];
		QuestionSpeaker.Play();
		while ( QuestionSpeaker.isPlaying )
		{
			yield return null;
		}
		QuestionSpeaker.clip = GetQuestionAudio();

		// Votes are reset to -1 first, because ServerSetVote ignores a player whose Vote is
		// already set.
		foreach ( RemotePlayer p in Players )
		{
			p.Vote = -1;
			p.RpcVoteForAnswers(QuestionText, answerIds.ToArray(), answerText.ToArray());
		}

		// Voting ends when every player has voted or after 30 seconds of unpaused time; while
		// timeScale is 0 the timer neither counts down nor redraws.
		float timer = 30.0f;
		while ( m_voteCount < Players.Count && timer > 0.0f ) {
			if ( Time.timeScale == 0.0f ) {
				yield return null;
				continue;
			}
			(CurrentState as AnswerScreen).TimerText.text = Mathf.Floor(timer).ToString("##");
			timer -= Time.deltaTime;
			yield return null;
		}
		(CurrentState as AnswerScreen).TimerText.text = string.Empty;

		QuestionSpeaker.clip = DoneVotingAudio[Random.Range(0, DoneVotingAudio.Length)];
		QuestionSpeaker.Play();
		while ( QuestionSpeaker.isPlaying )
		{
			yield return null;
		}

		int voteIndex = 0;
		RemotePlayer bestPlayer = null;
		int bestScore = 0;
		int totalVotesShown = 0;

		// The tenth round (m_roundCount 9, counted from 0) scores double.
		int roundMultiplier = m_roundCount == 9 ? 2 : 1;
		foreach ( RemotePlayer player in randomOrder.Values ) {
			int score = 0;

			if ( (object)player == null )
			{
				score = VotesForID(m_hostAnswer);
			} else {
				score = VotesForID(player.Answer);
			}
			// True once the votes already shown equal the player count, so answers read after all
			// votes are placed reveal quickly.
			bool goFast = totalVotesShown == PlayerCount;
			bool ownerVotedForSelf = (object)player == null ? false : player.Answer == player.Vote;
			yield return StartCoroutine(answers[voteIndex].SetNameAndVotes((object)player == null ? "Lou Cipher" : player.Name, score, goFast, ownerVotedForSelf));
			totalVotesShown += score;
			if ( (object)player != null )
			{
				// Each vote is worth 100 points, or 200 in the final round; for example, 2 votes
				// in round ten give 400.
				player.Score += score * 100 * roundMultiplier;
			} else {
				m_hostScore += score * 100 * roundMultiplier;
			}
			// The strict > keeps the first answer read on a tie. If no answer gets a vote,
			// bestPlayer stays null.
			if ( score > bestScore )
			{
				bestScore = score;
				bestPlayer = player;
			}

			voteIndex++;
			yield return new WaitForSeconds(0.75f);
		}

		if ( bestPlayer != null )
		{
			// A 500-point bonus (1000 in the final round) goes to the top remote player; the host
			// gets none.
			bestPlayer.Score += 500 * roundMultiplier;
		}

		screen.ShowWinner(bestPlayer, bestScore);
		m_roundCount++;
		yield return new WaitForSeconds(2.0f);

		// After rounds one to nine the next round is announced; for example, after the third round
		// m_roundCount is 3 and the text says round 4.
		if ( m_roundCount < 10 )
		{
			screen.BigAnswerText.text = "Time for round " + (m_roundCount+1);
		}

		yield return new WaitForSeconds(2.0f);
		screen.FadeOutAnswer();

		// After the ninth round the final-round clip plays before round ten begins.
		if ( m_roundCount == 9 )
		{
			QuestionSpeaker.clip = FinalRoundAudio;
			QuestionSpeaker.Play();
			while( QuestionSpeaker.isPlaying ) yield return null;
		}

		if ( Players.Count == 0)
		{
			Push(QuitGamePrefab);
			while ( CurrentState is QuitGame ) yield return null;
		}

		// Popping the answer screen returns to the question screen for the next round; after ten
		// rounds the winner sequence runs instead.
		if ( m_roundCount <= 9 ) {
			Pop();
		} else {
			QuestionSpeaker.clip = TimeToAnnounceWinner;
			QuestionSpeaker.Play();
			WinnerScreen winnerScreen = Push(WinnerPrefab) as WinnerScreen;
			while ( QuestionSpeaker.isPlaying ) yield return null;

			yield return StartCoroutine(winnerScreen.StartSequence(HostPlaying, m_hostScore));

			Push(CreditsScreenPrefab);
			yield return null;

			if ( m_runOutOfFreeCards && FullGame == false )
			{
				Debug.LogError("Pushing buy iap menu");
				//play some sound
				QuestionSpeaker.clip = BuyIAPAudio;
				QuestionSpeaker.Play();
				PushIAP();
			}
		}
	}

	/// <summary>
	/// Counts the players whose Vote equals id; only remote players vote.
	/// </summary>
	public int VotesForID(int id) {
		int votes = 0;
		foreach ( RemotePlayer p in Players )
		{
			if ( p.Vote == id) {
				votes++;
			} else if ( m_hostAnswer == id ) {
				m_hostVotes++;
			}
		}
		return votes;
	}

	public void PlayerVoted() { m_voteCount++; }

	/// <summary>
	/// Clears last round's answers and votes, then draws a question that will not repeat until the
	/// question pool runs out.
	/// </summary>
	public void NewQuestion()
	{
		(CurrentState as QuestionScreen).Reset();
		m_voteCount = 0;
		m_answerCount = 0;
		m_hostVotes = 0;
		m_hostAnswer = -1;

		foreach( RemotePlayer p in Players )
		{
			p.ClearAnswer();
			p.Vote = -1;
		}

		// With no question cards at all, it returns after the reset and draws nothing.
		if ( m_questions.Count == 0 && m_usedQuestions.Count == 0 ) return;
		
		// An empty pool is refilled from the used questions, so repeats begin only after every
		// drawable question has been asked.
		if ( m_questions.Count  == 0 )
		{
			m_questions.AddRange(m_usedQuestions);
			m_usedQuestions.Clear();
			if ( !FullGame )
			{
				m_runOutOfFreeCards = true;
			}
		}

		int idx = Random.Range(0, m_questions.Count);
		QuestionScreen screen = GetComponent<UIManager>().CurrentState as QuestionScreen;
		if ( !screen )
		{
			Debug.LogError("New question requested, but current state isn't QuestionScreen!");
			return;
		}
		CurrentQuestion = m_questions[idx];
		QuestionText = QuestionCards[CurrentQuestion];
		screen.SetText(QuestionText);
		// Moving the drawn ID to the used list keeps it out of later draws until the pool is
		// refilled.
		m_usedQuestions.Add(CurrentQuestion);
		m_questions.RemoveAt(idx);
		StartCoroutine(Utils.FadeIn(screen.QuestionText, 0.75f));
		StartCoroutine(Utils.FadeIn(screen.QuestionShadow, 0.75f));
		PlayQuestion();

		foreach ( RemotePlayer q in Players )
		{
			q.ScreenState = RemotePlayer.PlayerScreen.Deck;
		}
	}

	void PlayQuestion()
	{
		QuestionScreen screen = GetComponent<UIManager>().CurrentState as QuestionScreen;
		if ( !screen )
		{
			Debug.LogError("New question requested, but current state isn't QuestionScreen!");
			return;
		}
		QuestionSpeaker.clip = GetQuestionAudio();
		if ( QuestionSpeaker.clip != null)
			QuestionSpeaker.Play();
	}

	void PlayAnswer(int answer)
	{
		AnswerSpeaker.clip = GetAnswerAudio(answer);
		AnswerSpeaker.Play();
	}

	/// <summary>
	/// Questions past the end of the audio array have no clip, and PlayQuestion then stays silent.
	/// </summary>
	public AudioClip GetQuestionAudio() 
	{
		if ( CurrentQuestion >= QuestionAudio.Length ) {
			return null;
		}
		return QuestionAudio[CurrentQuestion];
	}

	public AudioClip GetAnswerAudio(int answer)
	{
		if ( answer >= AnswerAudio.Length ) {
			return null;
		}
		return AnswerAudio[answer];
	}

	/// <summary>
	/// Draws a random available answer ID and moves it to the used list. When the available list
	/// empties, the used cards are put back, including cards still held in decks. Returns 0 when no
	/// cards exist.
	/// </summary>
	public int DrawAnswerCard()
	{
		if ( m_answers.Count == 0 && m_usedAnswers.Count == 0 ) {
			Debug.LogError("No answers!!");
			return 0;
		}

		if ( m_answers.Count == 0 )
		{
			m_answers.AddRange(m_usedAnswers);
			m_usedAnswers.Clear();
		}

		int idx = Random.Range(0, m_answers.Count);
		int answer = m_answers[idx];
		m_answers.RemoveAt(idx);
		m_usedAnswers.Add(answer);

		return answer;
	}

	/// <summary>
	/// Marks the player's slot as ready on the question screen. Once the count reaches PlayerCount,
	/// it moves to the answer screen after one second.
	/// </summary>
	public void PlayerAnswered(RemotePlayer p)
	{ 
		m_answerCount++; 
		int idx = Players.IndexOf(p);

		if ( idx != -1 )
		{
			(CurrentState as QuestionScreen).PlayerReady(idx);
		}

		if ( m_answerCount >= PlayerCount) {
			StartCoroutine(AllPlayersReady(1.0f));
		}
	}

	public IEnumerator AllPlayersReady(float waitTime)
	{
		if ( waitTime > 0.0f ) {
			yield return new WaitForSeconds(waitTime);
		}
		AnswerScreen answerScreen = Push(AnswerScreenPrefab) as AnswerScreen;
		answerScreen.SetQuestion(QuestionText);
		StartCoroutine(ReadbackAnswers(answerScreen));
	}

	public string GetTextForAnswer(int id)
	{
		return AnswerCards[id];
	}

	/// <summary>
	/// Linear search by exact text; unknown text is logged and returns 0.
	/// </summary>
	public int GetAnswerID(string text)
	{
		for(int i=0;i<AnswerCards.Count;i++)
		{
			if ( AnswerCards[i] == text ) {
				return i;
			}
		}
		Debug.LogError(text + " is not a valid answer!");
		return 0;
	}

	/// <summary>
	/// Destroyed players compare equal to null under Unity's ==, so this drops them. Going
	/// backwards keeps RemoveAt from skipping entries.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		for( int i=Players.Count-1; i >= 0; i-- ) {
			if ( Players[i] == null ) {
				Players.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// StopAllCoroutines halts any round in progress; GoToStartSoon is started afterwards so it
	/// keeps running.
	/// </summary>
	public void QuitGame()
	{
		GameInProgress = false;
		StopAllCoroutines();
		foreach( RemotePlayer p in Players )
		{
			p.ScreenState = RemotePlayer.PlayerScreen.GameOver;
		}
		StartCoroutine(GoToStartSoon());
	}

	/// <summary>
	/// After a quarter second, clears the players and saved player data, leaves the Photon room if
	/// in one, and returns to the default Lobby state.
	/// </summary>
	IEnumerator GoToStartSoon()
	{
		yield return new WaitForSeconds(0.25f);
		Instance.Players.Clear();
		RemotePlayer.ClearPlayerData();
		Lobby lobby = DefaultInstance as Lobby;
		lobby.Connector.RoomCode = string.Empty;
		if (lobby.Connector.IsInRoom)
		{
			PhotonNetwork.LeaveRoom();
		}
		PopToDefault();
	}

	public string RoomID { get; set;}

	public bool HostPlaying { get; private set; }

	/// <summary>
	/// Called with the host-plays decision; this releases DoStartNewGame's wait.
	/// </summary>
	public void SetHostPlaying(bool isPlaying)
	{
		HostPlaying = isPlaying;
		m_waitingForHostPlayingResponse = false;
	}

	public void PushQuestionScreen() {
		Push(QuestionScreenPrefab);
	}

	public void PushIAP() {
		Push(IAPPrefab);
	}

	/// <summary>
	/// Only the "fullgame" SKU is handled: paid cards join the drawable pools, and the purchase
	/// menu closes if it is on top.
	/// </summary>
	public void ItemPurchased(string sku) {
		switch ( sku ) {
			case "fullgame": {
				FullGame = true;
				m_questions.AddRange(m_paidQuestions);
				m_paidQuestions.Clear();
				m_answers.AddRange(m_paidAnswers);
				m_paidAnswers.Clear();
				if ( CurrentState is IapMenu )
				{
					CurrentState.PopFromStack();
				}
				break;
			}
		}
	}

	public bool FullGame {get;set;}

	public bool GameInProgress { get; set;}
	public int PlayerCount { get { return Players.Count;}}
	public int Round { get { return m_roundCount; } }
}
