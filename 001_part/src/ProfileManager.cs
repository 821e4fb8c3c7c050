using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ProfileManager wraps several webservices and channels calls across all of them to make
/// it easy to support multiple platforms or achievement sources.
/// </summary>
public class ProfileManager : MonoBehaviour 
{
	public class ProfileManagerEvent : UnityEngine.Events.UnityEvent{}

	public BaseWebService[] webServices;
	
	public static ProfileManagerEvent onProfileLoaded = null;
	public static ProfileManagerEvent onAvatarLoaded;
	
	private static ProfileManager instance;

	private void Awake()
	{
		instance = this;
		
		#if UNITY_FLASH
		Destroy( this );
		return;
		#endif
		
		onProfileLoaded = new ProfileManagerEvent();
		onAvatarLoaded = new ProfileManagerEvent();
	}

	private IEnumerator Start()
	{
		// Wait for BrandManager.
		while( !BrandManager.IsReady() )
		{
			yield return 0;
		}

		yield return 0;
		
		// Watch each webservice to see if we should aggregate the results and push them out.
		foreach( BaseWebService ws in webServices )
		{
			ws.onProfileLoaded.AddListener( OnProfileLoaded );
			ws.onAvatarLoaded.AddListener( OnAvatarLoaded );
			
			ws.onLoadFromCloud.AddListener( OnLoadFromCloud );
			ws.onSaveToCloudComplete.AddListener( OnSaveToCloudComplete );
			
			// Initialize the webservice.
			ws.Initialize();
		}
	}
	
	static public void RetryLogin()
	{
		foreach( BaseWebService ws in instance.webServices )
		{
			ws.Initialize();
		}
	}
	
	private void OnProfileLoaded()
	{
		onProfileLoaded.Invoke();
	}
	
	private void OnAvatarLoaded()
	{
		onAvatarLoaded.Invoke();
	}
	
	private void OnLevelWasLoaded( int levelIndex )
	{
		Stats stats = FindObjectOfType<Stats>() as Stats;
		
		if( stats != null )
		{
			SetupStatListeners( stats );
		}
	}
	
	private void SetupStatListeners( Stats stats )
	{
        #if !(UNITY_FLASH)
		// Subscribe to new stat gains.
		stats.GetStat( "Max Arena" ).onStatChanged.AddListener( OnStatChanged );
		stats.GetStat( "Total Time Cubes" ).onStatChanged.AddListener( OnStatChanged );
		stats.GetStat( "Total Time Warps" ).onStatChanged.AddListener( OnStatChanged );
		stats.GetStat( "Total Promotions" ).onStatChanged.AddListener( OnStatChanged );
		stats.GetStat( "Total Upgrades" ).onStatChanged.AddListener( OnStatChanged );
		stats.GetStat( "Total Dimension Shifts" ).onStatChanged.AddListener( OnStatChanged );
		stats.GetStat( "Timeline Time Cubes" ).onStatChanged.AddListener( OnStatChanged );
		stats.GetStat( "Timeline Max Time Cubes" ).onStatChanged.AddListener( OnStatChanged );
		stats.GetStat( "Timeline Max Wave" ).onStatChanged.AddListener( OnStatChanged );
        #endif
    }
	
	private void OnStatChanged( Stats.Stat stat )
	{
		SubmitStat( stat.key, (long)stat.value );
	}
	
	private void SubmitStat( string statName, long value )
	{
		foreach( BaseWebService ws in webServices )
		{
			ws.SubmitStat( statName, value );
		}
	}
	
	static public string GetProfileName()
	{
		foreach( BaseWebService ws in instance.webServices )
		{
			if( ws.IsConnected() && ws.GetProfileName() != string.Empty )
			{
				return ws.GetProfileName();
			}
		}
		
		return "Unknown";
	}
	
	static public Texture2D GetAvatar()
	{
		foreach( BaseWebService ws in instance.webServices )
		{
			if( ws.IsConnected() && ws.GetAvatar() != null )
			{
				return ws.GetAvatar();
			}
		}
		
		return null;
	}
	
	private void OnLoadFromCloud( Version cloudVersion, int cloudTimestamp, string saveStr)
	{
		Version localVersion = new Version( PlayerPrefs.GetString( "SaveVersion", "0.0" ) );
		int localTimestamp = PlayerPrefs.GetInt( "CloudTimestamp", 0 );
		
		// Local has no time stamp, cloud has a higher version number.
		bool copyToLocal = localTimestamp == 0 && cloudVersion > localVersion;
		
		// Local has a time stamp, and the cloud timestamp is newer.
		copyToLocal |= localTimestamp != 0 && cloudTimestamp > localTimestamp;
		
		// Local and cloud timestamps are equal, but cloud version is higher.
		copyToLocal |= cloudTimestamp == localTimestamp && cloudVersion > localVersion;
		
		if( copyToLocal )
		{
			PlayerPrefs.SetInt( "CloudTimestamp", cloudTimestamp );
			SaveLocal( cloudVersion, saveStr );
			
			// Cause everything to reload.
			if( Application.loadedLevelName == "Arena" )
			{
				Application.LoadLevel( "Arena" );
			}
		}
	}

	static public string LoadGame()
	{
		return PlayerPrefs.GetString( "SaveFile", string.Empty );
	}
	
	static public void SaveGame( Version version, string saveStr )
	{
		SaveGame( version, saveStr, false );
	}

	static public void SaveGame( Version version, string saveStr, bool forceSave )
	{
		SaveLocal( version, saveStr );

		foreach( BaseWebService ws in instance.webServices )
		{
			ws.SaveToCloud( version, saveStr, forceSave );
		}
	}
	
	private void OnSaveToCloudComplete( int cloudTimestamp )
	{
		PlayerPrefs.SetInt( "CloudTimestamp", cloudTimestamp );
	}
	
	static private void SaveLocal( Version version, string saveStr )
	{
		PlayerPrefs.SetString( "SaveFile", saveStr );
		PlayerPrefs.SetString( "SaveVersion", version.ToString() );
		PlayerPrefs.Save();
	}
	
	static public void OnAchievementUnlocked( Achievements.Achievement achievement )
	{
        #if !(UNITY_FLASH)
		foreach( BaseWebService ws in instance.webServices ) {
			ws.UnlockAchievement( achievement );
		}
        #endif
    }
	
	static public void SendVitalStats()
	{
        #if !(UNITY_FLASH)
		Stats stats = FindObjectOfType<Stats>() as Stats;

        if( stats != null ) {
			instance.OnStatChanged(stats.GetStat( "Max Arena" ));
            instance.OnStatChanged(stats.GetStat( "Total Time Cubes" ));
			instance.OnStatChanged(stats.GetStat( "Timeline Time Cubes" ));
            instance.OnStatChanged(stats.GetStat( "Timeline Max Time Cubes" ));
            instance.OnStatChanged(stats.GetStat( "Timeline Max Wave" ));
            instance.OnStatChanged(stats.GetStat( "Total Time Warps" ));
        }
        #endif
    }
}
