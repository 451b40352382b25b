namespace MapLibNET
{
	internal class gt_node
	{
		public gt_node next;

		public gt_node prev;

		public gtObject @object;

		/// <summary>
		/// The node carries priority, but nothing shown here reads or orders by it.
		/// </summary>
		public int priority;

		public gt_node()
		{
			next = null;
			prev = null;
		}

		public void ou()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
