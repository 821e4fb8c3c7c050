/*
 * Exposes the user-info response fields and turns the friends array into integer ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelbeRia {
  public class TG_UserInfoResponse : TG_Response {
    public string username {
      get { return contentJson["username"].str; }
    }
    
    private List<int> _friends = null;
    public List<int> friends {
      get {
        // The list is parsed once and cached. Entries whose str is not an integer are skipped, so
        // "12" and "x" yield just 12.
        if (_friends == null) {
          _friends = new List<int>();
          foreach (JSONObject j in contentJson["friends"]) {
            int id;
            if (int.TryParse(j.str, out id)) {
              _friends.Add(id);
            }
          }
        }

        return _friends;
      }
    }

    public string avatarUrl {
      get { return contentJson["avatar_url"].str; }
    }
  }
}
