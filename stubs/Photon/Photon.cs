// Stand-in for Photon (PUN) and its rooms. A room lives in its master's process; phones join it over TCP
// on this machine's loopback, on the port that PHOTON_PORT gives (5055 when unset).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public enum PhotonTargets { MasterClient, Others }

public enum ViewSynchronization { Off, ReliableDeltaCompressed }

public class PunRPC : Attribute { }

public struct PhotonMessageInfo { }

public class PhotonPlayer
{
	public int ID;
}

public class PhotonStream
{
	internal List<object> m_values = new List<object>();

	public bool isWriting { get; internal set; }

	public void SendNext(object obj) { m_values.Add(obj); }

	public object ReceiveNext()
	{
		object value = m_values[0];
		m_values.RemoveAt(0);
		return value;
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	public int instantiationId;
	public List<Component> ObservedComponents = new List<Component> { null };
	public ViewSynchronization synchronization;
	internal int m_owner;

	public void TransferOwnership(PhotonPlayer newOwner)
	{
		m_owner = newOwner.ID;
		PhotonNetwork.Holder(instantiationId)?.Send("own", instantiationId, m_owner);
		PhotonNetwork.Transfered(instantiationId);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if ( PhotonNetwork.isMasterClient && target == PhotonTargets.MasterClient )
		{
			PhotonNetwork.Invoke(this, methodName, parameters);
		} else {
			PhotonNetwork.Send("rpc", instantiationId, methodName, parameters);
		}
	}

	void OnDestroy()
	{
		PhotonNetwork.s_views.Remove(instantiationId);
	}
}

class PhotonHandler : UnityEngine.MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.Service();
	}
}

public static class PhotonNetwork
{
	public static bool offlineMode;
	public static readonly PhotonPlayer masterClient = new PhotonPlayer { ID = 1 };
	public static event EventHandler OnOwnershipTransfered;

	internal static Dictionary<int, PhotonView> s_views = new Dictionary<int, PhotonView>();
	internal static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
	internal static ConcurrentQueue<KeyValuePair<Peer, object[]>> s_inbox = new ConcurrentQueue<KeyValuePair<Peer, object[]>>();
	static List<Peer> s_peers = new List<Peer>();
	static Peer s_master;
	static TcpListener s_listener;
	static GameObject s_handler;
	static string s_room;
	static int s_actor, s_lastActor = 1, s_lastView;
	static float s_nextSync;

	public static bool inRoom { get { return s_room != null; } }
	public static bool isMasterClient { get { return inRoom && s_actor == masterClient.ID; } }
	static int Port { get { return int.Parse(Environment.GetEnvironmentVariable("PHOTON_PORT") ?? "5055"); } }

