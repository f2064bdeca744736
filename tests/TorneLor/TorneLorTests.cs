/*
 * Unit tests for the TorneLor utilities: property files, wildcard matchers, a success/failure bit
 * mask, file listing and deletion, plain and zipped row files, zip extraction, gzip text encoding
 * and date helpers. TempFolder gives each test its own temporary directory, removed when the test
 * disposes it, and is also used by the transport tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using TorneLor.io;
using TorneLor.matcher;
using TorneLor.propertie;
using TorneLor.utility;
using TorneLor.zip;
using Xunit;

namespace Tests.TorneLor
{
	public sealed class TempFolder : IDisposable
	{
		/// <summary>
		/// A GUID in the name keeps each instance's directory apart from concurrent tests.
		/// </summary>
		public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fido-test-" + Guid.NewGuid().ToString("N"));

		public TempFolder() { Directory.CreateDirectory(Path); }

		public string File(string name, string text = null)
		{
			string path = System.IO.Path.Combine(Path, name);
			// With text null only the path is built and no file is created, as the unzip test
			// relies on for its archive path.
			if (text != null) System.IO.File.WriteAllText(path, text);
			return path;
		}

		/// <summary>
		/// An IOException during cleanup is ignored so a file still in use does not fail a passed
		/// test; other exceptions propagate.
		/// </summary>
		public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
	}

	public class PropertiesTests
	{
		[Fact]
		public void FilePropertiesReadsKeysListsAndDefaults()
		{
			using var dir = new TempFolder();
			// The comment line is skipped, and the List value splits on both comma and semicolon
			// with surrounding spaces dropped.
			var props = new FileProperties(dir.File("a.properties", "# comment\nName=Fido\nPort=40003\nList=a, b;c\nFlag=true\n"), false);
			Assert.True(props.execute());
			Assert.Equal("Fido", props.getStringKey("Name", null));
			Assert.Equal(40003, props.getIntegerKey("Port", 1));
			Assert.Equal(new[] { "a", "b", "c" }, props.getStringArrayKey("List"));
			Assert.True(props.getBooleanKey("Flag", false));
			Assert.Equal(7, props.getIntegerKey("Missing", 7));
			Assert.Null(props.getStringKey("Missing", null));
		}

		[Fact]
		public void BlockFilePropertiesSplitsBlocksAtIdentifiers()
		{
			using var dir = new TempFolder();
			// Blank and comment lines are skipped, a value may itself contain '=', and a repeated
			// identifier A comes back as "A_0" alongside the first "A".
			var blocks = new BlockFileProperties(dir.File("b.properties",
				"Gateway.Identifier=A\nGateway.Port=1\n\n# x\nGateway.Identifier=B\nGateway.Port=2\nGateway.Url=a=b\nGateway.Identifier=A\n"), false);
			Assert.True(blocks.execute());
			Assert.Equal(new[] { "A", "A_0", "B" }, blocks.Identifiers.OrderBy(s => s).ToArray());
		}
	}

	public class MatcherAndMaskTests
	{
		[Fact]
		public void StringMatcherHandlesJolliesAndCase()
		{
			// The boolean selects case-insensitive matching: true matches "IDENTIFIER" against
			// "Identifier", false does not.
			Assert.True(new StringMatcher("*.Identifier").match("Gateway.IDENTIFIER", true));
			Assert.False(new StringMatcher("*.Identifier").match("Gateway.IDENTIFIER", false));
			Assert.True(new StringMatcher("log?.txt").match("log1.txt", false));
			Assert.False(new StringMatcher("log?.txt").match("log12.txt", false));
			var array = new ArrayStringMatcher("*.hex", "*.zip");
			Assert.True(array.match("fw.zip", false));
			// MatchIndex is the position of the pattern that matched, here "*.zip" at index 1.
			Assert.Equal(1, array.MatchIndex);
			Assert.False(array.match("fw.txt", false));
			Assert.Equal(new[] { "*.hex", "*.zip" }, array.ListMatchers);
		}

		[Fact]
		public void BitMaskKeepsSuccessAndFailureApart()
		{
			var mask = new BitMask();
			// Setting 0x05 as success and then 0x04 as failure moves bit 0x04 from success to
			// failure, leaving 0x01 and 0x04.
			mask.setMaskState(0x05, true);
			mask.setMaskState(0x04, false);
			Assert.Equal(0x01, mask.SuccessMask);
			Assert.Equal(0x04, mask.FailureMask);
			// 37 is binary 100101, bits 0, 2 and 5, listed 1-based as "1,3,6"; a mask with no bits
			// gives null.
			Assert.Equal("1,3,6", BitMask.getBitText(37));
			Assert.Null(BitMask.getBitText(0));
		}
	}

	public class FileTests
	{
		[Fact]
		public void AFileListsFiltersAndDeletes()
		{
			using var dir = new TempFolder();
			dir.File("one.hex", "1");
			dir.File("two.txt", "2");
			var folder = new AFile(dir.Path);
			Assert.True(new AFile(folder, "sub").mkdir());
			// The subfolder is listed too; names are sorted because listing order is not part of
			// the expectation.
			Assert.Equal(new[] { "one.hex", "sub", "two.txt" }, folder.listFiles().Select(f => f.Name).OrderBy(n => n).ToArray());
			Assert.Single(folder.listFiles(new HexFilter()));
			Assert.True(new AFile(folder, "one.hex").delete());
			Assert.False(File.Exists(Path.Combine(dir.Path, "one.hex")));
			Assert.True(new AFile(folder, "sub").delete());
			Assert.False(new AFile(folder, "sub").exists());
		}

		private class HexFilter : AFilenameFilter
		{
			public bool accept(AFile dir, string name) => name.EndsWith(".hex");
		}

		[Fact]
		public void WriterAndReaderRoundTripPlainAndZipped()
		{
			using var dir = new TempFolder();
			foreach (string name in new[] { "rows.txt", "rows.zip" })
			{
				// The file starts with longer content, so the read back shows the writer replaces
				// it instead of leaving a tail.
				string path = dir.File(name, "an older and longer content that must go away\n\n\n");
				var writer = new FileWriter(path, new List<object> { "first", 2, "third" }, false, name.EndsWith(".zip"));
				writer.execute();
				Assert.False(writer.ErrorOnLastResult);
				var reader = new FileReader(path, null, null, null, name.EndsWith(".zip"));
				reader.execute();
				// The integer 2 is read back as the string "2": rows come back as text.
				Assert.Equal(new object[] { "first", "2", "third" }, reader.ListRows.Cast<object>().ToArray());
			}
			// With no local file the rows come from the address; one that cannot be read is an error.
			var unreachable = new FileReader(null, "http://127.0.0.1:" + Tests.Protocol.Net.FreePort() + "/rows.txt", null, null);
			unreachable.execute();
			Assert.True(unreachable.ErrorOnLastResult);
		}

		[Fact]
		public void UnzipperExtractsToFolderAndInPlace()
		{
			using var dir = new TempFolder();
			string zip = dir.File("fw.zip");
			new FileWriter(zip, new List<object> { "line" }, false, true).execute();
			string target = Path.Combine(dir.Path, "out");
			Directory.CreateDirectory(target);
			new ZipUnzipper().Extract(zip, target);
			// The archive written for "fw.zip" holds an entry named "fw" whose text ends with the
			// writer's newline.
			Assert.Equal("line\n", File.ReadAllText(Path.Combine(target, "fw")));
			// Extracting onto the archive's own path replaces the archive with its single entry's
			// content.
			new ZipUnzipper().Extract(zip, zip);
			Assert.Equal("line\n", File.ReadAllText(zip));
		}

		[Fact]
		public void TextZipperEncodesToGzipBase64()
		{
			// The text repeats, so its gzip form stays shorter even after Base64 encoding.
			string text = "#ACTION\r\n" + string.Concat(Enumerable.Repeat("POINT=12;", 50));
			string encoded = TextZipper.encode(text);
			Assert.True(encoded.Length < text.Length);
			using var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(encoded)), CompressionMode.Decompress);
			Assert.Equal(text, new StreamReader(gzip, Encoding.UTF8).ReadToEnd());
		}
	}

	public class DateTests
	{
		[Fact]
		public void DateArithmeticAndReverseFormats()
		{
			var date = new DateTime(2024, 3, 5, 23, 30, 0);
			// 23:30 plus 45 minutes crosses midnight into the next day.
			Assert.Equal(new DateTime(2024, 3, 6, 0, 15, 0), date.addDate(DateUtility.CALENDAR.MINUTE, 45));
			// Five days before 5 March 2024 is 29 February, since 2024 is a leap year.
			Assert.Equal(new DateTime(2024, 2, 29, 23, 30, 0), DateUtility.addTime(date, DateUtility.CALENDAR.DAY, -5));
			// 45 minutes later falls on the next calendar date, so the day difference is 1.
			Assert.Equal(1, DateUtility.dayDiff(date, date.AddMinutes(45)));
			Assert.Equal(-90, DateUtility.secondDiff(date, date.AddSeconds(-90)));
			Assert.Equal("20240305233000", DateUtility.formatReverseDateTime(date));
			Assert.Equal(date, DateUtility.parseReverseShortDateTime(DateUtility.formatReverseShortDateTime(date)));
			Assert.Null(DateUtility.formatReverseDateTime(null));
		}
	}
}
