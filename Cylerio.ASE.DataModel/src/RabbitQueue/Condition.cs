/*
 * Tests one JSON property for exact equality with an expected string and stores the outcome in
 * Result.
 */
using Newtonsoft.Json.Linq;

namespace Cylerio.ASE.DataModel.RabbitQueue
{
    public class Condition : ICondition
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Result { get; set; }

        public void ProcessResult(JObject jsonObject)
        {
            // Reset first so an earlier match does not survive a missing or different property. A
            // blank property value never matches.
            Result = false;
            JToken token;
            string propertyValue = null;
            if (jsonObject.TryGetValue(Name, out token))
            {
                propertyValue = token.Value<string>();
            }

            if (!string.IsNullOrWhiteSpace(propertyValue) && (propertyValue == Value))
            {
                Result = true;
            }
        }
    }
}
