/*
 * Requests information about the given user id from the web service; the id is sent as a string
 * field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelbeRia
{
	public class TG_UserInfo : TG_AbstractService
	{
		public IEnumerator Execute(int user_id, TG_Response r)
		{
			Dictionary<string,string> c = new Dictionary<string, string>();
			c.Add("user_id", user_id.ToString());
			yield return StartCoroutine(Send (TG_Services.WebServiceUrl + "tg_userinfo", c, r));
		}
	}
}
