namespace MapLibNET
{
	internal partial class gt_node
	{

		/// <summary>
		/// The insert priority: gtLinkedList.Insert with use_priority puts the node before the first
		/// node of greater priority.
		/// </summary>
		public int priority;

		public void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
