/*
 * Holds one printer's name, index and two integer support values, all set through the constructor;
 * only the index has no setter, so it stays as constructed.
 */
namespace PrintReceiver
{
	class AFPPrinterInfo
	{
           	private string m_PrinterName;
		private int m_PrinterIndex;
		private int m_PDLSupport;
		private int m_GDISupport;

		public AFPPrinterInfo(string name,int index,int PDLS,int GDIS)
		{
			this.m_PrinterName = name;
			this.m_PrinterIndex = index;
			this.m_PDLSupport = PDLS;
			this.m_GDISupport = GDIS;
		}

		public string PrinterName
		{
			get
			{
                return this.m_PrinterName;
			}
			set
			{
				this.m_PrinterName = value;
			}
		}
		
		/// <summary>
		/// Read-only, so the index is fixed once the object is built.
		/// </summary>
		public int PrinterIndex
		{
			get
			{
				return this.m_PrinterIndex;
			}
		}

		public int PDLSupport
		{
			get
			{
				return this.m_PDLSupport;
			}
			set
			{
				this.m_PDLSupport = value;
			}
		}

		public int GDISupport
		{
			get
			{
				return this.m_GDISupport;
			}
			set
			{
				this.m_GDISupport = value;
			}
		}

	}
}
