using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// BaseWebService is one platform or achievement source that ProfileManager channels its calls to.
/// The events exist from construction, so ProfileManager can subscribe before Initialize.
/// </summary>
public abstract class BaseWebService : MonoBehaviour
{
	public class LoadFromCloudEvent : UnityEvent<Version, int, string>{}
	public class SaveToCloudCompleteEvent : UnityEvent<int>{}

	public UnityEvent onProfileLoaded = new UnityEvent();
	public UnityEvent onAvatarLoaded = new UnityEvent();
	public LoadFromCloudEvent onLoadFromCloud = new LoadFromCloudEvent();
	public SaveToCloudCompleteEvent onSaveToCloudComplete = new SaveToCloudCompleteEvent();

	public abstract void Initialize();

	public abstract void SubmitStat( string statName, long value );

	public abstract bool IsConnected();

	public abstract string GetProfileName();

	public abstract Texture2D GetAvatar();

	public abstract void SaveToCloud( Version version, string saveStr, bool forceSave );

	public abstract void UnlockAchievement( Achievements.Achievement achievement );
}
