/*
 * Holds a file path with its width, height, orientation and visibility; a new instance starts
 * hidden, zero-sized and not landscape, and callers fill in the size through the setters.
 */
namespace PrintReceiver
{
    internal class BGFile
    {
        string      m_path   ;
        int         m_width  ;
        int         m_height ;
        bool        m_landscape;
        bool        m_hidden;

        private BGFile()
        {
        }

        public BGFile(string path)
        {
            m_path      = path;
            m_landscape = false;
            m_width     = 0;
            m_height    = 0;
            m_hidden    = true;
        }

        /// <summary>
        /// Puts the smaller dimension in width, so 800x600 becomes 600x800; equal or already
        /// ordered sizes stay as they are.
        /// </summary>
        public void SwapHW()
        {
            if (m_width > m_height) {
                int e = m_height;
                m_height = m_width;
                m_width  = e;
            }
        }

        public string path
        {
            get { return m_path; }
        }
        public int width
        {
            get { return m_width; }
            set { m_width = value; }
        }
        public int height
        {
            get { return m_height; }
            set { m_height = value; }
        }
        /// <summary>
        /// Exposed as 1 or 0; the setter treats only 1 as landscape, so 2 or -1 clear the flag.
        /// </summary>
        public int landscape
        {
            get { return m_landscape ? 1 : 0; }
            set { m_landscape = (1 == value); }
        }
        public bool hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; }
        }
    }
}
