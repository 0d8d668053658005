// Stand-in for Photon Unity Networking (PUN): the client as the game's scripts call it. It talks
// to the in-process server stand-in (PhotonServer) instead of a Photon server; each step of a
// connection takes a frame, and results reach every script as messages, as PUN sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public enum PeerState
{
    Uninitialized,
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Disconnecting,
    Disconnected
}

public enum PhotonTargets
{
    Others
}

public static class PhotonNetwork
{
    private static readonly Queue<(int frame, Action step)> steps = new Queue<(int, Action)>();
    private static PhotonHandler handler;

    public static PeerState connectionStateDetailed { get; private set; }
    public static NetworkingPeer networkingPeer { get; private set; }
    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }

    static PhotonNetwork()
    {
        Reset();
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return room == null ? new PhotonPlayer[0] : room.players.Where(p => p != player).ToArray(); }
    }

    public static bool connectedAndReady
    {
        // True only after joining a lobby or a room; PUN's is also true when connected to the
        // master server, in state ConnectedToMaster.
        get { return connectionStateDetailed == PeerState.JoinedLobby || connectionStateDetailed == PeerState.Joined; }
    }

    /// <summary>A new client, as when the app starts; the server stand-in starts empty too.</summary>
    public static void Reset()
    {
        steps.Clear();
        connectionStateDetailed = PeerState.PeerCreated;
        networkingPeer = new NetworkingPeer();
        player = new PhotonPlayer("");
        room = null;
        PhotonServer.rooms.Clear();
    }

    public static void ConnectUsingSettings(string gameVersion)
    {
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
        steps.Clear();
        Enter(PeerState.ConnectingToMasterserver, PeerStateValue.Connecting);
        Later(() =>
        {
            Enter(PeerState.ConnectedToMaster, PeerStateValue.Connected);
            FetchServerTimestamp();
            Send("OnConnectedToPhoton");
        });
        ToLobby();
    }

    public static RoomInfo[] GetRoomList()
    {
        return PhotonServer.rooms.ToArray();
    }

    public static void JoinRoom(string roomName)
    {
        Enter(PeerState.Joining, PeerStateValue.Connected);
        Later(() =>
        {
            Room target = PhotonServer.rooms.FirstOrDefault(r => r.name == roomName);
            if (target == null || !target.open || target.playerCount >= target.maxPlayers)
            {
                Debug.Log("Photon server: join " + roomName + " refused");
                Fail("OnPhotonJoinRoomFailed", 32765, target == null ? "Game does not exist" : "Game full");
                return;
            }
            JoinedRoom(target);
        });
    }

    /// <summary>
    /// The typedLobby argument is ignored and only maxPlayers is read from the options; PUN creates
    /// the room in the given lobby.
    /// </summary>
    public static void CreateRoom(string roomName, RoomOptions roomOptions, object typedLobby)
    {
        Enter(PeerState.Joining, PeerStateValue.Connected);
        Later(() =>
        {
            if (PhotonServer.rooms.Any(r => r.name == roomName))
            {
                Fail("OnPhotonCreateRoomFailed", 32766, "A game with this name exists");
                return;
            }
            Room created = new Room(roomName, roomOptions.maxPlayers);
            PhotonServer.rooms.Add(created);
            Send("OnCreatedRoom");
            JoinedRoom(created);
        });
    }

    /// <summary>Leaves the room at once; OnDisconnectedFromPhoton follows in the next step.</summary>
    public static void Disconnect()
    {
        if (networkingPeer.PeerState == PeerStateValue.Disconnected)
        {
            return;
        }
        LeaveRoom();
        steps.Clear();
        Enter(PeerState.Disconnecting, PeerStateValue.Disconnecting);
        Later(() =>
        {
            Enter(PeerState.Disconnected, PeerStateValue.Disconnected);
            Send("OnDisconnectedFromPhoton");
        });
    }

    public static void FetchServerTimestamp()
    {
        if (networkingPeer.PeerState != PeerStateValue.Connected)
        {
            Debug.Log("FetchServerTimestamp: not connected");
            return;
        }
        // The server clock is read at once here; in PUN the fetch is a request whose answer
        // arrives later.
        networkingPeer.serverTimeAtFetch = PhotonServer.Time();
        networkingPeer.tickAtFetch = Environment.TickCount;
    }

    /// <summary>The connection is lost: the server takes the client out of its room, and the client goes back to PeerCreated and is told so.</summary>
    internal static void Drop()
    {
        LeaveRoom();
        steps.Clear();
        Enter(PeerState.PeerCreated, PeerStateValue.Disconnected);
        Send("OnDisconnectedFromPhoton");
    }

    /// <summary>A message to every script, as PUN sends its callbacks.</summary>
    internal static void Send(string message, object argument = null)
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
        {
            go.SendMessage(message, argument);
        }
    }

    /// <summary>Runs the first pending step, unless it was asked for in this frame.</summary>
    internal static void Service()
    {
        if (steps.Count > 0 && steps.Peek().frame < Engine.frameCount)
        {
            steps.Dequeue().step();
        }
    }

    private static void Later(Action step)
    {
        steps.Enqueue((Engine.frameCount, step));
    }

    private static void Enter(PeerState state, PeerStateValue peerState)
    {
        connectionStateDetailed = state;
        networkingPeer.PeerState = peerState;
    }

    private static void JoinedRoom(Room target)
    {
        target.players.Add(player);
        room = target;
        Enter(PeerState.Joined, PeerStateValue.Connected);
        Send("OnJoinedRoom");
    }

    private static void Fail(string message, short code, string reason)
    {
        Enter(PeerState.ConnectingToMasterserver, PeerStateValue.Connected);
        Send(message, new object[] { code, reason });
        ToLobby();
    }

    private static void ToLobby()
    {
        Later(() =>
        {
            Enter(PeerState.JoinedLobby, PeerStateValue.Connected);
            Send("OnJoinedLobby");
        });
    }

    private static void LeaveRoom()
    {
        if (room == null)
        {
            return;
        }
        room.players.Remove(player);
        if (room.playerCount == 0)
        {
            PhotonServer.rooms.Remove(room);
        }
        room = null;
        Send("OnLeftRoom");
    }
}

