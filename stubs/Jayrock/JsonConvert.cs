// Stand-in for the Jayrock JSON library, which NuGet does not serve: only the member that the
// project calls, JsonConvert.ExportToString, handing the work on to System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Jayrock.Json.Conversion
{
    public static class JsonConvert
    {
        private static readonly JsonSerializerOptions cOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static string ExportToString(object value)
        {
            return JsonSerializer.Serialize(value, cOptions);
        }
    }
}
