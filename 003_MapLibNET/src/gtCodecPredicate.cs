    namespace MapLibNET
    {
        /// <summary>
        /// Decides whether a codec may serve a request; _Apply is evaluated against each codec's
        /// info.
        /// </summary>
        abstract internal class gtCodecPredicate : gtObject
        {
            abstract protected bool _Apply(gtCodecInfo info);
        }
    
        internal class gtMatchPartial : gtCodecPredicate
        {
            protected override bool _Apply (gtCodecInfo info)
            {
                return info.CanLoadPartial();
            }
        }
    
        internal class gtMatchByFunctionPtr : gtCodecPredicate
        {
        }
    
        internal class gtMatchAll : gtCodecPredicate
        {
            /// <summary>
            /// Accepts every codec without condition.
            /// </summary>
            protected override bool _Apply (gtCodecInfo info) { return true; }
        }
    }
