/*
 * Tests for the shared utility library: symmetric encryption with each provider, password-derived
 * keys, config token substitution, string and array helpers, the file logger, exception detail
 * text and the custom array types. LoggerFile and ReadShared serve the logging tests. The first
 * points the Logger singleton at a file under test-logs. The second reads that file back while the
 * logger may still hold it open. A logging test must call LoggerFile before it logs anything,
 * because the file name is set on the shared singleton.
 */
using System;
using System.Collections;
using System.IO;
using CymeTor.Common.Exception;
using CymeTor.Common.Util;
using Ojb.Net.Core.Logging;
using Xunit;

namespace Tests
{
    public class CommonUtilTests
    {
        /// <summary>The Logger singleton writes to a file of the tests' own.</summary>
        public static string LoggerFile()
        {
            // GetFullPath resolves against the current directory, so the log lands under the test
            // run's working folder; CreateDirectory does nothing when the folder already exists.
            string file = Path.GetFullPath("test-logs/logger.log");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The name is set on the singleton, so every later logMessage in the process, from any
            // test, goes to this file.
            Logger.getInstance().LogFileName = file;
            return file;
        }

        /// <summary>
        /// Opens with FileShare.ReadWrite so the read can share the file with a handle the logger
        /// keeps open for writing; a read that allows only other readers would fail in that case.
        /// </summary>
        public static string ReadShared(string file)
        {
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Runs once per provider; each run needs a non-plaintext ciphertext and an exact round
        /// trip.
        /// </summary>
        [Theory]
        [InlineData(Encryption.Provider.DES)]
        [InlineData(Encryption.Provider.DES3)]
        [InlineData(Encryption.Provider.RC2)]
        [InlineData(Encryption.Provider.RIJNDAEL)]
        public void EncryptionRoundTripsWithEachProvider(Encryption.Provider provider)
        {
            Encryption encryption = new Encryption(provider);
            string secret = encryption.Encrypt("update payload", "a key of some length");
            Assert.NotEqual("update payload", secret);
            // A fresh instance decrypts, so the result may depend only on provider, key and
            // ciphertext, not on state left in the encrypting object.
            Assert.Equal("update payload", new Encryption(provider).Decrypt(secret, "a key of some length"));
            // Non-ASCII text and a shorter key must also survive a round trip, so the
            // text-to-bytes step has to carry characters such as ü and ë.
            Assert.Equal("Grüße, Zoë", encryption.Decrypt(encryption.Encrypt("Grüße, Zoë", "a key"), "a key"));
        }

        [Theory]
        [InlineData(Encryption.Provider.RC2, "0123456789")]
        [InlineData(Encryption.Provider.RIJNDAEL, "0123456789abcdef0123456789abcdef")]
        public void EveryCharacterOfALegalSizeKeyCounts(Encryption.Provider provider, string key)
        {
            // Only the last key character is changed for decryption, so the test fails if any part
            // of the key, the last character included, is ignored.
            string secret = new Encryption(provider).Encrypt("update payload", key);
            string decrypted = null;
            // A wrong key may either throw CryptographicException or decrypt to other text; both
            // pass, and in the throwing case decrypted stays null.
            try
            {
                decrypted = new Encryption(provider).Decrypt(secret, key.Substring(0, key.Length - 1) + "!");
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
            }
            Assert.NotEqual("update payload", decrypted);
        }

        [Fact]
        public void PasswordDerivedKeysDependOnPasswordAndSalt()
        {
            // The requested length sets the byte count: asking for 16 must give 16 bytes.
            Assert.Equal(16, Encryption.GetBytesBasedOnPassword("pw", "salt1234", 16).Length);
            // Derivation must be repeatable for the same password and salt, and change when only
            // the salt changes.
            Assert.Equal(Encryption.GetBase64StringBasedOnPassword("pw", "salt1234", 8), Encryption.GetBase64StringBasedOnPassword("pw", "salt1234", 8));
            Assert.NotEqual(Encryption.GetBase64StringBasedOnPassword("pw", "salt1234", 8), Encryption.GetBase64StringBasedOnPassword("pw", "other123", 8));
        }

        [Fact]
        public void ConfigReplacesTokensFromAppSettings()
        {
            // The stored value "Hello {Name}, from {Place}" comes back with {Name} filled as World
            // and {Place} as an empty string.
            Assert.Equal("Hello World, from ", Config.GetConfigSetting("Greeting"));
            Assert.Equal("Hello {Name}, from {Place}", Config.GetConfigSettingsNoSubstitution("Greeting"));
            // A token with no matching setting is removed entirely, so "a-{NoSuchToken}b" becomes
            // "a-b".
            Assert.Equal("a-b", Config.ReplaceConfigTokens("a-{NoSuchToken}b"));
            Assert.Contains("Greeting", Config.GetConfigAppSettings());
        }

        [Fact]
        public void HelpersSplitWithAndWithoutTheSeparator()
        {
            // In the first call the outer spaces are dropped along with the separators; in the
            // second the separators are kept, each at the start of the piece that follows it.
            Assert.Equal(new[] { "a", "b", "c" }, Helpers.convertStringToStringArray(" a,b,c ", ',', true, false));
            Assert.Equal(new[] { "a", ",b", ",c" }, Helpers.convertStringToStringArray("a,b,c", ',', false, true));

            string file = Path.GetTempFileName();
            File.WriteAllText(file, "one\ntwo\n");
            Assert.Equal(new[] { "one", "two" }, Helpers.convertTextFileToLines(file));
            // Opening the file with FileShare.None succeeds only if convertTextFileToLines has
            // released its own handle.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        [Fact]
        public void HelpersReadTheNumbersTheStringsHold()
        {
            // Surrounding spaces are trimmed before parsing, and negative numbers such as "-5"
            // parse as well.
            Assert.Equal(new[] { 1, 2, 3 }, Helpers.convertStringToIntArray(" 1,2,3 ", ',', true));
            Assert.Equal(new[] { 40, -5 }, Helpers.convertStringArrayToIntArray(new[] { "40", "-5" }));
        }

        [Fact]
        public void HelpersSegmentAndPairDownArrays()
        {
            // With arguments 2 and 3 over 10, 20, 30, 40 the segment is 20 and 30, the second and
            // third values.
            IntArray segment = Helpers.segmentIntArray(new IntArray(new[] { 10, 20, 30, 40 }), 2, 3);
            Assert.Equal(new[] { 20, 30 }, segment.getValues());

            Hashtable map = new Hashtable();
            // Values listed in the last argument, here 0, are dropped, leaving 1, 3, 5; the map is
            // expected to hold 0, 1 and 2 under keys 0, 1 and 2.
            Assert.Equal(new[] { 1, 3, 5 }, Helpers.pairDownIntArrayToMap(new[] { 1, 0, 3, 0, 5 }, ref map, new[] { 0 }));
            Assert.Equal(0, map[0]);
            Assert.Equal(1, map[1]);
            Assert.Equal(2, map[2]);
        }

        [Fact]
        public void HelpersCountCharacters()
        {
            string[] words = { "ab", "cde", "f" };
            // Characters in words 1 through 2 are "cde" plus "f", 3 + 1 = 4; the start of word 2
            // is after "ab" and "cde", 2 + 3 = 5.
            Assert.Equal(4, Helpers.calculateCharacterCount(1, 2, words));
            Assert.Equal(5, Helpers.calculateStartPosition(2, words));
            Assert.True(Helpers.isOdd(3));
            Assert.True(Helpers.isEven(4));
        }

        [Fact]
        public void LoggerWritesToItsFile()
        {
            string file = LoggerFile();
            // With true the line reaches the file as "|component|" followed by the message; with
            // false on the next call nothing is written to it.
            Logger.getInstance().logMessage("logger test line", "component", true);
            Logger.getInstance().logMessage("not to the file", false);
            string text = ReadShared(file);
            Assert.Contains("|component|logger test line", text);
            Assert.DoesNotContain("not to the file", text);
        }

        [Fact]
        public void ExceptionDetailHoldsTheInnerExceptions()
        {
            Exception ex = new InvalidOperationException("outer", new ArgumentException("middle", new Exception("inner")));
            string detail = ExceptionHandler.getExceptionDetail(ex);
            Assert.Contains("outer", detail);
            // Both the middle and innermost messages must follow a dashed header and CRLF, so the
            // detail has to walk the whole inner chain, not one level.
            Assert.Contains("Inner exception -----------------\r\nmiddle", detail);
            Assert.Contains("Inner exception -----------------\r\ninner", detail);
        }

        [Fact]
        public void LoggedSystemExceptionLogsWhenBuilt()
        {
            string file = LoggerFile();
            // Constructing the exception is enough to log it; it is never thrown, and its inner
            // exception's message is written as well.
            new LoggedSystemException("logged at construction", new Exception("its cause"));
            string text = ReadShared(file);
            Assert.Contains("logged at construction", text);
            Assert.Contains("its cause", text);
        }

        /// <summary>
        /// Answers WARN for any logger name, which sets the threshold the test checks against.
        /// </summary>
        private class LevelConfiguration : ILoggingConfiguration
        {
            public string GetLogLevel(string loggerName) { return "WARN"; }
        }

        [Fact]
        public void GaltarexLoggerWritesAtAndAboveItsLevel()
        {
            // Old output is removed so earlier runs cannot satisfy the asserts; the directory is
            // created first because File.Delete needs an existing folder but ignores a missing
            // file.
            Directory.CreateDirectory("test-logs");
            File.Delete("test-logs/galtarex.log");
            GaltarexLoggerImpl logger = new GaltarexLoggerImpl("mapper");
            logger.Configure(new LevelConfiguration());
            // Below WARN, so it must not appear; warn and fatal, at and above the level, must.
            logger.info("below the level");
            logger.warn("at the level");
            logger.fatal("above the level", new Exception("the cause"));
            string text = File.ReadAllText("test-logs/galtarex.log");
            Assert.DoesNotContain("below the level", text);
            // Entries carry the logger's name in brackets before the level.
            Assert.Contains("[mapper] WARN: ", text);
            Assert.Contains("above the level", text);
            Assert.Contains("the cause", text);
        }

        /// <summary>
        /// An empty subclass that gives the test an instance with ArrayListCommon's members.
        /// </summary>
        private class Names : ArrayListCommon
        {
        }

        [Fact]
        public void ArraysIndexTheirOwnWay()
        {
            // IntArray is indexed from one: [1] returns 7, the first value.
            Assert.Equal(7, new IntArray(new[] { 7, 8 })[1]);

            // Vector(2) takes indexes -2 through 2, five slots in all, which is why length()
            // returns 5.
            Vector v = new Vector(2);
            v[-2] = 5;
            v[2] = 9;
            // The clone keeps both the stored values and the negative index range.
            Assert.Equal(5, v.clone()[-2]);
            Assert.Equal(9, v[2]);
            Assert.Equal(5, v.length());

            Names names = new Names();
            // first is null on an empty list and tracks the earliest Add afterwards.
            Assert.Null(names.first);
            names.Add("x");
            names.Add("y");
            Assert.Equal("x", names.first);
            Assert.Equal("y", names.last);
            // ToString joins the items with CRLF.
            Assert.Equal("x\r\ny", names.ToString());
        }
    }
}
