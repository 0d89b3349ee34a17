/*
 * Holds three independent logging flags, all false until set.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    public class LogSettings
    {
        public bool LogEmail { get; set; }

        public bool LogSms { get; set; }

         public bool LogXmlMessages { get; set; }
    }
}
