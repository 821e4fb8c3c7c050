/*
 * Saves and loads a game save string for the current user through the web service, tagging each
 * request with the game, user and cloud identifiers.
 */
using System;
using UnityEngine;
using System.Collections;

namespace BelbeRia
{
	public class TG_CloudSave : TG_AbstractService
	{

		public IEnumerator Save (Version version, string saveCode, TG_CloudSaveResponse r)
		{
			// Delegates with forceSave false, which is sent as the string "0".
			yield return StartCoroutine(Save (version, saveCode, false, r));
		}
		
		public IEnumerator Save (Version version, string saveCode, bool forceSave, TG_CloudSaveResponse r)
		{
			// With no signed-in user (UserId 0) nothing is sent and r is left untouched.
			if(TG_Services.UserId != 0){
				JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
				j.AddField ("game_id", TG_Services.GameId);
				j.AddField ("user_id", TG_Services.UserId);
				j.AddField ("cloud_id", TG_Services.CloudId);
				// The version is sent as its ToString text, for example "1.2" for Version(1, 2).
				j.AddField ("version", version.ToString());
				j.AddField ("force_save", forceSave ? "1" : "0");
				j.AddField("save_code", saveCode);

				yield return StartCoroutine(Send(TG_Services.WebServiceUrl + "tg_cloudsave/save", j, r));
			}
		}
		
		public IEnumerator Load (TG_CloudSaveResponse r)
		{
			if(TG_Services.UserId != 0){
				JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
				j.AddField ("game_id", TG_Services.GameId);
				j.AddField ("user_id", TG_Services.UserId);
				j.AddField ("cloud_id", TG_Services.CloudId);
				
				yield return StartCoroutine(Send(TG_Services.WebServiceUrl + "tg_cloudsave/load", j, r));
			}
		}
	}
}
