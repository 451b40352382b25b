namespace MapLibNET;

using System;


/// <summary>
/// Base for writers that save a bitmap to an open file through _Save.
/// </summary>
internal abstract partial class gtImageEncoder : gtObject {
        /// <summary>
        /// Writes image to the open file; a write error of the file becomes this encoder's.
        /// </summary>
        public void Save (gtFile hFile, gtBitmap image)
        {
            if (m_err_num != 0) {
                m_clear_err0();
            }
            _Save (hFile, image);
            m_copy_err (hFile);
        }
        protected abstract void _Save (gtFile hFile,
                                gtBitmap image);
}
