// Stand-in for the JSONObject plug-in: parses with Newtonsoft.Json; an indexer per key, ToString gives the value.
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;
    public JSONObject(string json) { token = JToken.Parse(json); }
    JSONObject(JToken token) { this.token = token; }
    public JSONObject this[string key] { get { var t = token[key]; return t == null ? null : new JSONObject(t); } }
    public override string ToString() { return token is JValue v ? v.ToString(System.Globalization.CultureInfo.InvariantCulture) : token.ToString(Newtonsoft.Json.Formatting.None); }
}
