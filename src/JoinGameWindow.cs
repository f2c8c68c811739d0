/*
 * Two-stage join form: the player types a name, then a four-character room code shown one letter
 * per label, and only then does PlayerManager.JoinGame receive both. Input comes either from
 * button taps through EnterCharacter and Backspace, or from an on-screen keyboard whose text
 * Update copies into the same fields each frame. m_enteringCode decides which field every input
 * path edits, and JoinGame and Back flip it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class JoinGameWindow : GameUIState
{
	private string m_codeField = string.Empty;
	private string m_nameField = string.Empty;
	/// <summary>
	/// False while the name is typed; true once JoinGame accepts a name, after which all input goes
	/// to the code.
	/// </summary>
	private bool m_enteringCode = false;
	
	public Text CodeLabel0;
	public Text CodeLabel1;
	public Text CodeLabel2;
	public Text CodeLabel3;
	public Text NameLabel;
	public Text ResponseField;

	/// <summary>
	/// On-screen keyboard whose text Update mirrors into the name or code while it is non-null.
	/// </summary>
	private TouchScreenKeyboard m_keyboard;

	protected override void OnUnsupressed()
	{
		base.OnUnsupressed();
		StartCoroutine(OpenKeyboard());
	}

	private IEnumerator OpenKeyboard()
	{
		yield return new WaitForSeconds(0.35f);
	}

	protected override void OnSupression()
	{
		base.OnSupression();
		StopCoroutine("OpenKeyboard");
		// Hides and drops any open keyboard so Update stops reading it once this window is
		// covered.
		if(m_keyboard != null)
		{
			m_keyboard.active = false;
			m_keyboard = null;
		}
	}

	/// <summary>
	/// Clears the code and its labels but keeps the typed name, then returns to name entry via
	/// Back.
	/// </summary>
	public void Reset()
	{
		m_codeField = string.Empty;
		CodeLabel0.text = string.Empty;
		CodeLabel1.text = string.Empty;
		CodeLabel2.text = string.Empty;
		CodeLabel3.text = string.Empty;
		this.Back();
	}
		
	/// <summary>
	/// Two-step submit: the first call with a name swaps to code entry; later calls join only with
	/// exactly four code characters.
	/// </summary>
	public void JoinGame()
	{
		if(m_nameField.Length == 0){
			ResponseField.text = "Really? You don't have a name? How will your friends know who to make fun of?";
			return;
		}
		if(!m_enteringCode)
		{
			NameLabel.transform.parent.gameObject.SetActive(false);
			CodeLabel0.transform.parent.gameObject.SetActive(true);
			CodeLabel1.transform.parent.gameObject.SetActive(true);
			CodeLabel2.transform.parent.gameObject.SetActive(true);
			CodeLabel3.transform.parent.gameObject.SetActive(true);
			ResponseField.text = "Enter your room code";
			m_enteringCode = true;
			return;
		}
		if(m_codeField.Length == 0){
			ResponseField.text = "You forgot to enter the room code Einstein.";
			return;
		}
		if(m_codeField.Length != 4)
		{
			ResponseField.text = "You forgot to enter the whole room code Einstein.";
			return;
		}
		PlayerManager.Instance.JoinGame(m_codeField, m_nameField);
	}

	public void Back()
	{
		m_enteringCode = false;
		NameLabel.transform.parent.gameObject.SetActive(true);
		CodeLabel0.transform.parent.gameObject.SetActive(false);
		CodeLabel1.transform.parent.gameObject.SetActive(false);
		CodeLabel2.transform.parent.gameObject.SetActive(false);
		CodeLabel3.transform.parent.gameObject.SetActive(false);
		ResponseField.text = "Enter your name";
	}

	/// <summary>
	/// Appends uppercased input; the code stops at 4 characters and the name at 12, so extra taps
	/// are ignored. Code labels are only written here, since appending never shortens the code.
	/// </summary>
	public void EnterCharacter(string letter)
	{
		if(m_enteringCode)
		{
			if(m_codeField.Length < 4){
				m_codeField = m_codeField + letter.ToUpper();
			}

			if(m_codeField.Length > 0){
				CodeLabel0.text = m_codeField[0].ToString();
			}
			if(m_codeField.Length > 1){
				CodeLabel1.text = m_codeField[1].ToString();
			}
			if(m_codeField.Length > 2){
				CodeLabel2.text = m_codeField[2].ToString();
			}
			if(m_codeField.Length > 3){
				CodeLabel3.text = m_codeField[3].ToString();
			}
		}
		else
		{
			if(m_nameField.Length < 12){
				m_nameField = m_nameField + letter.ToUpper();
			}
			NameLabel.text = m_nameField;
		}
	}

	/// <summary>
	/// Drops the last character, then rewrites or blanks every code label so a removed letter
	/// leaves no stale label, e.g. "ABC" to "AB" empties the third label.
	/// </summary>
	public void Backspace()
	{
		if(m_enteringCode)
		{
			if(m_codeField.Length > 0){
				m_codeField = m_codeField.Remove(m_codeField.Length - 1);
			}
			
			if(m_codeField.Length > 0){
				CodeLabel0.text = m_codeField[0].ToString();
			}
			else{
				CodeLabel0.text = string.Empty;
			}
			if(m_codeField.Length > 1){
				CodeLabel1.text = m_codeField[1].ToString();
			}
			else{
				CodeLabel1.text = string.Empty;
			}
			if(m_codeField.Length > 2){
				CodeLabel2.text = m_codeField[2].ToString();
			}
			else{
				CodeLabel2.text = string.Empty;
			}
			if(m_codeField.Length > 3){
				CodeLabel3.text = m_codeField[3].ToString();
			}
			else{
				CodeLabel3.text = string.Empty;
			}
		}
		else
		{
			if(m_nameField.Length > 0){
				m_nameField = m_nameField.Remove(m_nameField.Length - 1);
			}
			
			NameLabel.text = m_nameField;
		}
	}

	protected override void Update()
	{
		base.Update();

		if(m_keyboard != null)
		{
			// A finished keyboard submits through JoinGame; during name entry a fresh blank
			// keyboard is opened first so the code can be typed next.
			if(m_keyboard.done)
			{
				if(!m_enteringCode)
				{
					m_keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
				}
				JoinGame();
			}
			else
			{
				if(m_enteringCode)
				{
					// Text of five or more characters is rejected and the keyboard is reset to the
					// stored code, so typing "ABCDE" leaves "ABCD".
					if(m_keyboard.text.Length < 5){
						m_codeField = m_keyboard.text.ToUpper();
					}

					m_keyboard.text = m_codeField;

					if(m_codeField.Length > 0){
						CodeLabel0.text = m_codeField[0].ToString();
					}
					else{
						CodeLabel0.text = string.Empty;
					}
					if(m_codeField.Length > 1){
						CodeLabel1.text = m_codeField[1].ToString();
					}
					else{
						CodeLabel1.text = string.Empty;
					}
					if(m_codeField.Length > 2){
						CodeLabel2.text = m_codeField[2].ToString();
					}
					else{
						CodeLabel2.text = string.Empty;
					}
					if(m_codeField.Length > 3){
						CodeLabel3.text = m_codeField[3].ToString();
					}
					else{
						CodeLabel3.text = string.Empty;
					}
				}
				else
				{
					// Keyboard text is copied only while the stored name is under 12 characters.
					if(m_nameField.Length < 12){
						m_nameField = m_keyboard.text;
					}
					
					NameLabel.text = m_nameField;
				}
			}

		}
	}

	public void LoadAppMain()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("AppMain");
	}
}
