/*
 * Plain record linking an alert id to an output kind, a KindId and an optional AseId.
 */
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class ActiveOutput
    {
        public int AlertId { get; set; }
        public OutputType Kind { get; set; }
        public int KindId { get; set; }
        public int? AseId { get; set; }

        public ActiveOutput()
        {
        }
    }
}
