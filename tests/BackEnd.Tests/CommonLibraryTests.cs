/*
 * Exercises the general library: template filling with default and custom delimiters, conversion
 * between number bases, connection settings kept in an XML element, logging through a trace
 * listener, and string encryption extensions. The settings tests use the private Settings class as
 * a plain property bag that is saved into an element and loaded back. The logging test attaches
 * its listener to the process-wide Trace.Listeners collection and detaches it in a finally block,
 * so a failing assertion cannot leave the listener writing during later tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Cylerio.CommonLibrary.BaseConversion;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;
using Cylerio.CommonLibrary.Logging;
using Cylerio.CommonLibrary.Parsers;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Rules of Cylerio.CommonLibrary.</summary>
    public class CommonLibraryTests
    {
        [Fact]
        public void TemplateParserReplacesTagsAndAppliesFormatModificators()
        {
            // Tags take their values from the dictionary, and a ":format" part is applied as a
            // composite format, so {0:0.00} turns 1234.5 into 1234.50. A tag whose name is
            // unknown, or whose value is null, stays in the text with its delimiters.
            var parser = new TemplateParser(new Dictionary<string, object> { { "Name", "Anna" }, { "Total", 1234.5 } })
            {
                Template = "Dear ##Name##, ##Name## owes ##Total:{0:0.00}## ##Unknown## ##Missing##"
            };
            parser.AddTemplateVariable("Missing", null);

            // The Replace makes the check hold whether the running culture formats 1234.50 with a
            // dot or with a comma.
            Assert.Equal("Dear Anna, Anna owes 1234.50 ##Unknown## ##Missing##",
                parser.Parse().Replace(",50", ".50"));
        }

        [Fact]
        public void TemplateParserWithOwnDelimitersReadsAFileAndKeepsABadFormatTag()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "[[Count:{0:D3}]] and [[Bad:{1}]]");
            // Here the template comes from a file and the tags use [[ and ]]. D3 pads 7 to 007,
            // while {1} asks for a second argument that one value cannot supply, so that tag is
            // kept verbatim instead of throwing.
            var parser = new TemplateParser(path, new Dictionary<string, object> { { "Count", 7 }, { "Bad", 1 } }, "[[", "]]");

            Assert.Equal("007 and [[Bad:{1}]]", parser.Parse());
            // With overwrite off, writing to an existing file returns false; with it on, the
            // template file itself is replaced by the result.
            Assert.False(parser.ParseToFile(path, false));
            Assert.True(parser.ParseToFile(path, true));
            Assert.Equal("007 and [[Bad:{1}]]", File.ReadAllText(path));
            // A template path that does not exist makes Parse return null rather than throw.
            Assert.Null(new TemplateParser("/nonexistent/template.txt").Parse());
        }

        /// <summary>
        /// Worked cases: 1F in base 16 is 31, which is 11111 in binary. 31 is "v" in base 36 (0-9,
        /// then a=10 up to v=31). zz in base 36 is 35*36+35=1295. Leading zeros collapse to "0".
        /// The 30-digit input exceeds the 64-bit range, so the result depends on arbitrary-length
        /// arithmetic.
        /// </summary>
        [Theory]
        [InlineData("1F", 16, 2, "11111")]
        [InlineData("11111", 2, 36, "v")]
        [InlineData("zz", 36, 10, "1295")]
        [InlineData("000", 10, 16, "0")]
        [InlineData("123456789012345678901234567890", 10, 36, "byw97um9s91dlz68tsi")]
        public void BaseConverterConvertsBetweenBases(string value, int inBase, int outBase, string expected)
        {
            Assert.Equal(expected, BaseConverter.Base2Base(value, inBase, outBase));
        }

        [Fact]
        public void BaseConverterRejectsDigitsAndBasesOutOfRange()
        {
            // A digit not valid in its base gives ArgumentException, while base 1 and base 37 give
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentException>(() => BaseConverter.Base2Base("8", 8, 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => BaseConverter.Base2Base("1", 1, 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => BaseConverter.Base2Base("1", 10, 37));
        }

        [Fact]
        public void XmlDatabaseConnectionSettingsSaveAndLoadBackWithoutDuplicates()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<config><database/></config>");
            var element = (XmlElement)doc.SelectSingleNode("/config/database");
            var xmlSettings = new XmlDatabaseConnectionSettings(element);
            var saved = new Settings { DatabaseType = DatabaseType.MySql, ServerName = "127.0.0.1", DatabaseName = "ase", UserName = "u", Password = "p" };

            // The second save must update the existing child elements, so the element still holds
            // five children (type, server, database, user, password) and the second password wins.
            xmlSettings.SaveSettings(saved);
            saved.Password = "q";
            xmlSettings.SaveSettings(saved);
            // Loading into an object that starts as MsSql shows the type is really read back, not
            // left at its starting value.
            var loaded = new Settings { DatabaseType = DatabaseType.MsSql };
            new XmlDatabaseConnectionSettings((XmlElement)doc.SelectSingleNode("/config/database")).LoadSettings(loaded);

            Assert.Equal(5, element.ChildNodes.Count);
            // The type is stored as the enum's number, 3 for MySql, in a value attribute.
            Assert.Equal("3", element["type"].GetAttribute("value"));
            Assert.Equal(DatabaseType.MySql, loaded.DatabaseType);
            Assert.Equal("127.0.0.1|ase|u|q", string.Join("|", loaded.ServerName, loaded.DatabaseName, loaded.UserName, loaded.Password));
        }

        /// <summary>
        /// A type value that is not a number falls back to Access, while the server name in the
        /// same element is still read.
        /// </summary>
        [Fact]
        public void XmlDatabaseConnectionSettingsReadsAMissingTypeAsTheFirstMember()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<database><type value='x'/><serverName value='db'/></database>");
            var loaded = new Settings { DatabaseType = DatabaseType.MySql };

            new XmlDatabaseConnectionSettings(doc.DocumentElement).LoadSettings(loaded);

            Assert.Equal(DatabaseType.Access, loaded.DatabaseType);
            Assert.Equal("db", loaded.ServerName);
        }

        [Fact]
        public void LoggerWritesItsLineThroughTheTraceListener()
        {
            var writer = new StringWriter();
            // The listener writes into a StringWriter, and the Flush below pushes anything it
            // buffers into the writer before the text is read.
            var listener = new CylerioTextWriterTraceListener(writer, "test");
            Trace.Listeners.Add(listener);
            try
            {
                Logger.LogError("disk full", "Store", "Save");
                Logger.LogWarning("called without names");
                Logger.LogException(new InvalidOperationException("broken"), false);
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            var text = writer.ToString();
            // Each line holds a timestamp, process and thread ids, then "class::method:message"
            // with the names that were passed in.
            Assert.Matches(@"\d\d/\d\d/\d{4} \d\d:\d\d:\d\d\.\d+; PId: \d{4,}; TId: \d{3,}; Store::Save:disk full", text);
            // When no class or method is given, the logger names the calling method, which is this
            // test.
            Assert.Contains("CommonLibraryTests::LoggerWritesItsLineThroughTheTraceListener:called without names", text);
            Assert.Contains("CommonLibraryTests::LoggerWritesItsLineThroughTheTraceListener:broken", text);
        }

        [Fact]
        public void EncryptedStringsDecryptOnlyWithTheirSecret()
        {
            // The non-ASCII text checks that encoding survives the round trip. Two encryptions of
            // the same text with the same secret differ, so the output varies per call, yet both
            // decrypt with that secret. ThrowsAny accepts any exception derived from
            // CryptographicException for a wrong secret.
            var encrypted = "Grüße, 123".Encrypted("first secret");

            Assert.NotEqual(encrypted, "Grüße, 123".Encrypted("first secret"));
            Assert.Equal("Grüße, 123", encrypted.Decrypted("first secret"));
            Assert.ThrowsAny<CryptographicException>(() => encrypted.Decrypted("other secret"));
        }

        /// <summary>
        /// Implements the interface only as a property holder: PropertyChanged is never raised and
        /// ConnectionString is always null.
        /// </summary>
        private class Settings : IDatabaseConnectionSettings
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public DatabaseType DatabaseType { get; set; }
            public string ServerName { get; set; }
            public string DatabaseName { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
            public string ConnectionString => null;
        }
    }
}
