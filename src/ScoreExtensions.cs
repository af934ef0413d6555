using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Score, kill, death, assist and rating of each character, kept in its owner's player properties.
/// A key is the prefix plus the character ID ("score_kill2" for character 2), so one player can
/// hold the values of its own character and of its bots. A key that was never set reads as 0.
/// </summary>
public static class ScoreExtensions
{
	public const string scoreKey = "score";
	public const string killCountKey = "score_kill";
	public const string dieCountKey = "score_die";
	public const string assistCountKey = "score_assist";
	public const string eloKey = "mmr_elo";

	#region Score

	public static void SetScore(this PhotonPlayer player, int characterID, int score)
	{
		SetValue(player, scoreKey + characterID.ToString(), score);
	}

	public static int GetScore(this PhotonPlayer player, int characterID)
	{
		return GetValue(player, scoreKey + characterID.ToString());
	}

	#endregion
	#region Kill / Die / Assist

	public static void SetKillCount(this PhotonPlayer player, int characterID, int killCount)
	{
		SetValue(player, killCountKey + characterID.ToString(), killCount);
	}

	public static int GetKillCount(this PhotonPlayer player, int characterID)
	{
		return GetValue(player, killCountKey + characterID.ToString());
	}

	public static void SetDieCount(this PhotonPlayer player, int characterID, int dieCount)
	{
		SetValue(player, dieCountKey + characterID.ToString(), dieCount);
	}

	public static int GetDieCount(this PhotonPlayer player, int characterID)
	{
		return GetValue(player, dieCountKey + characterID.ToString());
	}

	public static void SetAssistCount(this PhotonPlayer player, int characterID, int assistCount)
	{
		SetValue(player, assistCountKey + characterID.ToString(), assistCount);
	}

	public static int GetAssistCount(this PhotonPlayer player, int characterID)
	{
		return GetValue(player, assistCountKey + characterID.ToString());
	}

	#endregion
	#region Rating

	public static void SetElo(this PhotonPlayer player, int characterID, int elo)
	{
		SetValue(player, eloKey + characterID.ToString(), elo);
	}

	public static int GetElo(this PhotonPlayer player, int characterID)
	{
		return GetValue(player, eloKey + characterID.ToString());
	}

	#endregion
	#region Private Methods

	/// <summary>
	/// Shared by the other player-property extensions.
	/// </summary>
	internal static void SetValue(PhotonPlayer player, string key, int value)
	{
		player.SetCustomProperties(new Hashtable
		{
			{ key, value }
		});
	}

	internal static int GetValue(PhotonPlayer player, string key, int missing = 0)
	{
		if (player == null || player.CustomProperties == null || !player.CustomProperties.ContainsKey(key))
		{
			return missing;
		}

		return (int) player.CustomProperties[key];
	}

	#endregion
}
