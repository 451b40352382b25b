namespace MapLibNET
{
	internal partial class gt_node
	{

		/// <summary>
		/// The node carries priority, but nothing shown here reads or orders by it.
		/// </summary>
		public int priority;

		public void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
