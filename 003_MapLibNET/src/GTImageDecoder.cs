namespace MapLibNET
{
    using System;
    using System.Runtime.InteropServices;

    internal abstract partial class gtImageDecoder : gtObject
    {
        public abstract gtCodecInfo GetCodecInfo();
        
        protected abstract gtBitmap _Load(gtFile hFile);

        protected abstract gtImageInfo _GetImageInfo(gtFile hFile);
        
        protected virtual gtBitmap _Load(gtFile file, gtWindow window)
        {
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected virtual bool _CanLoad(gtFile hFile)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtImageInfo info = this.GetImageInfo(hFile);
            bool flag = info == null ? false : true;
            if ((info != null) && !Environment.HasShutdownStarted && (info.ReleaseObject() == 0))
            {
                info.__dtor();
            }
            return flag;
        }

        public gtImageDecoder()
        {
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            base.Finalize();
        }
    }
}
