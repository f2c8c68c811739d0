using UnityEngine;
using System.Collections.Generic;

public class UIManager : MonoBehaviour
{
	public GameUIState DefaultStatePrefab;

	List<GameUIState> m_stack = new List<GameUIState>();

	public GameUIState DefaultInstance { get; private set; }

	public GameUIState CurrentState
	{
		get { return m_stack.Count > 0 ? m_stack[m_stack.Count - 1] : null; }
	}

	protected virtual void Start()
	{
		DefaultInstance = Push(DefaultStatePrefab);
	}

	protected virtual void Update()
	{
	}

	public GameUIState Push(GameUIState prefab)
	{
		if ( CurrentState )
		{
			CurrentState.SendMessage("OnSupression");
		}
		GameUIState state = Instantiate(prefab);
		state.transform.SetParent(transform);
		state.Manager = this;
		m_stack.Add(state);
		state.SendMessage("OnUnsupressed");
		return state;
	}

	public void Pop()
	{
		if ( m_stack.Count < 2 ) return;
		GameUIState top = CurrentState;
		m_stack.Remove(top);
		top.SendMessage("OnSupression");
		Destroy(top.gameObject);
		CurrentState.SendMessage("OnUnsupressed");
	}

	public void PopToDefault()
	{
		while ( m_stack.Count > 1 )
		{
			Pop();
		}
	}
}
