using System;
using System.Collections;
using System.Linq;

namespace Cylerio.CommonLibrary.Parsers
{
    /// <summary>
    /// base class for template tags modificators
    /// </summary>
    public abstract class Modificator
    {
        /// <summary>
        /// The property hands out this same table instance, so entries added through Parameters are
        /// stored in _parameters. Apply receives the value by ref and must write its result back
        /// into it. Every subclass here except DEFAULT calls a method on the value, so a null value
        /// throws in those.
        /// </summary>
        protected Hashtable _parameters = new Hashtable();
        public Hashtable Parameters
        {
            get
            {
                return _parameters;
            }
        }
        /// <summary>
        /// derived classes should implement this method to modify the tag value
        /// </summary>
        /// <param name="Value">current tag value</param>
        /// <param name="Params">parameters to this modivicator</param>
        public abstract void Apply(ref string Value, params string[] Params);
    }

    /// <summary>
    /// new line to break line
    /// </summary>
    internal class NL2BR : Modificator
    {
        /// <summary>
        /// Take current tag value "line1\nline2\line3\n" and replace any
        /// occurence of  \n  to  br html tag
        /// generate output:
        ///  line1"br"line2"br"line3"br" ( br is html tag)
        /// </summary>
        /// <param name="Value">current tag value</param>
        /// <param name="Params">not used for this case</param>
        public override void Apply(ref string Value, params string[] Params)
        {
            // Only "\n" is replaced. For "a\r\nb" the "\r" stays, and the result is "a\r<br>b".
            Value = Value.Replace("\n", "<br>");
        }
    }
    /// <summary>
    /// html encodes the string
    /// </summary>
    internal class HTMLENCODE : Modificator
    {
        /// <summary>
        /// converts reserved html charachters to entities, that is:
        /// replaces ampersan (&amp;) with &amp;amp;
        /// replaces less then (&lt;) with &amp;lt;
        /// replaces greater  then (&gt;) with &amp;gt;
        /// </summary>
        /// <param name="Value">current tag value</param>
        /// <param name="Params">not used for this case</param>
        public override void Apply(ref string Value, params string[] Params)
        {
            // The ampersand must be replaced first. Otherwise the "&" in the "&lt;" and "&gt;"
            // produced below would turn into "&amp;lt;" and "&amp;gt;". Quotes are left as they
            // are.
            Value = Value.Replace("&", "&amp;");
            Value = Value.Replace("<", "&lt;");
            Value = Value.Replace(">", "&gt;");
        }
    }

    /// <summary>
    /// converts string to uppercase
    /// </summary>
    internal class UPPER : Modificator
    {
        /// <summary>
        /// This method convert current tag value to uppercase string
        /// </summary>
        /// <param name="Value">current tag value</param>
        /// <param name="Params">None</param>
        public override void Apply(ref string Value, params string[] Params)
        {
            // ToUpper uses the current culture, so the same value can give different text on
            // machines with different culture settings.
            Value = Value.ToUpper();
        }
    }

    /// <summary>
    /// converts string to lowercase
    /// </summary>
    internal class LOWER : Modificator
    {
        /// <summary>
        /// This method convert current tag value to lowercase string
        /// </summary>
        /// <param name="Value">current tag value</param>
        /// <param name="Params">None</param>
        public override void Apply(ref string Value, params string[] Params)
        {
            // ToLower uses the current culture, so the result can depend on the machine's culture
            // settings.
            Value = Value.ToLower();
        }
    }

    /// <summary>
    /// trims the string
    /// </summary>
    internal class TRIM : Modificator
    {
        /// <summary>
        /// This method removes leading and trailing white space from current tag value
        /// </summary>
        /// <param name="Value">current tag value</param>
        /// <param name="Params">None</param>
        public override void Apply(ref string Value, params string[] Params)
        {
            Value = Value.Trim();
        }
    }

    /// <summary>
    /// End trims the string
    /// </summary>
    internal class TRIMEND : Modificator
    {
        /// <summary>
        /// This method removes trailing white space from current tag value
        /// </summary>
        /// <param name="Value">current tag value</param>
        /// <param name="Params">None</param>
        public override void Apply(ref string Value, params string[] Params)
        {
            Value = Value.TrimEnd();
        }
    }

    /// <summary>
    /// Start trims the string
    /// </summary>
    internal class TRIMSTART : Modificator
    {
        /// <summary>
        /// This method removes leading white space from current tag value
        /// </summary>
        /// <param name="Value">current tag value</param>
        /// <param name="Params">None</param>
        public override void Apply(ref string Value, params string[] Params)
        {
            Value = Value.TrimStart();
        }
    }

    /// <summary>
    /// Default value if tag is empty or Null
    /// </summary>
    internal class DEFAULT : Modificator
    {
        /// <summary>
        /// Replace the empty / Null value by first Parameter
        /// </summary>
        /// <param name="Value">current tag value</param>
        /// <param name="Params">first parameter is the default value</param>
        public override void Apply(ref string Value, params string[] Params)
        {
            // A value that is only whitespace also counts as empty. When a replacement happens,
            // Params must hold at least one element, otherwise indexing it throws.
            if (Value == null || Value.Trim() == string.Empty)
                Value = Params[0];
        }
    }
}
