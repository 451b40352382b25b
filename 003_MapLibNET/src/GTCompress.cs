namespace MapLibNET
{
    using System;

    internal class gtCompress : gtObject
    {
        private gtFile m_file;

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            base.Finalize();
        }
    }
}
