using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Current weapon of each character (its index in CharacterInventory.weaponList), kept in its
/// owner's player properties under "inventory" plus the character ID. A key that was never set
/// reads as 0, the first weapon of the list.
/// </summary>
public static class InventoryExtensions
{
	public const string currentWeaponKey = "inventory";

	public static void SetCurrentWeapon(this PhotonPlayer player, int characterID, int weaponID)
	{
		player.SetCustomProperties(new Hashtable
		{
			{ currentWeaponKey + characterID.ToString(), weaponID }
		});
	}

	public static int GetCurrentWeapon(this PhotonPlayer player, int characterID)
	{
		string key = currentWeaponKey + characterID.ToString();

		if (player == null || player.CustomProperties == null || !player.CustomProperties.ContainsKey(key))
		{
			return 0;
		}

		return (int) player.CustomProperties[key];
	}
}
