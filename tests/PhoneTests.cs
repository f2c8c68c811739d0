/*
 * Checks the phone side: two tests drive the ClientMain scene in process, and one starts a host
 * and a phone as separate game processes on the same local port. Those processes are steered by
 * typing command lines on their input and checked by waiting for lines in their console output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

public class PhoneTests
{
	class App : IDisposable
	{
		Process m_process;
		List<string> m_lines = new List<string>();
		int m_read;

		public App(int port)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Game.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
			// Both processes get the same port so the phone can reach the host.
			info.Environment["PHOTON_PORT"] = port.ToString();
			m_process = Process.Start(info);
			// Output arrives on another thread, so lines are added and read under a lock; a null
			// line is stored as empty.
			m_process.OutputDataReceived += (sender, e) => { lock ( m_lines ) m_lines.Add(e.Data ?? string.Empty); };
			m_process.BeginOutputReadLine();
		}

		public void Type(params string[] lines)
		{
			foreach ( string line in lines ) m_process.StandardInput.WriteLine(line);
		}

		/// <summary>
		/// Each line is matched at most once, since m_read only moves forward; the last group is
		/// returned, so "^RoomCode: ([A-Z]{4})$" on "RoomCode: ABCD" gives "ABCD", and a pattern
		/// with no group gives the whole match.
		/// </summary>
		public string WaitFor(string pattern)
		{
			for ( DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end; Thread.Sleep(50) )
				lock ( m_lines )
					while ( m_read < m_lines.Count )
					{
						Match match = Regex.Match(m_lines[m_read++], pattern);
						if ( match.Success ) return match.Groups[match.Groups.Count - 1].Value;
					}
			// After 60 seconds of polling every 50 ms, the error lists all output so far.
			throw new TimeoutException(pattern + " not in:\n" + string.Join("\n", m_lines));
		}

		public void Dispose()
		{
			m_process.Kill();
		}
	}

	static string[] Letters(string word)
	{
		// "ann" becomes three EnterCharacter lines, for a, n and n.
		return Array.ConvertAll(word.ToCharArray(), c => "JoinGameWindow.EnterCharacter " + c);
	}

	[Fact]
	public void JoinWindowSaysWhatIsMissing()
	{
		Play.Load("ClientMain");
		JoinGameWindow join = (JoinGameWindow)PlayerManager.Instance.CurrentState;
		join.JoinGame();
		Assert.StartsWith("Really? You don't have a name?", join.ResponseField.text);
		join.EnterCharacter("a");
		join.EnterCharacter("b");
		// Two letters and a backspace leave one, shown upper-case.
		join.Backspace();
		Assert.Equal("A", join.NameLabel.text);
		join.JoinGame();
		Assert.Equal("Enter your room code", join.ResponseField.text);
		Assert.True(join.CodeLabel0.transform.parent.gameObject.activeInHierarchy);
		join.JoinGame();
		Assert.Equal("You forgot to enter the room code Einstein.", join.ResponseField.text);
		join.EnterCharacter("x");
		join.JoinGame();
		Assert.Equal("You forgot to enter the whole room code Einstein.", join.ResponseField.text);
		join.Back();
		Assert.True(join.NameLabel.transform.parent.gameObject.activeInHierarchy);
		Assert.False(join.CodeLabel0.transform.parent.gameObject.activeInHierarchy);
	}

	[Fact]
	public void VoteDataSentAgainReplacesTheCards()
	{
		Play.Load("ClientMain");
		VoteWindow window = (VoteWindow)PlayerManager.Instance.Push(PlayerManager.Instance.VoteWindowPrefab);
		window.SetQuestion("Why?");
		window.FillCards(new[] { 1, 2, 3, 4 }, new[] { "a", "b", "c", "d" });
		// The second fill must replace the first four cards, not add to them.
		window.FillCards(new[] { 5, 6, 7, 8 }, new[] { "e", "f", "g", "h" });
		Play.Frames(1);
		Assert.Equal(new[] { 5, 6, 7, 8 }, Array.ConvertAll(window.AnswerParent.GetComponentsInChildren<ClientVoteEntry>(), e => e.AnswerID));
	}

	[Fact]
	public void APhoneJoinsAnswersAndVotesWithTheHost()
	{
		// Port 0 lets the system pick a free port, which is released for the apps to use.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		using App host = new App(port), phone = new App(port);
		host.Type("AppMainScreenUI.HostGameClicked");
		string code = host.WaitFor("^RoomCode: ([A-Z]{4})$");
		phone.Type("AppMainScreenUI.JoinGameClicked");
		phone.WaitFor("^JoinGameWindow shown");
		phone.Type(Letters("ann"));
		phone.Type("JoinGameWindow.JoinGame");
		// A code that differs from the real one, to get the no-game reply.
		phone.Type(Letters(code == "QQQQ" ? "ZZZZ" : "QQQQ"));
		phone.Type("JoinGameWindow.JoinGame");
		phone.WaitFor("^Response: There is no game");
		phone.Type("JoinGameWindow.Backspace", "JoinGameWindow.Backspace", "JoinGameWindow.Backspace", "JoinGameWindow.Backspace");
		phone.Type(Letters(code));
		phone.Type("JoinGameWindow.JoinGame");
		host.WaitFor("^Players: ANN$");
		phone.WaitFor("^ConnectingWindow shown");
		phone.Type("ConnectingWindow.StartGame");
		string card = phone.WaitFor("^Card3: (.*)$");
		phone.Type("Card[3].Clicked");
		host.WaitFor("^Answer: " + Regex.Escape(card) + "$");
		phone.WaitFor("^VoteAnswer: ");
		phone.WaitFor("^VoteAnswer: ");
		// The name is kept after Reset, so one JoinGame goes straight on to the code.
		phone.Type("PlayerManager.Reset", "JoinGameWindow.JoinGame");
		phone.Type(Letters(code));
		phone.Type("JoinGameWindow.JoinGame");
		host.WaitFor("^SERVER: Restoring player ANN$");
		phone.WaitFor("^VoteAnswer: ");
		phone.Type("ClientVoteEntry[0].Clicked");
		host.WaitFor("^Votes: 1 votes$");
	}
}
