/*
 * Holds the result of a web service call; the subclasses read named fields from the parsed reply.
 */
using UnityEngine;

namespace BelbeRia
{
	public class TG_Response
	{
		public bool success = false;
		/// <summary>
		/// Filled by TG_AbstractService.Send with either the decrypted content or the whole reply.
		/// </summary>
		public JSONObject contentJson = null;
	}

	public class TG_AuthenticateResponse : TG_Response
	{
		/// <summary>
		/// Each accessor falls back to 0 or an empty string when contentJson is null or lacks the
		/// field, relying on JSONObject's conversion to bool.
		/// </summary>
		public int userId { get { return (contentJson && contentJson["user_id"]) ? (int)contentJson["user_id"].n : 0; } }
		public string username { get { return (contentJson && contentJson["username"]) ? (string)contentJson["username"].str : ""; } }
		public string memberLevel { get { return (contentJson && contentJson["member_level"]) ? (string)contentJson["member_level"].str : ""; } }
		public string cloudId { get { return (contentJson && contentJson["cloud_id"]) ? (string)contentJson["cloud_id"].str : ""; } }   
		public string error { get { return (contentJson && contentJson["error"]) ? (string)contentJson["error"].str : ""; } }   
	}
	public class TG_GetPairCodeResponse : TG_Response
	{
		public string pairCode { get { return (contentJson && contentJson["pair_code"]) ? (string)contentJson["pair_code"].str : ""; } }
	}

}
