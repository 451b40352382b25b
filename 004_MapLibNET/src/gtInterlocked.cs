using System.Threading;

namespace MapLibNET
{
	internal class gtInterlocked
	{
		/// <summary>
		/// Returns the new value after the atomic change.
		/// </summary>
		public static int Increment(ref int v)
		{
			return Interlocked.Increment(ref v);
		}

		public static int Decrement(ref int v)
		{
			return Interlocked.Decrement(ref v);
		}
	}
}
