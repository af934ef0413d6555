/// <summary>
/// 用户行为动作定义
/// </summary>
public enum RenvevoStatisticsAction
{
    /// <summary>
    /// 登录
    /// </summary>
    cw_login,
    /// <summary>
    /// 注销登录
    /// </summary>
    cw_logout,
    /// <summary>
    /// 战斗
    /// </summary>
    cw_combat,
    /// <summary>
    /// 购买宝藏
    /// </summary>
    cw_buybox,
    /// <summary>
    /// 购买金币
    /// </summary>
    cw_buycoin
}
