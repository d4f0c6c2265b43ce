/*
 * Reads and writes a packed archive through one file stream shared by a ZipReader and a ZipWriter,
 * with an in-memory list of entries loaded when the archive is opened. Entries sit back to back
 * from byte 3, each taking 30 bytes plus its name length plus its compressed size, and every
 * offset here is summed by that rule. Add and Remove change the file through the writer, then
 * update the list and rewrite the entry count with CloseHeaders.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;

namespace PrintReceiver
{
    public class ZipFile: IDisposable
    {
		private List<ZipEntry>	        zipEntries;
		private ZipReader       	    thisReader;
		private ZipWriter              	thisWriter;
		private System.IO.Stream        baseStream;
		private string                  zipName;

        public ZipFile(string name, byte method, FileMode mode)
        {
            try
            {
                zipName         = name;
                baseStream      = new System.IO.FileStream(zipName, mode);
                thisWriter      = new ZipWriter(baseStream);
                thisWriter.Method = method;
                // The header is written before the reader scans the stream for entries; on an IO
                // error the stream is closed and the exception rethrown.
                thisWriter.WriteSuperHeader(0x0000, method);
				
                thisReader      = new ZipReader  (baseStream, @"\" + Path.GetFileNameWithoutExtension(zipName));
                zipEntries      = thisReader.GetAllEntries();
            }
            catch (System.IO.IOException)
            {
                ZipConstants.ShowError("An IO error has occured");
                Close();
                throw;
            }
        }

		public ZipFile(string name)
		{
			try
			{
				zipName         = name;
				baseStream      = new System.IO.FileStream(zipName,FileMode.Open,FileAccess.Read);
				thisWriter      = new ZipWriter(baseStream);

                thisReader      = new ZipReader  (baseStream, @"\" + Path.GetFileNameWithoutExtension(zipName));
                zipEntries      = thisReader.GetAllEntries();
				// The writer takes its compression method from the one the reader found in the
				// opened file.
				thisWriter.Method = thisReader.Method;
			}
			catch (System.IO.IOException)
			{
                ZipConstants.ShowError("Error opening the file");
                Close();
                throw;
			}
            catch (System.ArgumentOutOfRangeException)
            {
                ZipConstants.ShowError("Trying to read a corrupted ppg file");
                Close();
                throw;
            }
		}

		/// <summary>
		/// Index is one-based: 1 gives 3, and 2 gives 3 + 30 + first name length + first compressed
		/// size; an index past Count gives -1.
		/// </summary>
		private long GetOffset(int index)
		{
			if(index > zipEntries.Count)
				return -1;

			int offset = 3;
			for(int i = 0;i<index-1; i++)
			{
				ZipEntry entry = zipEntries[i];
				offset = offset + 30 + entry.NameLength + entry.CompressedSize;
			}
			return offset;
		}
		
        public void Add(string fileName, string relFileName)
		{
			CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
			// Refuses to pack the archive into itself, comparing paths case-insensitively under
			// the current UI culture.
			if(fileName.ToLower(ci).Equals(zipName.ToLower(ci)))
			{
                ZipConstants.ShowError("エクスポート作成中にエラーが発生しました。");
				return;
			}
			
            ZipEntry entry = new ZipEntry(relFileName);
			if(thisWriter.Add(entry,fileName))
			{
				zipEntries.Add(entry);
				thisWriter.CloseHeaders((short)zipEntries.Count);
			}
		}

		public void Extract(int index, string path)
		{
			if (index < 0 || index >= zipEntries.Count)
			{
                ZipConstants.ShowError("Argument out of rangeexception");
				return;
			}
			// index+1 turns the zero-based position into the one-based form GetOffset expects, so
			// the result is the start of this entry.
			thisReader.Extract(zipEntries[index],GetOffset(index+1),path);
		}

		public void ExtractAll(string path)
		{
			thisReader.ExtractAll(zipEntries,path);
		}

		public void Close()
		{
			if(baseStream!=null)
				baseStream.Close();
			// Clearing the field makes a second Close or Dispose do nothing.
			baseStream = null;
		}

		public List<ZipEntry> Entries
		{
			get
			{
				return zipEntries;
			}
		}

		public byte CompressionMethod()
		{
			return thisWriter.Method;
		}

		public int CheckFileExists(string fileName)
		{
			CultureInfo ci= System.Threading.Thread.CurrentThread.CurrentUICulture;
			
			int i=-1;
			foreach(ZipEntry entry in zipEntries)
			{
				i++;
				if(entry.Name.ToLower(ci).Equals(fileName.ToLower(ci)))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Moves every byte after the entry down over it, reading the whole tail into memory first,
		/// then shortens the stream by the entry's length.
		/// </summary>
		private void DeleteEntryFromFile(int index)
		{
			long offset = 3;
			for(int i = 0;i<index;i++)
			{
				offset = offset + 30 + zipEntries[i].NameLength + zipEntries[i].CompressedSize;
			}
			ZipEntry entry = zipEntries[index];
			long length    = 30 + entry.NameLength + entry.CompressedSize;
			baseStream.Seek(offset+length,SeekOrigin.Begin);
			long count     = baseStream.Length - length - offset;
			byte[] buf     = new byte[count];
			baseStream.Read(buf,0, (int)count);
			baseStream.Seek(offset,SeekOrigin.Begin); 
			baseStream.Write(buf,0,(int)count);
			baseStream.SetLength(baseStream.Length-length);
		}

		public void Remove(int index)
		{
			long offset = 3;
			for(int i = 0;i<index;i++)
			{
				offset = offset + 30 + zipEntries[i].NameLength + zipEntries[i].CompressedSize;
			}
			
            bool deleted = thisWriter.Remove(offset,zipEntries[index]);
			// The entry leaves the list even when the writer reports no deletion; the stored count
			// is rewritten only when it does.
			zipEntries.RemoveAt(index);
			if(deleted)
				thisWriter.CloseHeaders((short)zipEntries.Count);
		}

        public void Dispose()
        {
            Close();
        }
	}
}
