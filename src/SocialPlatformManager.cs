/*
 * Wraps Unity's Social API to sign the local user into the platform's social service and to report
 * achievement progress. LoginSocialService calls onSuccess at once when the user is already
 * authenticated, otherwise after the platform's authentication callback reports its result.
 * CompleteAchievement maps each enum value to one achievement id and reports it as fully complete.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class SocialPlatformManager : MonoBehaviour 
{
    static System.Action<bool> reportGoldFish = null;
    static System.Action<bool> reportFantasyTale = null;
    static System.Action<bool> reportCookingMama = null;
    static System.Action<bool> reportLiar = null;

    static System.Action<bool> reportFirstLogin = null;

    private static SocialPlatformManager instance = null;
    /// <summary>
    /// Looked up with FindObjectOfType on first access and cached; null while no instance exists in
    /// the loaded scenes.
    /// </summary>
    public static SocialPlatformManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SocialPlatformManager)) as SocialPlatformManager;
            }

            return instance;
        }
    }

    /// <summary>
    /// Each value is turned into one achievement id by CompleteAchievement.
    /// </summary>
    public enum AchievemenType
    {
        LOG_IN,
        RESULT_1,
        RESULT_2,
        RESULT_3,
        BOX_OPEN
    }

    void Awake()
    {
    }


    /// <summary>
    /// Neither callback is null-checked, so callers must pass both.
    /// </summary>
    public void LoginSocialService(System.Action onSuccess, System.Action onFailure)
    {
        if (Social.localUser.authenticated)
        {
			onSuccess();
        }
		else
		{
			Social.localUser.Authenticate((bool success) =>
			{
				Debug.Log("SocialPlatformManager.LoginSocialService");
				Debug.Log("   >>>>>> Sucesss: " + success);
				Debug.Log("   >>>>>> authenticated: " + Social.localUser.authenticated);
				Debug.Log("   >>>>>> id: " + Social.localUser.id);
				
				if (success)
				{
					onSuccess();
				}
				else
				{
					onFailure();
				}
			});
		}
    }
	
	public void CompleteAchievement(SocialPlatformManager.AchievemenType achievementType)
	{
		// 100f is full progress on the 0–100 scale of Social.ReportProgress, so each case unlocks
		// its achievement outright; the reported result is ignored.
		switch (achievementType)
        {
            case SocialPlatformManager.AchievemenType.LOG_IN:
                Social.ReportProgress("ACHIEVEMENT_ID_FIRST_LOGIN", 100f, (bool success) =>
                {                
                });
                break;

            case SocialPlatformManager.AchievemenType.RESULT_1:
                Social.ReportProgress("ACHIEVEMENT_ID_FIRST_WIN", 100f, (bool success) =>
                {                    
                });
                
                break;

            case SocialPlatformManager.AchievemenType.RESULT_2:
                Social.ReportProgress("ACHIEVEMENT_ID_SMART_METHOD", 100f, (bool success) =>
                {               
                });                
                break;

            case SocialPlatformManager.AchievemenType.RESULT_3:
                Social.ReportProgress("ACHIEVEMENT_ID_HAT_TRICK", 100f, (bool success) =>
                {                    
                });
                break;

            case SocialPlatformManager.AchievemenType.BOX_OPEN:
                Social.ReportProgress("ACHIEVEMENT_ID_THE_BOX", 100f, (bool success) =>
                {                    
                });
                break;
        }
	}

}
