using UnityEngine;

public class GameUIState : MonoBehaviour
{
	public UIManager Manager { get; set; }

	protected virtual void OnUnsupressed()
	{
		gameObject.SetActive(true);
	}

	protected virtual void OnSupression()
	{
		gameObject.SetActive(false);
	}

	protected virtual void Update()
	{
	}

	public void PopFromStack()
	{
		Manager.Pop();
	}
}
