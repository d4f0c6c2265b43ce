using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

namespace PrintReceiver
{
	/// <summary>
	/// Reads the .ppg layout that ZipWriter writes, and extracts its entries under
	/// path + "\" + archive name.
	/// </summary>
	public class ZipReader
	{
		private System.IO.Stream        baseStream;
		private string                  zipName;
		private byte                    method;

		/// <param name="name"> "\" followed by the archive's name without extension. </param>
		public ZipReader(Stream stream, string name)
		{
			baseStream = stream;
			zipName    = name;
		}

		public byte Method
		{
			get
			{
				return method;
			}
		}

		/// <summary>
		/// Reads the super header and every entry's header and name. A method byte that is neither
		/// DEFLATE nor GZIP marks a corrupted file.
		/// </summary>
		public List<ZipEntry> GetAllEntries()
		{
			baseStream.Seek(0, SeekOrigin.Begin);
			BinaryReader reader = new BinaryReader(baseStream);
			short count = reader.ReadInt16();
			method = reader.ReadByte();
			if (method != ZipConstants.DEFLATE && method != ZipConstants.GZIP)
				throw new ArgumentOutOfRangeException("method");

			List<ZipEntry> entries = new List<ZipEntry>();
			for (int i = 0; i < count; i++)
			{
				int size           = reader.ReadInt32();
				int compressedSize = reader.ReadInt32();
				byte[] crc         = reader.ReadBytes(16);
				int dosTime        = reader.ReadInt32();
				short nameLength   = reader.ReadInt16();
				ZipEntry entry = new ZipEntry(Encoding.Unicode.GetString(reader.ReadBytes(nameLength)));
				entry.Size           = size;
				entry.CompressedSize = compressedSize;
				entry.SetCrc(crc);
				entry.DosTime        = dosTime;
				baseStream.Seek(compressedSize, SeekOrigin.Current);
				entries.Add(entry);
			}
			return entries;
		}

		/// <summary>
		/// Extracts the entry whose header starts at offset, unless its data no longer match its CRC.
		/// </summary>
		public void Extract(ZipEntry entry, long offset, string path)
		{
			baseStream.Seek(offset + 30 + entry.NameLength, SeekOrigin.Begin);
			byte[] compressed = new BinaryReader(baseStream).ReadBytes(entry.CompressedSize);
			using (MD5 md5 = MD5.Create())
			{
				if (!md5.ComputeHash(compressed).SequenceEqual(entry.GetCrc()))
				{
					ZipConstants.ShowError("CRC error in " + entry.Name);
					return;
				}
			}

			string fileName = path + zipName + @"\" + entry.Name;
			Directory.CreateDirectory(fileName.Substring(0, fileName.LastIndexOf('\\')));
			using (FileStream output = new FileStream(fileName, FileMode.Create))
			using (Stream zip = method == ZipConstants.GZIP
				? (Stream)new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress)
				: new DeflateStream(new MemoryStream(compressed), CompressionMode.Decompress))
			{
				zip.CopyTo(output);
			}
		}

		public void ExtractAll(List<ZipEntry> entries, string path)
		{
			long offset = 3;
			foreach (ZipEntry entry in entries)
			{
				Extract(entry, offset, path);
				offset = offset + 30 + entry.NameLength + entry.CompressedSize;
			}
		}
	}
}
