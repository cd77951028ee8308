// Stand-in for UnityEngine.WWW: a web request, sent when it is made (a POST of the form, if given, else a GET).
// There is no network: it goes to the stand-in's WebRequests and is never answered.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine {
  public class WWW {
    public readonly string url;
    /// <summary>Stand-in only: the form's fields, empty for a GET.</summary>
    public readonly IReadOnlyDictionary<string, string> formFields;

    public WWW(string url) : this(url, null) { }

    public WWW(string url, WWWForm form) {
      this.url = url;
      formFields = form == null ? new Dictionary<string, string>() : new Dictionary<string, string>(form.fields);
      WebRequests.sent.Add(this);
    }
  }
}
