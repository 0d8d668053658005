/// <summary>
/// Extension methods that keep a Photon player's team in its custom properties under the "team" key
/// as a byte. GetTeam casts the byte back and returns none when the key is absent. SetTeam warns
/// when the connection is not ready but still sends the property.
/// </summary>
internal static class TeamExtensions
{
	public static PunTeams.Team GetTeam(this PhotonPlayer player)
	{
		object obj;
		if (player.customProperties.TryGetValue("team", out obj))
		{
			return (PunTeams.Team)((byte)obj);
		}
		return PunTeams.Team.none;
	}
	
	public static void SetTeam(this PhotonPlayer player, PunTeams.Team team)
	{
		if (!PhotonNetwork.connectedAndReady)
		{
			UnityEngine.Debug.LogWarning("JoinTeam was called in state: " + PhotonNetwork.connectionStateDetailed + ". Not connectedAndReady.");
		}
		// Properties are sent only when the player's team differs, which avoids a redundant
		// network update.
		if (player.GetTeam() != team)
		{
			ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
			hashtable.Add("team", (byte)team);
		    player.SetCustomProperties(hashtable);
		}
	}
}
