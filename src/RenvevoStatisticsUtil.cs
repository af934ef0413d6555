using UnityEngine;

/// <summary>
/// Posts the player's actions (login, logout, matches, purchases) to the statistics server.
/// </summary>
public class RenvevoStatisticsUtil : MonoBehaviour
{
    /// <summary>
    /// Where the actions are posted.
    /// </summary>
    public static string statisticsUrl = "https://stat.game-server.example:9981/statistics";

    private static RenvevoStatisticsUtil instance = null;
    public static RenvevoStatisticsUtil Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(RenvevoStatisticsUtil)) as RenvevoStatisticsUtil;
            }

            return instance;
        }
    }

    #region Post

    /// <summary>
    /// Sends one action as a form: "action" (its name, e.g. cw_login), "data", "auth_key" (the
    /// player's AuthKey) and "platform" (the runtime platform's name).
    /// </summary>
    public void PostAction(RenvevoStatisticsAction action, string data)
    {
        WWWForm form = new WWWForm();
        form.AddField("action", action.ToString());
        form.AddField("data", data ?? string.Empty);
        form.AddField("auth_key", ServerNetworkManager.Instance.AuthKey ?? string.Empty);
        form.AddField("platform", Application.platform.ToString());

        WebRequestManager.Instance.SendRenvevoStatistics(statisticsUrl, form);
    }

    #endregion
}
