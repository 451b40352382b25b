namespace MapLibNET
{
	internal class gtHandle
	{
		public static int CreateNewHandle()
		{
			// Handles are process-wide and rise atomically, so concurrent callers always get
			// distinct values.
			return gtInterlocked.Increment(ref Module1.gh);
		}
	}
}
