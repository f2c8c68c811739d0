using UnityEngine;

public class SplashScreen : GameUIState
{
	/// <summary>
	/// Does nothing; a button wired here has no effect.
	/// </summary>
	public void BeginGame()
	{
	}
}
