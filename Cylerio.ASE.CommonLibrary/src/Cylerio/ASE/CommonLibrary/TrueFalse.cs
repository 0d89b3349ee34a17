using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Cylerio.ASE.CommonLibrary
{
    /// <summary>
    /// Type wrapping a true|false value, which can be used with XmlSerializer. The type provides implicit casts, can 
    /// can therefor be used where a true|falsevalue is expected (e.g. in if statements).
    /// Known issue: does not work well if used as a generic argument.
    /// e.g.:
    /// var trueFalse1 = new TrueFalse(); // define a new instance
    /// trueFalse1.FromString("true"); // fill with a string (all common true|false forming (i.e. "T", "Y", "YES", "1", "TRUE"... for true, inverse for false)
    /// if (trueFalse1) {...}
    /// bool trueFalse2 = trueFalse1;
    /// bool trueFalse3 = new TrueFalse() {value = true};
    /// </summary>
    public struct TrueFalse : IXmlSerializable
    {
        /// <summary>
        /// The default struct value is false.
        /// </summary>
        private bool value;

        public static implicit operator bool(TrueFalse trueFalse)
        {
            return trueFalse.value;
        }

        public static implicit operator TrueFalse(bool b)
        {
            return new TrueFalse { value = b };
        }

        public XmlSchema GetSchema()
        {
            return (null);
        }

        /// <summary>
        /// ReadOuterXml consumes the whole element, tags included, which moves the reader past it
        /// as XmlSerializer requires. The value is the text between the first '&gt;' and the last
        /// '&lt;'.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // 1. Get string value first
            string s = reader.ReadOuterXml();
            // 2. Extract value part
            int begIndex = s.IndexOf('>') + 1;
            int len = s.LastIndexOf('<') - begIndex;
            string t = "";
            // A self-closing or empty element gives a zero or negative length and reads as false.
            if (len > 0)
            {
                t = s.Substring(begIndex, len).TrimStart().TrimEnd();
                if (t.Length > 0)
                    t = t.ToLowerInvariant();
            }
            // 3. Process 
            switch (t)
            {
                case "1":
                case "yes":
                case "y":
                case "true":
                case "t":
                    value = true;
                    break;
                default:
                    value = false;
                    break;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes lowercase "true" or "false", which ReadXml accepts again.
            writer.WriteString(this.value ? "true" : "false");
        }

        public override string ToString()
        {
            return value ? "true" : "false";
        }
    }
}
