/*
 * Photo step for the player profile: TakePic captures a webcam frame into PlayerManager.PlayerPic,
 * and ReviewPic and RetakePic switch between the review and camera panels. Start pops the state
 * and calls AcceptPic, completing the profile at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SelfieWindow : GameUIState
{
	public RawImage CameraTexture;
	public RawImage ReviewTexture;
	
	public Text PicName;

	public RectTransform PicPanel;
	public RectTransform ReviewPanel;

	private WebCamTexture m_cam;

	void Start()
	{
		PlayerManager.Instance.Pop();
		this.AcceptPic();
	}

	public void TakePic()
	{
		StartCoroutine(DoTakePic());
	}

	private IEnumerator DoTakePic()
	{
		yield return null;

		// Pixels are read at end of frame, after rendering; the null yield before it skips one
		// frame first.
		yield return new WaitForEndOfFrame();

		// Sized to the camera's resolution so SetPixels receives a matching pixel count.
		Texture2D snap = new Texture2D(m_cam.width, m_cam.height);
		snap.SetPixels(m_cam.GetPixels());
		snap.Apply();
		PlayerManager.Instance.PlayerPic = snap;

		this.ReviewPic();
	}

	public void ReviewPic()
	{
		ReviewPanel.gameObject.SetActive(true);
		PicPanel.gameObject.SetActive(false);
		ReviewTexture.texture = PlayerManager.Instance.PlayerPic;
		PicName.text = PlayerManager.Instance.PlayerName;
	}

	public void RetakePic()
	{
		ReviewPanel.gameObject.SetActive(false);
		PicPanel.gameObject.SetActive(true);
	}

	public void AcceptPic()
	{
		PlayerManager.Instance.ProfileComplete();
	}
}
