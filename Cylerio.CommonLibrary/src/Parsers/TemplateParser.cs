/*
 * Fills placeholders in template text with dictionary values. A placeholder is beginTag, a
 * variable name, an optional ':' with a composite format string, then endTag, e.g. "##Name##" or
 * "##Total:{0:N2}##" with "##" as both defaults. The constructors read the template from a file
 * and take the variables; Parse or ParseToFile produce the filled text. A missing template file
 * leaves Template null, and Parse then returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.CommonLibrary.Parsers
{
    public class TemplateParser
    {
        private string template;

        public string EndTag
        {
            get { return endTag; }
            set { endTag = value; }
        }

        public string BeginTag
        {
            get { return beginTag; }
            set { beginTag = value; }
        }

        public string Template
        {
            get { return template; }
            set { template = value; }
        }

        private string beginTag = "##";
        private string endTag = "##";
        private readonly Dictionary<string, object> templateVariables = new Dictionary<string, object>();

        public TemplateParser() : this((string)null)
        {
        }

        public TemplateParser(string filePath) : this(filePath, null)
        {
        }

        public TemplateParser(Dictionary<string, object> dictionary) : this(null, dictionary)
        {
        }

        public TemplateParser(string filePath, Dictionary<string, object> dictionary) : 
            this(filePath, dictionary, null, null)
        {
        }

        public TemplateParser(string filePath, Dictionary<string, object> dictionary, string beginTag, string endTag)
        {
            // Null or empty delimiters keep the "##" defaults; a null path or dictionary leaves
            // the template null or the variables empty.
            if (!string.IsNullOrEmpty(beginTag))
            {
                this.beginTag = beginTag;
            }

            if (!string.IsNullOrEmpty(endTag))
            {
                this.endTag = endTag;
            }

            SetTemplateFromFile(filePath);
            AddListOfTemplateVariable(dictionary);
        }

        /// <summary>
        /// Add single named parameter to parser dictionary
        /// </summary>
        /// <param name="tag">Template tag name</param>
        /// <param name="value">Tag value</param>
        public void AddTemplateVariable(string tag, object value)
        {
            // Dictionary.Add throws ArgumentException on a duplicate tag name.
            templateVariables.Add(tag, value);
        }

        /// <summary>
        /// Add IDictionary object collection parameters to parser dictionary
        /// </summary>
        /// <param name="list">TDictionary collection</param>
        public void AddListOfTemplateVariable(Dictionary<string, object> list)
        {
            if (list == null)
            {
                return;
            }

            // A duplicate key throws partway through, leaving the earlier pairs already added.
            foreach (KeyValuePair<string, object> pair in list)
            {
                templateVariables.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Open template text file and get content as parser string
        /// </summary>
        /// <param name="filePath">File Name (and path)</param>
        public void SetTemplateFromFile(string filePath)
        {
            string templ = null;
            // A path that does not exist, or null, sets Template to null, discarding any earlier
            // template.
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                templ = sr.ReadToEnd();
                sr.Close();
            }

            Template = templ;
        }

        /// <summary>
        /// Parse template
        /// </summary>
        /// <returns>String result</returns>
        public string Parse()
        {
            return ParseVariables();
        }

        /// <summary>
        /// Parse template and saves result to file
        /// </summary>
        /// <param name="FilePath">Destination file name (and path)</param>
        /// <param name="ReplaceIfExists">overwrite existing files</param>
        /// <returns>False if file already exists and 
        /// ReplaceIfExists is false</returns>
        public bool ParseToFile(string FilePath, bool ReplaceIfExists)
        {
            // Returns false without touching an existing file unless overwriting is allowed;
            // otherwise File.CreateText creates or truncates it.
            if (File.Exists(FilePath) && !ReplaceIfExists)
            {
                return false;
            }

            StreamWriter f = File.CreateText(FilePath);
            f.Write(Parse());
            f.Close();

            return true;
        }

        private string ParseVariables()
        {
            if (string.IsNullOrEmpty(template))
            {
                return template;
            }

            string result = template;

            // For each variable in Variables add a Tag value in template
            foreach (KeyValuePair<string, object> pair in templateVariables)
            {
                try
                {
                    // Empty names and null values are skipped, leaving their tags unchanged in the
                    // output.
                    if (string.IsNullOrEmpty(pair.Key) || pair.Value == null)
                    {
                        continue;
                    }

                    // Search for Tag in template
                    int iPos = result.IndexOf(beginTag + pair.Key);
                    // Skips matches where the name is only a prefix: for key "Name",
                    // "##NameFull##" is passed over because the next character is neither ':' nor
                    // endTag.
                    while (iPos >= 0 && !IsTagBoundary(result, iPos + beginTag.Length + pair.Key.Length))
                    {
                        iPos = result.IndexOf(beginTag + pair.Key, iPos + 1);
                    }
                    // The end delimiter is searched from just past the opening one, so identical
                    // "##" delimiters are not mistaken for each other.
                    if (iPos >= 0)
                    {
                        // Search for ending tag
                        int iPos_end = result.IndexOf(endTag, iPos + beginTag.Length);
                        if (iPos_end >= 0)
                        {
                            // Get full tag
                            string WholeTag = result.Substring(iPos,
                                (iPos_end - iPos) + endTag.Length);

                            // Find (optional) modificators
                            string tagModificator = null;
                            // The modifier runs from after the first ':' up to endTag. For "x
                            // ##A:{0}## y": iPos = 2, iPos_end = 9, WholeTag = "##A:{0}##",
                            // iMod_Pos = 4, length 9 - (2 + 4) = 3 gives "{0}".
                            int iMod_Pos = WholeTag.IndexOf(':') + 1;
                            if (iMod_Pos > 0)
                            {
                                tagModificator = WholeTag.Substring(iMod_Pos, iPos_end - (iPos + iMod_Pos));
                            }

                            if (!string.IsNullOrEmpty(tagModificator))
                            {
                                // The modifier is the format string with the value as its only
                                // argument; text without "{0}" replaces the tag with that text
                                // alone. Every identical copy of this exact tag is replaced, while
                                // another tag for the same name with a different modifier stays.
                                result = result.Replace(WholeTag,
                                    string.Format(tagModificator, pair.Value));
                            }
                            else
                            {
                                result = result.Replace(WholeTag,
                                    pair.Value.ToString());
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // A failure such as a FormatException from a bad modifier is logged, and only
                    // this variable is skipped.
                    Logger.LogException(exc);
                }
            }

            return result;
        }

        private bool IsTagBoundary(string text, int index)
        {
            // True only when index is inside the text and holds ':' or the start of endTag.
            return index < text.Length &&
                (text[index] == ':' || string.CompareOrdinal(text, index, endTag, 0, endTag.Length) == 0);
        }
    }
}