	public static bool CreateRoom(string roomName)
	{
		StartHandler();
		if ( !offlineMode && s_listener == null )
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
			listener.Start();
			s_listener = listener;
			new Thread(() => { while ( true ) new Peer(listener.AcceptTcpClient()).Listen(); }) { IsBackground = true }.Start();
		}
		s_room = roomName;
		s_actor = masterClient.ID;
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		StartHandler();
		try
		{
			TcpClient client = new TcpClient { ReceiveTimeout = 5000 };
			client.Connect(IPAddress.Loopback, Port);
			Peer master = new Peer(client);
			master.Send("join", roomName);
			s_actor = (int)master.Read()[1];
			if ( s_actor == 0 )
			{
				master.Close();
				return false;
			}
			client.ReceiveTimeout = 0;
			s_room = roomName;
			s_master = master;
			master.Listen();
			return true;
		}
		catch ( Exception e )
		{
			Debug.LogError(e.Message);
			return false;
		}
	}

	public static void LeaveRoom()
	{
		foreach ( Peer p in s_peers ) p.Close();
		s_peers.Clear();
		s_master?.Close();
		s_master = null;
		s_room = null;
		foreach ( PhotonView v in s_views.Values ) UnityEngine.Object.Destroy(v.gameObject);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		int id = s_actor * 1000 + ++s_lastView;
		s_master?.Send("inst", prefabName, id);
		return Spawn(prefabName, id, s_actor);
	}

	static GameObject Spawn(string prefabName, int id, int owner)
	{
		GameObject go = UnityEngine.Object.Instantiate(s_prefabs[prefabName]);
		PhotonView view = go.GetComponent<PhotonView>();
		view.instantiationId = id;
		view.m_owner = owner;
		s_views[id] = view;
		return go;
	}

	static void StartHandler()
	{
		if ( !s_handler )
		{
			s_handler = new GameObject("PhotonHandler");
			s_handler.AddComponent<PhotonHandler>();
		}
	}

	internal static Peer Holder(int viewId)
	{
		return s_master ?? s_peers.Find(p => p.m_actor == viewId / 1000);
	}

	internal static void Send(params object[] message)
	{
		if ( s_master != null ) s_master.Send(message);
		else foreach ( Peer p in s_peers ) p.Send(message);
	}

	internal static void Transfered(int viewId)
	{
		OnOwnershipTransfered?.Invoke(viewId, EventArgs.Empty);
	}

	internal static void Invoke(PhotonView view, string methodName, object[] parameters)
	{
		foreach ( Component c in view.gameObject.m_components.ToArray() ) Player.Call(c, methodName, parameters);
	}

	static void Serialize(PhotonView view, PhotonStream stream)
	{
		if ( view.ObservedComponents[0] ) Player.Call(view.ObservedComponents[0], "OnPhotonSerializeView", stream, new PhotonMessageInfo());
	}

	internal static void Service()
	{
		KeyValuePair<Peer, object[]> message;
		while ( s_inbox.TryPeek(out message) && Handle(message.Key, message.Value) ) s_inbox.TryDequeue(out message);
		if ( Time.unscaledTime < s_nextSync ) return;
		s_nextSync = Time.unscaledTime + 0.1f;
		foreach ( PhotonView v in new List<PhotonView>(s_views.Values) )
		{
			Peer holder = Holder(v.instantiationId);
			if ( v.synchronization == ViewSynchronization.Off || v.m_owner != s_actor || holder == null ) continue;
			PhotonStream stream = new PhotonStream { isWriting = true };
			Serialize(v, stream);
			holder.Send("sync", v.instantiationId, stream.m_values.ToArray());
		}
	}

	static bool Handle(Peer from, object[] message)
	{
		if ( message == null )
		{
			bool masterLeft = from == s_master;
			s_peers.Remove(from);
			if ( masterLeft )
			{
				s_master = null;
				s_room = null;
			}
			foreach ( PhotonView v in s_views.Values )
			{
				if ( !masterLeft && v.instantiationId / 1000 != from.m_actor ) continue;
				if ( masterLeft ) v.SendMessage("OnNetworkDestroy");
				UnityEngine.Object.Destroy(v.gameObject);
			}
			return true;
		}
		string kind = (string)message[0];
		if ( kind == "join" )
		{
			bool open = isMasterClient && (string)message[1] == s_room;
			if ( open )
			{
				from.m_actor = ++s_lastActor;
				s_peers.Add(from);
			}
			from.Send("joined", open ? from.m_actor : 0);
			return true;
		}
		if ( kind == "inst" )
		{
			Spawn((string)message[1], (int)message[2], from.m_actor);
			return true;
		}
		PhotonView view;
		if ( !s_views.TryGetValue((int)message[1], out view) ) return true;
		if ( !view.m_started ) return false;
		if ( kind == "rpc" )
		{
			Invoke(view, (string)message[2], (object[])message[3]);
		} else if ( kind == "own" ) {
			view.m_owner = (int)message[2];
			Transfered(view.instantiationId);
		} else {
			PhotonStream stream = new PhotonStream();
			stream.m_values.AddRange((object[])message[2]);
			Serialize(view, stream);
		}
		return true;
	}
}

class Peer
{
	static readonly Type[] s_arrayTypes = { typeof(int), typeof(string), typeof(byte), typeof(object) };
	TcpClient m_client;
	BinaryWriter m_writer;
	BinaryReader m_reader;
	internal int m_actor;

	public Peer(TcpClient client)
	{
		m_client = client;
		m_writer = new BinaryWriter(client.GetStream());
		m_reader = new BinaryReader(client.GetStream());
	}

	public void Send(params object[] message)
	{
		try
		{
			Write(message);
			m_writer.Flush();
		}
		catch ( Exception )
		{
		}
	}

	public object[] Read()
	{
		return (object[])ReadValue();
	}

	public void Listen()
	{
		new Thread(() =>
		{
			try
			{
				while ( true ) PhotonNetwork.s_inbox.Enqueue(new KeyValuePair<Peer, object[]>(this, Read()));
			}
			catch ( Exception )
			{
				PhotonNetwork.s_inbox.Enqueue(new KeyValuePair<Peer, object[]>(this, null));
			}
		}) { IsBackground = true }.Start();
	}

	public void Close()
	{
		m_client.Close();
	}

	void Write(object value)
	{
		Array array = value as Array;
		m_writer.Write((byte)(value is int ? 1 : value is string ? 2 : value is byte ? 3 : array == null ? 0 : 4 + Array.IndexOf(s_arrayTypes, array.GetType().GetElementType())));
		if ( value is int i ) m_writer.Write(i);
		else if ( value is string s ) m_writer.Write(s);
		else if ( value is byte b ) m_writer.Write(b);
		else if ( array != null )
		{
			m_writer.Write(array.Length);
			foreach ( object item in array ) Write(item);
		}
	}

	object ReadValue()
	{
		byte tag = m_reader.ReadByte();
		if ( tag == 0 ) return null;
		if ( tag == 1 ) return m_reader.ReadInt32();
		if ( tag == 2 ) return m_reader.ReadString();
		if ( tag == 3 ) return m_reader.ReadByte();
		Array array = Array.CreateInstance(s_arrayTypes[tag - 4], m_reader.ReadInt32());
		for ( int i = 0; i < array.Length; i++ ) array.SetValue(ReadValue(), i);
		return array;
	}
}
