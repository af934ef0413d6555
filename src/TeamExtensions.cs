using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Team of each character, kept in its owner's player properties under "team" plus the character
/// ID. The team travels as its number; a key that was never set reads as NONE.
/// </summary>
public static class TeamExtensions
{
	public const string teamKey = "team";

	public static void SetTeam(this PhotonPlayer player, int characterID, CharacterTeamType team)
	{
		player.SetCustomProperties(new Hashtable
		{
			{ teamKey + characterID.ToString(), (int) team }
		});
	}

	public static CharacterTeamType GetTeam(this PhotonPlayer player, int characterID)
	{
		string key = teamKey + characterID.ToString();

		if (player == null || player.CustomProperties == null || !player.CustomProperties.ContainsKey(key))
		{
			return CharacterTeamType.NONE;
		}

		return (CharacterTeamType) System.Convert.ToInt32(player.CustomProperties[key]);
	}
}
