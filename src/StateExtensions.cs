namespace TELLAFEN
{
	/// <summary>
	/// State of each character, kept in its owner's player properties under "state" plus the
	/// character ID. The state travels as its number; a key that was never set reads as NONE.
	/// </summary>
	public static class StateExtensions
	{
		public const string stateKey = "state";

		public static void SetState(this PhotonPlayer player, int characterID, CharacterStateType state)
		{
			ScoreExtensions.SetValue(player, stateKey + characterID.ToString(), (int) state);
		}

		public static CharacterStateType GetState(this PhotonPlayer player, int characterID)
		{
			return (CharacterStateType) ScoreExtensions.GetValue(player, stateKey + characterID.ToString(), (int) CharacterStateType.NONE);
		}
	}
}
