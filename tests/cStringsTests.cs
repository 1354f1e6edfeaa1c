/*
 * Fixes the edge behaviour of the cStrings extensions: clamping and out-of-range substrings, SQL
 * quoting, 1-based fields split by a separator, finding the nth separator, and splitting a name
 * into parts.
 */
using System;
using Xunit;
using FendaRex;

namespace Tests
{
    public class cStringsTests
    {
        [Fact]
        public void Substrings()
        {
            Assert.Equal("Hel", "Hello".sysLeft(3));
            // sysLeft clamps a count past the end to the whole string. sysMiddle(3, 5) instead
            // gives "" because 3 + 5 runs past the five characters.
            Assert.Equal("Hello", "Hello".sysLeft(9));
            Assert.Equal("llo", "Hello".sysRight(3));
            Assert.Equal("", "Hello".sysRight(0));
            Assert.Equal("ell", "Hello".sysMiddle(1, 3));
            Assert.Equal("", "Hello".sysMiddle(3, 5));
            // The start index is zero-based: index 2 of "Hello" is the first 'l'. A start past the
            // end gives "".
            Assert.Equal("llo", "Hello".sysMiddle(2));
            Assert.Equal("", "Hello".sysMiddle(6));
            // A negative count throws instead of giving "".
            Assert.Throws<ArgumentOutOfRangeException>(() => "Hello".sysLeft(-1));
        }

        [Fact]
        public void SqlQuoting()
        {
            Assert.Equal("'O''Neil'", "O'Neil".sysDuplicateSingleQuote().sysQuotedStr());
        }

        [Fact]
        public void SeparatedFields()
        {
            Assert.Equal("b", "a;b;c".sysExtractString(2, ';'));
            // Fields are numbered from 1, and a field past the last one gives "".
            Assert.Equal("", "a;b;c".sysExtractString(4, ';'));
            Assert.Equal("c", "a||b||c".sysExtractString(3, "||"));
            Assert.Equal("a||b||X", "a||b||c".sysSetString(3, "||", "X"));
            Assert.Equal("a||X||c", "a||b||c".sysSetString(2, "||", "X"));
            // Setting field 4 of a two-field string pads it with an empty third field: "a;b"
            // becomes "a;b;;X".
            Assert.Equal("a;b;;X", "a;b".sysSetString(4, ";", "X"));
            // Returns the zero-based index of the nth separator: the second comma is at 3 in
            // "a,b,c,d" and at 2 in ",a,b", and there is none (-1) in "a,b".
            Assert.Equal(3, "a,b,c,d".sysIndexOfNth(",", 2));
            Assert.Equal(2, ",a,b".sysIndexOfNth(",", 2));
            Assert.Equal(-1, "a,b".sysIndexOfNth(",", 2));
            Assert.Equal(2, "a||b||c".sysStringCount("||"));
        }

        [Fact]
        public void DecomposeName()
        {
            string sFirstName, sMiddleName, sLastName;

            cStrings.sysDecomposeName("Jo John Smith", out sFirstName, out sMiddleName, out sLastName);
            Assert.Equal(new[] { "Jo", "John", "Smith" }, new[] { sFirstName, sMiddleName, sLastName });
            cStrings.sysDecomposeName("O'Hara", out sFirstName, out sMiddleName, out sLastName);
            // A single word fills only the last name, and the apostrophe is dropped.
            Assert.Equal(new[] { "", "", "OHara" }, new[] { sFirstName, sMiddleName, sLastName });
        }
    }
}
