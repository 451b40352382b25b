namespace MapLibNET
{
	internal class gt_node
	{
		public gt_node next;
		public gt_node prev;
		public gtObject @object;
		public int priority;
		public gt_node()
		{
			this.next = null;
			this.prev = null;
		}
		public void __dtor()
		{
			System.GC.SuppressFinalize(this);
			this.Finalize();
		}
	}
}
