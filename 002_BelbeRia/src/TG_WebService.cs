using System;
using System.Collections;
using UnityEngine;

namespace BelbeRia
{
	/// <summary>
	/// The game's web service for ProfileManager, over TG_Services. Only a paired device signs in;
	/// stats and achievements queue in TG_Stats, which sends them every minute and with each
	/// cloud save.
	/// </summary>
	public class TG_WebService : BaseWebService
	{
		private string profileName = string.Empty;

		public override void Initialize ()
		{
			StartCoroutine(Login());
		}

		IEnumerator Login ()
		{
			if(!PlayerPrefs.HasKey("PairCode") || !PlayerPrefs.HasKey("DeviceGuid")){
				yield break;
			}

			TG_AuthenticateResponse auth = new TG_AuthenticateResponse();
			yield return StartCoroutine(TG_Services.Authenticate.Device(PlayerPrefs.GetString("PairCode"), PlayerPrefs.GetString("DeviceGuid"), auth));
			if(!auth.success){
				yield break;
			}

			onProfileLoaded.Invoke();
			// The stats queued at start were dropped before sign-in.
			ProfileManager.SendVitalStats();

			TG_UserInfoResponse info = new TG_UserInfoResponse();
			yield return StartCoroutine(TG_Services.UserInfo.Execute(TG_Services.UserId, info));
			if(info.success){
				profileName = info.username;
			}

			TG_CloudSaveResponse save = new TG_CloudSaveResponse();
			yield return StartCoroutine(TG_Services.CloudSave.Load(save));
			if(save.success && save.HasCloudSave()){
				onLoadFromCloud.Invoke(save.version, save.cloudTimestamp, save.saveCode);
			}
		}

		public override void SubmitStat (string statName, long value)
		{
			// TG_Stats holds ints.
			TG_Services.Stats.MaxStat(statName, (int)Math.Min(value, int.MaxValue));
		}

		public override bool IsConnected ()
		{
			return TG_Services.UserId != 0;
		}

		public override string GetProfileName ()
		{
			return profileName;
		}

		public override Texture2D GetAvatar ()
		{
			return null;
		}

		public override void SaveToCloud (Version version, string saveStr, bool forceSave)
		{
			StartCoroutine(Save(version, saveStr, forceSave));
			// Stats changed since the last batch would wait up to a minute, past a pause or quit.
			TG_Services.Stats.ForceSendStats();
		}

		IEnumerator Save (Version version, string saveStr, bool forceSave)
		{
			TG_CloudSaveResponse r = new TG_CloudSaveResponse();
			yield return StartCoroutine(TG_Services.CloudSave.Save(version, saveStr, forceSave, r));
			if(r.success){
				onSaveToCloudComplete.Invoke(r.cloudTimestamp);
			}
		}

		public override void UnlockAchievement (Achievements.Achievement achievement)
		{
			TG_Services.Stats.MaxStat(achievement.name, 1);
		}
	}
}
