/*
 * Converts ProgramType values to their text names and back; an unlisted enum value gives null.
 */
namespace Cylerio.ASE.DataModel.Alerts
{
    public class ProgramTypeConvertor
    {
        public static string ToString(ProgramType type)
        {
            switch (type)
            {
                case ProgramType.All:
                    return "All";
                case ProgramType.AS:
                    return "AS";
                case ProgramType.MS:
                    return "MS";
                case ProgramType.MS_AS:
                    return "MS_AS";
            }
            return null;
        }

        /// <summary>
        /// Unlike the other converters, this one never throws. Matching is case-sensitive, and
        /// anything not listed, including "ms" and null, maps to ProgramType.All.
        /// </summary>
        public static ProgramType ToEnum(string type)
        {
            switch (type)
            {
                case "MS":
                    return ProgramType.MS;
                case "AS":
                    return ProgramType.AS;
                case "MS_AS":
                    return ProgramType.MS_AS;
                default:
                    return ProgramType.All;
            }
        }
    }
}
