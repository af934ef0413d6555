using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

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
			player.SetCustomProperties(new Hashtable
			{
				{ stateKey + characterID.ToString(), (int) state }
			});
		}

		public static CharacterStateType GetState(this PhotonPlayer player, int characterID)
		{
			string key = stateKey + characterID.ToString();

			if (player == null || player.CustomProperties == null || !player.CustomProperties.ContainsKey(key))
			{
				return CharacterStateType.NONE;
			}

			return (CharacterStateType) System.Convert.ToInt32(player.CustomProperties[key]);
		}
	}
}
