/// <summary>
/// Team of each character, kept in its owner's player properties under "team" plus the character
/// ID. The team travels as its number; a key that was never set reads as NONE.
/// </summary>
public static class TeamExtensions
{
	public const string teamKey = "team";

	public static void SetTeam(this PhotonPlayer player, int characterID, CharacterTeamType team)
	{
		ScoreExtensions.SetValue(player, teamKey + characterID.ToString(), (int) team);
	}

	public static CharacterTeamType GetTeam(this PhotonPlayer player, int characterID)
	{
		return (CharacterTeamType) ScoreExtensions.GetValue(player, teamKey + characterID.ToString(), (int) CharacterTeamType.NONE);
	}
}
