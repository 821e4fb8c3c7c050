/*
 * Posts a JSON payload, optionally with a PNG image, to a web service and fills a caller-supplied
 * response object with the outcome. The shorter Send overloads convert a string dictionary to JSON
 * or supply a null texture, then defer to the full overload. Callers run these as coroutines and
 * read the response only after the coroutine finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelbeRia
{
	public abstract class TG_AbstractService : MonoBehaviour
	{
		protected IEnumerator Send (string url, Dictionary<string,string> content, TG_Response r)
		{
			JSONObject contentJson = new JSONObject(content);

			yield return StartCoroutine(Send(url,contentJson,r));
		}

		protected IEnumerator Send (string url, JSONObject contentJson, TG_Response r)
		{
			yield return StartCoroutine(Send(url,contentJson,null,r));
		}
	
		protected IEnumerator Send (string url, Dictionary<string,string> content, Texture2D tex, TG_Response r)
		{
			JSONObject contentJson = new JSONObject(content);

			yield return StartCoroutine(Send(url,contentJson,tex,r));
		}

		protected IEnumerator Send (string url, JSONObject contentJson, Texture2D tex, TG_Response r)
		{
			string content = contentJson.print();


			if(Application.isEditor || TG_Services.showDebug) Debug.Log("SENDING:" + content + " TO: " + url);


			WWWForm form = new WWWForm ();
			form.AddField ("content", Encryption.EncryptString(content));
			if(tex != null){
				form.AddBinaryData ("tex", tex.EncodeToPNG());
			}
			WWW w = new WWW (url, form);
			yield return w;

			if(Application.isEditor || TG_Services.showDebug) Debug.Log("RECEIVED: " + w.text);
			
			
			try {
				// Network errors and empty bodies are handled alike: success becomes false and
				// contentJson keeps whatever it already held.
				if(w.error == null && w.text != ""){
					

					JSONObject j = new JSONObject(w.text);
					// Success requires the numeric success field to equal exactly 1.
					r.success = j["success"].n == 1;
					// When the reply wraps a content field, that string is decrypted and parsed;
					// otherwise the whole reply becomes contentJson.
					if(j.HasField("content") && j["content"] != null)
					{
						r.contentJson = new JSONObject(Encryption.DecryptString(j["content"].str));
					}
					else{
						r.contentJson = j;
					}
				}else{
					r.success = false;
					if(w.error != null) Debug.LogError(w.error);
					else Debug.LogError("Empty response");
				}

			}
			catch (JSONException e) {
				r.success = false;
				Debug.LogError("Send Exception: " + e);
			}
			catch (Exception e) {
				r.success = false;
				Debug.LogError("Send Exception: " + e);
			}

		}
	}

}
