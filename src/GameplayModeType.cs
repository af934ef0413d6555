/// <summary>
/// Lists gameplay modes: UNSET is 0, and the two deathmatch modes are 1 and 2.
/// </summary>
public enum GameplayModeType
{
    UNSET = 0,
    F4A_DEATHMATCH = 1,
    TEAM_DEATHMATCH = 2
}
