/*
 * A condition that sets its boolean Result by processing a Newtonsoft JObject.
 */
using Newtonsoft.Json.Linq;

namespace Cylerio.ASE.DataModel.RabbitQueue
{
    public interface ICondition
    {
        bool Result { get; set; }

        void ProcessResult(JObject jobject);
    }
}
