using System;
using System.Text;

namespace PrintReceiver
{
  /// <summary>
  /// This class provides support for the entries in a zip file.
  /// </summary>
  public class ZipEntry
  {
    /// <summary>
    /// This constructor will store all the arguments passed into the fields of
    /// this entry object.
    /// </summary>
    /// <param name="name"> The name of the entry. </param>
    public ZipEntry(string name)
    {
      if(name==null)
        throw new ArgumentNullException();
      // Set before Name, so a new entry starts with the current local time packed into dosTime.
      DateTime = DateTime.Now;
      Name = name;
      this.size=0;
      this.compressedSize=0;
      // The checksum buffer is fixed at 16 bytes, and SetCrc accepts only arrays of that length.
      this.crc=new byte[16];
    }

    /// <summary>
    /// All methods/properties below this line are given without doc.
    /// They don't need more documentation.
    /// </summary>
    int size;
    int compressedSize;
    int dosTime;
    short nameLength;
    byte[] crc;
    string name;

    public int DosTime
    {
      get {
        return dosTime;
      }
      set {
        dosTime = value;
      }
    }

    public short NameLength
    {
      get {
        return nameLength;
      }
      set {
        if(value>System.Int16.MaxValue)
          throw new ArgumentOutOfRangeException();
        nameLength = value;
      }
    }

    public DateTime DateTime
    {

      // Unpacks the DOS date/time bit fields. Seconds are stored halved, so the value has 2-second
      // resolution.
      get {
        int Seconds  = 2*(dosTime & 0x1F);
        int Minute   =  (dosTime >> 5) & 0x3F;
        int Hour     =  (dosTime >> 11) & 0x1F;
        int Day      =  (dosTime >> 16) & 0x1F;
        int Month    =  (dosTime >> 21) & 0xF;
        // The 7-bit year field counts from 1980, so it covers 1980 to 2107.
        int Year     =  ((dosTime >> 25) & 0x7F)+1980;
        return new DateTime(Year,Month,Day,Hour,Minute,Seconds);
      }
      // Packs the DOS layout. For example, 14:30:11 gives (14<<11)+(30<<5)+(11>>1=5), and reading
      // it back returns 14:30:10.
      set {
        DosTime = 
          (((value.Year-1980)&0x7F)<<25)+
          ((value.Month)<<21)+
          ((value.Day)<<16)+
          ((value.Hour)<<11)+
          ((value.Minute)<<5)+
          ((value.Second)>>1);
      }
    }

    public string Name
    {
      get {
        return name;
      }
      set {
        if(value == null || value.Length>System.UInt16.MaxValue)
          throw new ArgumentOutOfRangeException();
        // An empty string is ignored and leaves the current name and length unchanged.
        if(value == String.Empty) return;
        name = value;
        // Stored as the UTF-16 byte count, two bytes per char, so "abc" gives 6.
        nameLength = (short) Encoding.Unicode.GetBytes(name).Length;
      }
    }

    public int Size
    {
      get {
        return size;
      }
      set {
        if(value>System.UInt32.MaxValue)
          throw new ArgumentOutOfRangeException();
        this.size = value;
      }
    }

    public int CompressedSize
    {
      get {
        return compressedSize;
      }
      set {
        if(value>System.Int32.MaxValue)
          throw new ArgumentOutOfRangeException();
        this.compressedSize = value;
      }
    }

    public byte[] GetCrc()
    {
      return crc;
    }

    /// <summary>
    /// Keeps the caller's array itself, so later changes to it show through GetCrc.
    /// </summary>
    public void SetCrc(byte[] value)
    {
      if(value.Length!=crc.Length)
        throw new ArgumentOutOfRangeException();
      crc = value;
    }

  }
}
