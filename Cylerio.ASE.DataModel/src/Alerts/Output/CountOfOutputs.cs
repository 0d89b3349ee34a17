/*
 * Counts outputs as total, sent and failed; Reset zeroes sent and failed but keeps Total, and
 * ToString prints all three.
 */
namespace Cylerio.ASE.DataModel.Alerts.Output
{
    public class CountOfOutputs
    {
        public int Send { get; set; }

        public int Failed { get; set; }       

        public int Total { get; set; }

        public void Reset()
        {
            Send = 0;
            Failed = 0;            
        }

        public override string ToString()
        {
            return string.Format("Total: {0}, Send: {1}, Failed: {2}", Total, Send, Failed);
        }
    }
}
