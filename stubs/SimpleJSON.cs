// Stand-in for SimpleJSON: JSON.Parse and a read-only JSONNode; parsing is left to
// System.Text.Json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Wrap(JsonNode.Parse(aJSON));
        }
    }

    public class JSONNode
    {
        readonly JsonNode node;

        JSONNode(JsonNode node)
        {
            this.node = node;
        }

        // JSON 的 null 与缺失的键/下标都给 null
        internal static JSONNode Wrap(JsonNode node)
        {
            // A missing key or index gives a true null in this stub, while SimpleJSON hands back a
            // placeholder node that only compares equal to null.
            return node == null ? null : new JSONNode(node);
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                JsonArray a = node as JsonArray;
                return a != null && aIndex >= 0 && aIndex < a.Count ? Wrap(a[aIndex]) : null;
            }
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonObject o = node as JsonObject;
                return o != null && aKey != null && o.TryGetPropertyValue(aKey, out JsonNode v) ? Wrap(v) : null;
            }
        }

        public int Count
        {
            get
            {
                if (node is JsonArray a)
                {
                    return a.Count;
                }
                return node is JsonObject o ? o.Count : 0;
            }
        }

        // 字符串给其值，数字与布尔给其文本，对象与数组给 JSON 文本
        public static implicit operator string(JSONNode n)
        {
            if (n == null)
            {
                return null;
            }
            return n.node.GetValueKind() == JsonValueKind.String ? n.node.GetValue<string>() : n.node.ToJsonString();
        }
    }
}
