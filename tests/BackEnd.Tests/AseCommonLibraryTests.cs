/*
 * Checks the shared conversion and XML helpers with fixed inputs. Covered are number parsing that
 * accepts either decimal mark, null results for empty or database-null input, plain-decimal
 * formatting, cutting text at a null character, culture mapping, and writing and reading single
 * XML values. Every test calls static members directly and keeps no state, so the tests can run in
 * any order. The last test passes a TrueFalse property through XmlSerializer to pin both the text
 * forms it reads and the single form it writes.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.CommonLibrary;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Rules of Cylerio.ASE.CommonLibrary.</summary>
    public class AseCommonLibraryTests
    {
        /// <summary>
        /// When both marks appear, the expected values treat the repeated one as grouping and the
        /// final one as the decimal mark. Surrounding spaces are ignored, and a lone comma in
        /// "1,000" is read as a decimal mark, giving 1.0 rather than one thousand.
        /// </summary>
        [Theory]
        [InlineData("1.000.000,01", 1000000.01)]
        [InlineData("1,000,000.01", 1000000.01)]
        [InlineData(" 3,5 ", 3.5)]
        [InlineData("1,000", 1.0)]
        [InlineData("-0.25", -0.25)]
        public void GetNullableDoubleTakesDotOrCommaAsTheDecimalMark(string text, double expected)
        {
            Assert.Equal(expected, Convertor.GetNullableDouble(text));
        }

        [Fact]
        public void ConvertorGivesNullForEmptyValuesAndRefusesWrongTypes()
        {
            // Whitespace, DBNull and null all give null rather than an exception; only text that
            // is present but not a number throws.
            Assert.Null(Convertor.GetNullableDouble("  "));
            Assert.Null(Convertor.GetNullableInteger(DBNull.Value));
            Assert.Null(Convertor.GetNullableBool(null));
            Assert.Equal(5, Convertor.GetNullableInteger(5));
            Assert.Throws<FormatException>(() => Convertor.GetNullableDouble("abc"));
            // A boxed long is refused even though 5 fits in an int, so the integer getter accepts
            // a boxed int and nothing wider.
            Assert.Throws<InvalidCastException>(() => Convertor.GetNullableInteger(5L));
            // One non-int element makes the whole list cast fail instead of being skipped, while a
            // null array gives an empty list, not null.
            Assert.Throws<InvalidCastException>(() => Convertor.CastObjectArrayToIntList(new object[] { 1, "2" }));
            Assert.Equal(new[] { 1, 2 }, Convertor.CastObjectArrayToIntList(new object[] { 1, 2 }));
            Assert.Empty(Convertor.CastObjectArrayToIntList(null));
        }

        [Fact]
        public void ToFloatingPointStringAvoidsTheExponentForm()
        {
            // Default double formatting would print 0.00001 as 1E-05; the expected text is plain
            // decimal, and null becomes an empty string.
            Assert.Equal("0.00001", Convertor.ToFloatingPointString(0.00001));
            Assert.Equal("52.3701", Convertor.ToFloatingPointString(52.3701));
            Assert.Equal(string.Empty, Convertor.ToFloatingPointString(null));
        }

        [Fact]
        public void TrimPhpDotNetUtf8StopsAtTheFirstNullCharacterAndTrims()
        {
            // Everything from the first '\0' on is dropped and the rest is trimmed: "  hello \0
            // world" becomes "  hello " and then "hello".
            Assert.Equal("hello", Convertor.TrimPhpDotNetUtf8("  hello \0 world"));
            // A string of spaces with no null character comes back unchanged, spaces included.
            Assert.Equal("   ", Convertor.TrimPhpDotNetUtf8("   "));
        }

        [Fact]
        public void GetCultureInfoMapsNeutralOptionsToTheirCountries()
        {
            // Neutral options map to one country culture each (nl to nl-NL, en to en-GB);
            // Assert.Same checks that the invariant option returns the shared InvariantCulture
            // instance itself.
            Assert.Equal("nl-NL", ((System.Globalization.CultureInfo)Convertor.GetCultureInfo(CultureInfoOptions.nl)).Name);
            Assert.Equal("en-GB", ((System.Globalization.CultureInfo)Convertor.GetCultureInfo(CultureInfoOptions.en)).Name);
            Assert.Same(System.Globalization.CultureInfo.InvariantCulture, Convertor.GetCultureInfo(CultureInfoOptions.InvariantCulture));
        }

        [Fact]
        public void XmlSerializerHelperWritesAndReadsValues()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<site/>");

            // SerializeObject reports failure by returning false: a null value still returns true
            // but adds no element, and "bad name" is not a valid XML name, so it returns false
            // instead of throwing.
            Assert.True(XmlSerializerHelper.SerializeObject(doc.DocumentElement, "id", 42));
            Assert.True(XmlSerializerHelper.SerializeObject(doc.DocumentElement, "name", null));
            Assert.False(XmlSerializerHelper.SerializeObject(doc.DocumentElement, "bad name", 1));
            Assert.Equal("<site><id>42</id></site>", doc.OuterXml);
            Assert.Equal(42, XmlSerializerHelper.DeserializeObject(doc.DocumentElement["id"]));
            doc.DocumentElement["id"].InnerText = "x";
            // Text that cannot be read back as a value gives -1 rather than an exception.
            Assert.Equal(-1, XmlSerializerHelper.DeserializeObject(doc.DocumentElement["id"]));
        }

        /// <summary>
        /// Reading accepts an upper-case word padded with spaces, a 0 and an empty element, but
        /// writing emits only the lower-case xml boolean, so a round trip normalises the text.
        /// </summary>
        [Theory]
        [InlineData("<Holder><Flag> YES </Flag></Holder>", true)]
        [InlineData("<Holder><Flag>0</Flag></Holder>", false)]
        [InlineData("<Holder><Flag/></Holder>", false)]
        public void TrueFalseReadsCommonFormsThroughXmlSerializer(string xml, bool expected)
        {
            var serializer = new XmlSerializer(typeof(Holder));
            var holder = (Holder)serializer.Deserialize(new StringReader(xml));
            Assert.Equal(expected, (bool)holder.Flag);

            var writer = new StringWriter();
            serializer.Serialize(writer, holder);
            Assert.Contains("<Flag>" + (expected ? "true" : "false") + "</Flag>", writer.ToString());
        }

        /// <summary>
        /// XmlSerializer can only handle public types with a public parameterless constructor,
        /// which is why the holder is a public nested class.
        /// </summary>
        public class Holder
        {
            public TrueFalse Flag { get; set; }
        }
    }
}
