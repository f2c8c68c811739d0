using UnityEngine;

public class Connector : MonoBehaviour
{
	public string RoomCode { get; set; }

	public bool IsInRoom { get { return PhotonNetwork.inRoom; } }

	void Update()
	{
		if ( string.IsNullOrEmpty(RoomCode) )
		{
			string code = string.Empty;
			for ( int i = 0; i < 4; i++ )
			{
				code += (char)('A' + Random.Range(0, 26));
			}
			RoomCode = code;
			PhotonNetwork.CreateRoom(RoomCode);
		}
	}
}
