/*
 * Plain property bag holding the three LogSettings flags plus two filters and two deletion values,
 * none validated or defaulted beyond false, zero and null.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    public class LogSettings3100
    {
        public bool LogEmail { get; set; }

        public bool LogSms { get; set; }

        public bool LogXmlMessages { get; set; }

        public int LevelFilter { get; set; }

        public string KindFilter { get; set; }

        public int DeleteTimeInterval { get; set; }

        public int DeleteNumberOfRecords { get; set; }
    }
}
