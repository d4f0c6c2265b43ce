/*
 * Reads the verb in args[0] and runs one .ppg job through ZipFile (pack, list or extract) or runs
 * BGCustom.Convert on an image; any other verb or argument count prints the usage text. Pack
 * creates the archive with the chosen method, then handles the remaining arguments in order,
 * adding files and removing entries, and finally prints every entry.
 */
using System;
using System.IO;

namespace PrintReceiver.Example
{
	/// <summary>
	/// Runs the library's jobs by hand. Errors come from the library's own ShowError.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			string verb = args.Length > 0 ? args[0] : "";
			if (verb == "pack" && args.Length > 3)
			{
				// Any word other than gzip selects DEFLATE, so a misspelt method packs with
				// deflate instead of failing.
				byte method = args[2] == "gzip" ? ZipConstants.GZIP : ZipConstants.DEFLATE;
				using (ZipFile zip = new ZipFile(args[1], method, FileMode.Create))
				{
					for (int i = 3; i < args.Length; i++)
					{
						// A leading dash names an entry to drop: the name after the dash is looked
						// up with CheckFileExists, and that index is passed to Remove.
						if (args[i].StartsWith("-"))
							zip.Remove(zip.CheckFileExists(args[i].Substring(1)));
						else
							zip.Add(args[i], Path.GetFileName(args[i]));
					}
					PrintEntries(zip);
				}
			}
			else if (verb == "list" && args.Length == 2)
			{
				using (ZipFile zip = new ZipFile(args[1]))
				{
					Console.WriteLine("method: " + (zip.CompressionMethod() == ZipConstants.GZIP ? "gzip" : "deflate"));
					PrintEntries(zip);
				}
			}
			else if (verb == "extract" && (args.Length == 3 || args.Length == 4))
			{
				using (ZipFile zip = new ZipFile(args[1]))
				{
					// The fourth argument is the zero-based entry index that PrintEntries shows;
					// int.Parse throws on text that is not a number.
					if (args.Length == 4)
						zip.Extract(int.Parse(args[3]), args[2]);
					else
						zip.ExtractAll(args[2]);
				}
			}
			else if (verb == "bg" && args.Length == 2)
			{
				new BGCustom().Convert(args[1]);
			}
			else
			{
				Console.WriteLine("usage: pack <archive.ppg> <gzip|deflate> <file>... [-<entry name>]...");
				Console.WriteLine("       list <archive.ppg>");
				Console.WriteLine("       extract <archive.ppg> <folder> [index]");
				Console.WriteLine("       bg <image>");
			}
		}

		static void PrintEntries(ZipFile zip)
		{
			for (int i = 0; i < zip.Entries.Count; i++)
			{
				ZipEntry entry = zip.Entries[i];
				Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", i, entry.Name, entry.Size, entry.CompressedSize, entry.DateTime);
			}
		}
	}
}
