/*
 * Runs ZipFile's pack, reopen, extract, remove and error paths inside a random temporary folder
 * that the constructor creates for each test and Dispose deletes. The constructor redirects
 * standard error into a StringWriter, so the tests can compare the exact ShowError messages, one
 * per line, in the order they are raised. Pack writes three text files, adds them with b under a
 * sub folder name, and returns the archive still open for the caller to close or use.
 */
using System;
using System.IO;
using Xunit;

namespace PrintReceiver.Tests
{
	/// <summary>
	/// The .ppg jobs through ZipFile, as a caller uses it: each test packs a.txt, sub\b.txt and c.txt
	/// into docs.ppg.
	/// </summary>
	public class ZipFileTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		readonly string ppg;
		readonly StringWriter errors = new StringWriter();

		public ZipFileTests()
		{
			Directory.CreateDirectory(dir);
			ppg = Path.Combine(dir, "docs.ppg");
			Console.SetError(errors);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		ZipFile Pack(byte method)
		{
			ZipFile zip = new ZipFile(ppg, method, FileMode.Create);
			foreach (string name in new[] { "a", "b", "c" })
			{
				// The 300 x characters give the compressor repeated text, and the Guid makes each
				// file's contents differ from run to run.
				File.WriteAllText(Path.Combine(dir, name + ".txt"), name + new string('x', 300) + Guid.NewGuid());
				zip.Add(Path.Combine(dir, name + ".txt"), name == "b" ? @"sub\b.txt" : name + ".txt");
			}
			return zip;
		}

		void AssertExtracted(string output, string entry, string file)
		{
			// Extraction writes under output\docs, the archive's name without its extension, so
			// each extracted entry is compared byte for byte with its source file.
			Assert.Equal(File.ReadAllBytes(Path.Combine(dir, file)), File.ReadAllBytes(Path.Combine(dir, output, "docs", entry)));
		}

		[Theory]
		[InlineData(ZipConstants.GZIP)]
		[InlineData(ZipConstants.DEFLATE)]
		public void PackedArchiveReopensWithItsEntriesAndMethod(byte method)
		{
			Pack(method).Close();
			using (ZipFile zip = new ZipFile(ppg))
			{
				Assert.Equal(new[] { "a.txt", @"sub\b.txt", "c.txt" }, zip.Entries.ConvertAll(e => e.Name));
				Assert.Equal((int)new FileInfo(Path.Combine(dir, "c.txt")).Length, zip.Entries[2].Size);
				Assert.Equal(method, zip.CompressionMethod());
				// The lookup is expected to ignore case and return the zero-based index, or -1 for
				// an unknown name.
				Assert.Equal(1, zip.CheckFileExists(@"SUB\B.txt"));
				Assert.Equal(-1, zip.CheckFileExists("d.txt"));
			}
		}

		[Theory]
		[InlineData(ZipConstants.GZIP)]
		[InlineData(ZipConstants.DEFLATE)]
		public void ExtractWritesOneEntryAndExtractAllEveryEntry(byte method)
		{
			Pack(method).Close();
			using (ZipFile zip = new ZipFile(ppg))
			{
				zip.Extract(2, Path.Combine(dir, "one"));
				zip.ExtractAll(Path.Combine(dir, "all"));
			}
			AssertExtracted("one", "c.txt", "c.txt");
			Assert.False(File.Exists(Path.Combine(dir, "one", "docs", "a.txt")));
			AssertExtracted("all", "a.txt", "a.txt");
			AssertExtracted("all", Path.Combine("sub", "b.txt"), "b.txt");
			AssertExtracted("all", "c.txt", "c.txt");
		}

		[Fact]
		public void RemoveCutsAMiddleEntryOut()
		{
			long length;
			using (ZipFile zip = Pack(ZipConstants.DEFLATE))
			{
				ZipEntry b = zip.Entries[1];
				// The expected length after removal is the file length minus b's 30-byte header,
				// its UTF-16 name bytes and its compressed data. This is the span that
				// ZipWriter.Remove cuts out.
				length = new FileInfo(ppg).Length - 30 - b.NameLength - b.CompressedSize;
				zip.Remove(zip.CheckFileExists(@"sub\b.txt"));
			}
			Assert.Equal(length, new FileInfo(ppg).Length);
			using (ZipFile zip = new ZipFile(ppg))
			{
				Assert.Equal(new[] { "a.txt", "c.txt" }, zip.Entries.ConvertAll(e => e.Name));
				zip.Extract(1, Path.Combine(dir, "out"));
			}
			AssertExtracted("out", "c.txt", "c.txt");
		}

		[Fact]
		public void CorruptedOrMissingArchivesAndBadIndexesAreReported()
		{
			Pack(ZipConstants.GZIP).Close();
			byte[] data = File.ReadAllBytes(ppg);
			// The last byte belongs to c.txt's compressed data, so only c.txt's MD5 stops
			// matching; ZipReader skips c.txt with a CRC error while a.txt still extracts.
			data[data.Length - 1] ^= 0xFF;
			File.WriteAllBytes(ppg, data);
			using (ZipFile zip = new ZipFile(ppg))
			{
				zip.ExtractAll(Path.Combine(dir, "out"));
				zip.Extract(3, Path.Combine(dir, "out"));
				zip.Extract(-1, Path.Combine(dir, "out"));
			}
			AssertExtracted("out", "a.txt", "a.txt");
			Assert.False(File.Exists(Path.Combine(dir, "out", "docs", "c.txt")));

			// Byte 2 is the method byte that follows the two-byte count; 5 is neither DEFLATE nor
			// GZIP, so GetAllEntries throws ArgumentOutOfRangeException.
			data[2] = 5;
			File.WriteAllBytes(ppg, data);
			Assert.Throws<ArgumentOutOfRangeException>(() => new ZipFile(ppg));
			Assert.Throws<FileNotFoundException>(() => new ZipFile(Path.Combine(dir, "missing.ppg")));
			Assert.Throws<DirectoryNotFoundException>(() => new ZipFile(Path.Combine(dir, "no", "new.ppg"), ZipConstants.GZIP, FileMode.Create));
			// Expected order of the messages: the CRC error, then one out-of-range message each
			// for indexes 3 and -1, then one message for each failed open. The last empty string
			// comes from the trailing newline.
			Assert.Equal(new[] { "CRC error in c.txt", "Argument out of rangeexception", "Argument out of rangeexception",
				"Trying to read a corrupted ppg file", "Error opening the file", "An IO error has occured", "" }, errors.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
		}

		[Fact]
		public void AddRefusesTheArchiveItselfAndAMissingFile()
		{
			using (ZipFile zip = Pack(ZipConstants.DEFLATE))
			{
				long length = new FileInfo(ppg).Length;
				zip.Add(ppg, "self.ppg");
				zip.Add(Path.Combine(dir, "missing.txt"), "missing.txt");
				Assert.Equal(3, zip.Entries.Count);
				Assert.Equal(length, new FileInfo(ppg).Length);
			}
			// Adding the open archive to itself is expected to be refused with the library's
			// Japanese message, and adding a missing file with ZipWriter's read error; neither
			// adds an entry or changes the file length.
			Assert.Equal(new[] { "エクスポート作成中にエラーが発生しました。", "Cannot read the file " + Path.Combine(dir, "missing.txt"), "" },
				errors.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
		}
	}
}
