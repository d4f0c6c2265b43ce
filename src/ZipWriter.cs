using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace PrintReceiver
{
	/// <summary>
	/// Writes the .ppg layout, little-endian: a 3-byte super header (entry count, method byte), then
	/// for each entry a 30-byte header (Size, CompressedSize, CRC, DosTime, NameLength), its UTF-16
	/// name and its compressed data.
	/// </summary>
	public class ZipWriter
	{
		private System.IO.Stream        baseStream;
		private byte                    method;

		public ZipWriter(Stream stream)
		{
			baseStream = stream;
		}

		public byte Method
		{
			get
			{
				return method;
			}
			set
			{
				method = value;
			}
		}

		public void WriteSuperHeader(short count, byte method)
		{
			baseStream.Seek(0, SeekOrigin.Begin);
			BinaryWriter writer = new BinaryWriter(baseStream);
			writer.Write(count);
			writer.Write(method);
			writer.Flush();
		}

		public void CloseHeaders(short count)
		{
			baseStream.Seek(0, SeekOrigin.Begin);
			BinaryWriter writer = new BinaryWriter(baseStream);
			writer.Write(count);
			writer.Flush();
		}

		/// <summary>
		/// Compresses fileName with Method and appends it to the archive as entry. The CRC is the MD5
		/// of the compressed bytes.
		/// </summary>
		public bool Add(ZipEntry entry, string fileName)
		{
			byte[] data;
			try
			{
				data = File.ReadAllBytes(fileName);
				entry.DateTime = File.GetLastWriteTime(fileName);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				ZipConstants.ShowError("Cannot read the file " + fileName);
				return false;
			}
			entry.Size = data.Length;

			MemoryStream packed = new MemoryStream();
			using (Stream zip = method == ZipConstants.GZIP
				? (Stream)new GZipStream(packed, CompressionMode.Compress, true)
				: new DeflateStream(packed, CompressionMode.Compress, true))
			{
				zip.Write(data, 0, data.Length);
			}
			byte[] compressed = packed.ToArray();
			entry.CompressedSize = compressed.Length;
			using (MD5 md5 = MD5.Create())
			{
				entry.SetCrc(md5.ComputeHash(compressed));
			}

			baseStream.Seek(0, SeekOrigin.End);
			BinaryWriter writer = new BinaryWriter(baseStream);
			writer.Write(entry.Size);
			writer.Write(entry.CompressedSize);
			writer.Write(entry.GetCrc());
			writer.Write(entry.DosTime);
			writer.Write(entry.NameLength);
			writer.Write(Encoding.Unicode.GetBytes(entry.Name));
			writer.Write(compressed);
			writer.Flush();
			return true;
		}

		/// <summary>
		/// Cuts the entry whose header starts at offset out of the archive; what follows moves down.
		/// </summary>
		public bool Remove(long offset, ZipEntry entry)
		{
			try
			{
				long length = 30 + entry.NameLength + entry.CompressedSize;
				byte[] rest = new byte[baseStream.Length - offset - length];
				baseStream.Seek(offset + length, SeekOrigin.Begin);
				baseStream.Read(rest, 0, rest.Length);
				baseStream.Seek(offset, SeekOrigin.Begin);
				baseStream.Write(rest, 0, rest.Length);
				baseStream.SetLength(offset + rest.Length);
				return true;
			}
			catch (IOException)
			{
				ZipConstants.ShowError("Cannot remove " + entry.Name);
				return false;
			}
		}
	}
}
