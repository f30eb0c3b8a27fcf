/// <summary>
/// Leaderboards accessor - the global access point to static methods, that are used to work with achievements and
/// leaderboards on iOS.
/// </summary>

using UnityEngine;

public class LeaderboardsAccessor
{
	protected static bool androidAuthenticated=false;
	
	public LeaderboardsAccessor()
    {

	}
	
	private static bool settoast = false;
	
	/// <summary>
	/// Sign-in is only requested when the player is not authenticated, but the banner setting is
	/// applied on every call.
	/// </summary>
	public static void authenticate()
	{
		if(!Prime31.GameCenterBinding.isPlayerAuthenticated())
		{
			Prime31.GameCenterBinding.authenticateLocalPlayer();
		}
		
		Prime31.GameCenterBinding.showCompletionBannerForAchievements();
	}

    public static void loadBestScore(string leader)
    {
			if(isSigned())
			{				
				Prime31.GameCenterBinding.retrieveScores(
					false,					
					Prime31.GameCenterLeaderboardTimeScope.AllTime,										
					1,										
					2,										
					leader);

			}
		
    }


	public static void unlockAchievement(string achievementId)
	{
		if(isSigned())
		{
            Debug.Log("Reporting achievement: "+achievementId);
			// 100 is the completion percentage, so the achievement is always reported as fully
			// unlocked.
			Prime31.GameCenterBinding.reportAchievement(achievementId,100);

		}
	}

	public static void reportTime(string table, float time)
	{
		// Converts seconds to hundredths and truncates. For example, 12.345 becomes 1234.
		long timeSend =(long) ( time * 100 );

		submitScore(table,timeSend);
	}

	public static void submitScore(string table,long tosend)
	{
			// Scores are dropped silently when nobody is signed in; nothing is queued for later.
			if(isSigned())
			{
					Prime31.GameCenterBinding.reportScore(tosend,table);
			}
	}
   
   
   
    
    public static bool isSigned()
    {    
        return Prime31.GameCenterBinding.isPlayerAuthenticated();
    }
    
    public static void showLeaderboard(string id)
    {
		authenticate();
		// Checked right after authenticate, so the view opens only if the player is already signed
		// in at this moment.
		if(isSigned())
		{
			float sysv =6;
			string operatingSystem = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			    
			// For "iPhone OS 8.1", the prefix is removed and "8" parses to 8. If parsing fails,
			// TryParse writes 0, overriding the initial 6 and choosing the older call.
			float.TryParse(operatingSystem.Split('.')[0], out sysv);
			
			Debug.Log("OS version: "+sysv);
				// Major version 6 or above uses the combined Game Center view controller; lower
				// versions use the older dedicated call.
				if(sysv>=6)
				{
					Prime31.GameCenterBinding.showGameCenterViewController(Prime31.GameCenterViewControllerState.Leaderboards,
						Prime31.GameCenterLeaderboardTimeScope.AllTime,
						id);
				}else
				{
					Prime31.GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(
						Prime31.GameCenterLeaderboardTimeScope.AllTime,
						id);
				}
        }
	}
    
    public static void showAchievements()
    {
		authenticate();
		if(isSigned())
		{
			float sysv =6;
			string operatingSystem = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			    
			// Same version parsing as in showLeaderboard. An unparsable string yields 0 and takes
			// the else branch.
			float.TryParse(operatingSystem.Split('.')[0], out sysv);
			
			Debug.Log("OS version: "+sysv);
				if(sysv>=6)
				{
					Prime31.GameCenterBinding.showGameCenterViewController(Prime31.GameCenterViewControllerState.Achievements);
				}else
				{
					Prime31.GameCenterBinding.showAchievements();
				}
            }
	}

    public static void showLeaderboards()
    {
		authenticate();
		if(isSigned())
		{
			float sysv =6;
			string operatingSystem = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			    
			// Same version parsing again; here no leaderboard id is passed, so the view opens on
			// the default board.
			float.TryParse(operatingSystem.Split('.')[0], out sysv);
			
			Debug.Log("OS version: "+sysv);
				if(sysv>=6)
				{
					Prime31.GameCenterBinding.showGameCenterViewController(Prime31.GameCenterViewControllerState.Leaderboards);
				}else
				{
					Prime31.GameCenterBinding.showLeaderboardWithTimeScope(
						Prime31.GameCenterLeaderboardTimeScope.AllTime);
				}
            }
	}
	
}
