/*
 * Resets time and offline networking before loading a scene, and steps the game in quarter-second
 * frames, up to 5000 when waiting for a condition; tests never run in parallel.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static void Load(string scene)
	{
		Time.timeScale = 1f;
		PhotonNetwork.offlineMode = true;
		SceneManager.LoadScene(scene);
		Frames(2);
	}

	public static void Frames(int count)
	{
		for ( int i = 0; i < count; i++ ) Player.Frame(0.25f);
	}

	public static void Until(Func<bool> done)
	{
		for ( int i = 0; i < 5000 && !done(); i++ ) Player.Frame(0.25f);
		Assert.True(done());
	}
}
