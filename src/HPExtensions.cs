/// <summary>
/// HP and additional (mech) HP of each character, kept in its owner's player properties under
/// "hp" and "hp_additional" plus the character ID. A key that was never set reads as 0.
/// </summary>
public static class HPExtensions
{
	public const string hpKey = "hp";
	public const string additionalHPKey = "hp_additional";

	#region HP

	public static void SetHP(this PhotonPlayer player, int characterID, int hp)
	{
		ScoreExtensions.SetValue(player, hpKey + characterID.ToString(), hp);
	}

	public static int GetHP(this PhotonPlayer player, int characterID)
	{
		return ScoreExtensions.GetValue(player, hpKey + characterID.ToString());
	}

	#endregion
	#region Additional HP

	public static void SetAdditionalHP(this PhotonPlayer player, int characterID, int additionalHP)
	{
		ScoreExtensions.SetValue(player, additionalHPKey + characterID.ToString(), additionalHP);
	}

	public static int GetAdditionalHP(this PhotonPlayer player, int characterID)
	{
		return ScoreExtensions.GetValue(player, additionalHPKey + characterID.ToString());
	}

	#endregion
}
