// Stand-in for FullSerializer's fsData, fsJsonParser and fsJsonPrinter (FullSerializer, not served by any registry): a JSON tree held as a Newtonsoft JToken.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    /// <summary>
    /// Exposes the tree only through the internal Token, where FullSerializer's fsData has public
    /// type tests and views such as AsDictionary.
    /// </summary>
    public sealed class fsData
    {
        internal readonly JToken Token;

        internal fsData(JToken token)
        {
            Token = token ?? JValue.CreateNull();
        }
    }

    public static class fsJsonParser
    {
        public static fsResult Parse(string input, out fsData data)
        {
            data = null;
            if (string.IsNullOrEmpty(input))
            {
                return fsResult.Fail("No input");
            }
            try
            {
                using (var reader = new JsonTextReader(new System.IO.StringReader(input)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    data = new fsData(JToken.ReadFrom(reader));
                    return fsResult.Success;
                }
            }
            catch (JsonException e)
            {
                return fsResult.Fail(e.Message);
            }
        }
    }

    public static class fsJsonPrinter
    {
        public static string PrettyJson(fsData data)
        {
            return data.Token.ToString(Formatting.Indented);
        }

        public static string CompressedJson(fsData data)
        {
            return data.Token.ToString(Formatting.None);
        }
    }
}
