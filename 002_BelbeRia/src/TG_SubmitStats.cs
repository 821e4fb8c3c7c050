/*
 * Sends accumulated additive and maximum stats for the current user as two nested JSON objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelbeRia
{
	public class TG_SubmitStats : TG_AbstractService
	{

		/// <summary>
		/// Static, so every instance shares it; each successful reply replaces it with the server's
		/// qr value, which the next request sends back.
		/// </summary>
		public static string queryUrl = "stats.php?v=1";

		public IEnumerator Execute (Dictionary<string,int> statsAdd, Dictionary<string,int> statsMax, TG_Response r)
		{
			if(TG_Services.UserId != 0){
				
				JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
				j.AddField("user_id", TG_Services.UserId);
				j.AddField("qr", queryUrl);
				j.AddField("game_id", TG_Services.GameId);
				
				JSONObject statsAddJson = new JSONObject(JSONObject.Type.OBJECT);
				foreach(string k in statsAdd.Keys)
				{
					statsAddJson.AddField(k, statsAdd[k]);
				}
				j.AddField("stats_add", statsAddJson);
				
				JSONObject statsMaxJson = new JSONObject(JSONObject.Type.OBJECT);
				foreach(string k in statsMax.Keys)
				{
					statsMaxJson.AddField(k, statsMax[k]);
				}
				j.AddField("stats_max", statsMaxJson);
				
				yield return StartCoroutine(Send (TG_Services.WebServiceUrl+"tg_submitstats", j, r));
				if(r.success){
					queryUrl = r.contentJson["qr"].str;
				}
			}
			else{
				// Without a signed-in user nothing is sent and the call reports failure.
				r.success = false;
			}
		}
	}
}
