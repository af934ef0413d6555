/// <summary>
/// Lists team assignments: NONE is 0, and the two teams are 1 and 2.
/// </summary>
public enum CharacterTeamType
{
	NONE = 0,
	TEAM_1 = 1,
	TEAM_2 = 2
}
