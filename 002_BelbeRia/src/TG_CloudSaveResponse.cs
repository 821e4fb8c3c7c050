/*
 * Read-only accessors over a cloud-save response's JSON content.
 */
namespace BelbeRia {
  public class TG_CloudSaveResponse : TG_Response {
    public System.Version version {
      get {
        // A null content, a missing field or an empty string all become "0.0", so an absent
        // version gives Version 0.0.
        string str = contentJson != null && contentJson.HasField("version") && contentJson["version"].str.Length > 0 ? contentJson["version"].str : "0.0";
        return new System.Version(str);
      }
    }
    public string saveCode {
      get { return contentJson["save_code"].str; }
    }
    public bool HasCloudSave() {
      return saveCode.Length > 0;
    }

    public int cloudTimestamp {
      get { 
        // A missing content or field gives 0.
        if (contentJson == null || contentJson.HasField("cloud_timestamp") == false) {
          return 0;
        } else {
          return contentJson["cloud_timestamp"].intVal;
        }
      }
    }
  }
}
