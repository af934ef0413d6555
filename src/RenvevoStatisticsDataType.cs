/// <summary>
/// 用户行为数据类型定义
/// </summary>
public enum RenvevoStatisticsDataType
{
    /// <summary>
    /// These members have no explicit values, so each equals its position, counting from zero.
    /// </summary>
    LoginType,
    Boxes,
    Heroes,
    Coins,
    CreateTeamRoom,
    CreateRumbleRoom,
    JoinTeamBattle,
    JoinRumbleBattle,
    JoinToRoom
}
