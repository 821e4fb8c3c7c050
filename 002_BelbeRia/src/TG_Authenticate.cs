/*
 * Sends the authentication and pairing requests as coroutines: each one builds a dictionary of
 * form fields and waits for Send to fill in the response object. A successful Web or Device call
 * stores the user id and cloud id here. It also copies the response's "qr" string into
 * TG_SubmitStats.queryUrl, so callers must yield on one of them before reading UserId or CloudId.
 */
using System.Collections.Generic;
using System.Collections;

namespace BelbeRia {
  public class TG_Authenticate : TG_AbstractService {
    /// <summary>
    /// These hold 0, "" and false until a Web or Device call succeeds; only Device sets isPaired,
    /// so a Web login alone leaves it false.
    /// </summary>
    private int userId = 0;
    private string cloudId = "";
    private bool isPaired = false;

    public int UserId {
      get { return userId; }
    }

    public string CloudId {
      get { return cloudId; }
    }

    public bool IsPaired {
      get { return isPaired; }
    }

    /// <summary>
    /// The caller reads the outcome from r once the coroutine ends; the cached fields change only
    /// when r.success is true, so a failed call keeps any earlier login.
    /// </summary>
    public IEnumerator Web(int user_id, string key, TG_AuthenticateResponse r) {
      Dictionary<string, string> p = new Dictionary<string, string>();
      p.Add("user_id", user_id.ToString());
      p.Add("key", key);
      // Yielding on the nested coroutine makes the success check below run only after Send has
      // finished with r.
      yield return StartCoroutine(Send(TG_Services.WebServiceUrl + "tg_authenticate/web", p, r));
      if (r.success) {
        userId = r.userId;
        cloudId = r.cloudId;
        TG_SubmitStats.queryUrl = (string)r.contentJson["qr"].str;
      }
    }

    public IEnumerator Device(string pair_code, string guid, TG_AuthenticateResponse r) {
      Dictionary<string, string> p = new Dictionary<string, string>();
      p.Add("pair_code", pair_code.ToString());
      p.Add("device_guid", guid.ToString());
      yield return StartCoroutine(Send(TG_Services.WebServiceUrl + "tg_authenticate/device", p, r));
      if (r.success) {
        isPaired = true;
        userId = r.userId;
        cloudId = r.cloudId;
        TG_SubmitStats.queryUrl = (string)r.contentJson["qr"].str;
      }
    }

    /// <summary>
    /// Nothing is cached by this call, so the returned pair code exists only in r.
    /// </summary>
    public IEnumerator GetPairCode(string device_name, string device_guid, TG_GetPairCodeResponse r) {
      Dictionary<string, string> p = new Dictionary<string, string>();
      p.Add("device_name", device_name.ToString());
      p.Add("device_guid", device_guid.ToString());
      yield return StartCoroutine(Send(TG_Services.WebServiceUrl + "tg_pair/request_pair_code", p, r));
    }
  }
}
