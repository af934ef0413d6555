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
		ScoreExtensions.SetValue(player, currentWeaponKey + characterID.ToString(), weaponID);
	}

	public static int GetCurrentWeapon(this PhotonPlayer player, int characterID)
	{
		return ScoreExtensions.GetValue(player, currentWeaponKey + characterID.ToString());
	}
}