public class NetworkingPeer
{
    internal int serverTimeAtFetch;
    internal int tickAtFetch;

    public PeerStateValue PeerState { get; internal set; }

    /// <summary>The server's clock as last fetched, run on by the local clock since.</summary>
    public int ServerTimeInMilliSeconds
    {
        get { return serverTimeAtFetch + (Environment.TickCount - tickAtFetch); }
    }
}

public class RoomInfo
{
    public string name;
    public bool open = true;
    public bool removedFromList;
    public int maxPlayers;

    /// <summary>
    /// A plain RoomInfo always reports zero players here; PUN's RoomInfo reports the count the
    /// server listed.
    /// </summary>
    public virtual int playerCount
    {
        get { return 0; }
    }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();

    internal Room(string name, int maxPlayers)
    {
        this.name = name;
        this.maxPlayers = maxPlayers;
    }

    public override int playerCount
    {
        get { return players.Count; }
    }
}

public class RoomOptions
{
    public int maxPlayers;
}

public class PhotonPlayer
{
    private static int lastID;
    public readonly int ID;
    public string name;

    public PhotonPlayer(string name)
    {
        // One counter numbers every player made in the process; in PUN the server gives each
        // player its number on joining a room.
        ID = ++lastID;
        this.name = name;
        customProperties = new ExitGames.Client.Photon.Hashtable();
    }

    public ExitGames.Client.Photon.Hashtable customProperties { get; private set; }

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
    {
        // Only the local table is merged, and a null value is stored as it is; PUN also sends the
        // change to the room and drops keys whose value is null.
        foreach (KeyValuePair<object, object> entry in propertiesToSet)
        {
            customProperties[entry.Key] = entry.Value;
        }
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, name);
    }
}

public class PunTeams
{
    public enum Team : byte
    {
        none,
        red,
        blue
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    /// <summary>Sent through the server stand-in to the other player.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonServer.Relay(methodName, parameters);
    }

    /// <summary>An arriving RPC calls the [RPC] method of that name on this object's scripts.</summary>
    internal void Receive(string methodName, object[] parameters)
    {
        foreach (UnityEngine.Component component in gameObject.components.ToArray())
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || !method.IsDefined(typeof(RPC)))
            {
                continue;
            }
            try
            {
                method.Invoke(component, parameters);
            }
            catch (TargetInvocationException e)
            {
                Engine.Report(e.InnerException);
            }
        }
    }
}

/// <summary>Runs the client's pending steps, one a frame, as PUN's handler object does.</summary>
public class PhotonHandler : UnityEngine.MonoBehaviour
{
    void Update()
    {
        PhotonNetwork.Service();
    }
}

/// <summary>Logs the connection events it receives.</summary>
public class SupportLogging : UnityEngine.MonoBehaviour
{
    /// <summary>Kept as set; with no network there is no traffic to count.</summary>
    public bool LogTrafficStats;

    void OnConnectedToPhoton()
    {
        Log("OnConnectedToPhoton()");
    }

    void OnJoinedLobby()
    {
        Log("OnJoinedLobby()");
    }

    void OnCreatedRoom()
    {
        Log("OnCreatedRoom()");
    }

    void OnJoinedRoom()
    {
        Log("OnJoinedRoom() " + PhotonNetwork.room.name + ", players: " + PhotonNetwork.room.playerCount);
    }

    void OnLeftRoom()
    {
        Log("OnLeftRoom()");
    }

    void OnDisconnectedFromPhoton()
    {
        Log("OnDisconnectedFromPhoton()");
    }

    private void Log(string text)
    {
        Debug.Log("SupportLogger " + text + ", state: " + PhotonNetwork.connectionStateDetailed);
    }
}

namespace ExitGames.Client.Photon
{
    public enum PeerStateValue
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }

    /// <summary>
    /// Reading a missing key throws here, as Dictionary does; Photon's Hashtable returns null for
    /// it.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
    }
}
