// Stand-in for the Photon server, in process: it keeps the rooms, relays RPCs by printing them,
// and plays the other device, whose moves the host types ("remote ..." commands).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PhotonServer
{
    internal static readonly List<Room> rooms = new List<Room>();

    /// <summary>A room named after its one waiting player, listed and open.</summary>
    public static void AddRoom(string name, int maxPlayers = 2)
    {
        Room room = new Room(name, maxPlayers);
        room.players.Add(new PhotonPlayer(name));
        rooms.Add(room);
        Debug.Log("Photon server: room " + name + " waits for a player");
    }

    /// <summary>The remote player joins the local player's room.</summary>
    public static void RemoteJoin(string name)
    {
        Room room = PhotonNetwork.room;
        if (room == null)
        {
            Debug.Log("Photon server: the local player is in no room");
            return;
        }
        PhotonPlayer remote = new PhotonPlayer(name);
        room.players.Add(remote);
        PhotonNetwork.Send("OnPhotonPlayerConnected", remote);
    }

    /// <summary>The remote player calls an RPC on the local PhotonView.</summary>
    public static void RemoteRpc(string methodName, params string[] args)
    {
        PhotonView view = UnityEngine.Object.FindObjectOfType<PhotonView>();
        if (view != null)
        {
            view.Receive(methodName, args);
        }
    }

    public static void RemoteLeave()
    {
        Room room = PhotonNetwork.room;
        PhotonPlayer remote = PhotonNetwork.otherPlayers.FirstOrDefault();
        if (remote == null)
        {
            Debug.Log("Photon server: no remote player to leave");
            return;
        }
        room.players.Remove(remote);
        PhotonNetwork.Send("OnPhotonPlayerDisconnected", remote);
    }

    public static void Drop()
    {
        Debug.Log("Photon server: connection dropped");
        PhotonNetwork.Drop();
    }

    /// <summary>The server's clock, in milliseconds, wrapping as Photon's does.</summary>
    internal static int Time()
    {
        int now = (int)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        Debug.Log("Photon server: time " + now);
        return now;
    }

    internal static void Relay(string methodName, object[] parameters)
    {
        Debug.Log("Photon server: RPC " + methodName + "(" + string.Join(", ", parameters) + ") to the other player");
    }
}
