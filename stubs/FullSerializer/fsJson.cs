// Stand-in for FullSerializer's fsJsonParser and fsJsonPrinter (jacobdufault/fullserializer), via Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public static class fsJsonParser
    {
        public static fsResult Parse(string input, out fsData data)
        {
            if (string.IsNullOrEmpty(input))
            {
                data = null;
                return fsResult.Fail("No input");
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(input)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                {
                    JToken token = JToken.ReadFrom(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            throw new JsonReaderException("Unexpected text after the JSON value");
                        }
                    }
                    data = new fsData(token);
                    return fsResult.Success;
                }
            }
            catch (JsonReaderException e)
            {
                data = null;
                return fsResult.Fail(e.Message);
            }
        }

        /// <summary>Parses the JSON; throws if it is not JSON.</summary>
        public static fsData Parse(string input)
        {
            Parse(input, out fsData data).AssertSuccessWithoutWarnings();
            return data;
        }
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data)
        {
            return data.Token.ToString(Formatting.None);
        }
    }
}
