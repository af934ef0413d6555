/// <summary>
/// Lists a character's life-cycle states, each pinned to an explicit value from 0 to 6.
/// </summary>
public enum CharacterStateType
{
	RESPAWNING = 0,
	RESPAWNED = 1,
	ALIVE = 2,
	ON_MECH = 3,
	DYING = 4,
	DEAD = 5,
	NONE = 6
}
