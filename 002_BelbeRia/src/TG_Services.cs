/*
 * Holds the game configuration set on the component and acts as one persistent service hub. The
 * first instance to wake survives scene loads, adds one component per service to its own
 * GameObject and keeps references to them. Any later copy destroys its GameObject. The static
 * properties all read through the stored instance, so they are usable only after that first Awake
 * has run.
 */
using UnityEngine;

namespace BelbeRia {
  public class TG_Services : MonoBehaviour {
    public static bool showDebug = false;

    public string webServiceUrl;

    public int gameId;
    public string gameGuid;
    public string apiKey;
    public string secretKey;

    private static TG_Services _instance = null;

    private bool networkEnabled = true;

    private TG_Authenticate authenticate = null;
    private TG_UserInfo userInfo = null;
    private TG_SubmitStats submitStats = null;
    private TG_Stats stats = null;
    private TG_CloudSave cloudSave = null;

    public void Awake() {
      // A second TG_Services, for example in a reloaded scene, removes its whole GameObject, so
      // the static accessors keep pointing at the first one.
      if (_instance != null) {
        Destroy (gameObject);
      } else {
        DontDestroyOnLoad (this);
        _instance = this;

        authenticate = gameObject.AddComponent<TG_Authenticate>();
        userInfo = gameObject.AddComponent<TG_UserInfo>();
        submitStats = gameObject.AddComponent<TG_SubmitStats>();
        stats = gameObject.AddComponent<TG_Stats>();
        cloudSave = gameObject.AddComponent<TG_CloudSave>();
      }
    }

    /// <summary>
    /// TG_Authenticate builds its request URLs from this, so disabling networking redirects those
    /// requests to the fixed alternate base instead of webServiceUrl.
    /// </summary>
    public static string WebServiceUrl {
      get {
        if (_instance.networkEnabled) {
          return _instance.webServiceUrl;
        } else {
          return "www.example.com/";
        }
      }
    }

    public static void SetNetworkEnabled(bool isEnabled) {
      _instance.networkEnabled = isEnabled;
    }
    
    public static int GameId {
      get { return _instance.gameId; }
    }
    
    /// <summary>
    /// These forward to the authenticate component, so they stay 0 and empty until an
    /// authentication call succeeds.
    /// </summary>
    public static int UserId {
      get { return Authenticate.UserId; }
    }

    public static string CloudId {
      get { return Authenticate.CloudId; }
    }
    
    public static string SecretKey {
      get { return _instance.secretKey; }
    }
    
    public static TG_Authenticate Authenticate {
      get { return _instance.authenticate; }
    }
    
    public static TG_UserInfo UserInfo {
      get { return _instance.userInfo; }
    }
    
    public static TG_SubmitStats SubmitStats {
      get { return _instance.submitStats; }
    }
    
    public static TG_Stats Stats {
      get { return _instance.stats; }
    }

    public static TG_CloudSave CloudSave {
      get { return _instance.cloudSave; }
    }

    public static bool IsPaired {
      get { return _instance.authenticate.IsPaired; }
    }
  }
}
