// Stand-in for FullSerializer's fsData (jacobdufault/fullserializer): a parsed JSON value.
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public sealed class fsData
    {
        internal fsData(JToken token)
        {
            Token = token ?? JValue.CreateNull();
        }

        internal JToken Token { get; }

        public override string ToString()
        {
            return fsJsonPrinter.CompressedJson(this);
        }
    }
}
