using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Belmelor
{
	public IEnumerator FadeIn(Graphic graphic, float seconds)
	{
		Color color = graphic.color;
		for ( float t = 0.0f; t < seconds; t += Time.deltaTime )
		{
			color.a = t / seconds;
			graphic.color = color;
			yield return null;
		}
		color.a = 1.0f;
		graphic.color = color;
	}
}
