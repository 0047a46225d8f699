// Stand-in for the JSONObject library: builds and reads JSON, handing on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;

    public JSONObject()
    {
        token = new JObject();
    }

    public JSONObject(string json)
    {
        token = JToken.Parse(json);
    }

    JSONObject(JToken token)
    {
        this.token = token;
    }

    public void AddField(string name, string value) { Add(name, new JValue(value)); }
    public void AddField(string name, int value) { Add(name, new JValue(value)); }
    public void AddField(string name, bool value) { Add(name, new JValue(value)); }
    public void AddField(string name, JSONObject value) { Add(name, value == null ? JValue.CreateNull() : value.token); }

    void Add(string name, JToken value)
    {
        ((JObject)token)[name] = value;
    }

    // Element of an array.
    public JSONObject this[int index]
    {
        get { return new JSONObject(((JArray)token)[index]); }
    }

    // Field of an object; null when there is no such field.
    public JSONObject this[string name]
    {
        get
        {
            var field = token is JObject obj ? obj[name] : null;
            return field == null ? null : new JSONObject(field);
        }
    }

    public override string ToString()
    {
        return token.ToString(Formatting.None);
    }
}
