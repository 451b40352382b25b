/*
 * A doubly linked list node that holds one gtObject.
 */
namespace MapLibNET
{
	internal partial class gt_node
	{
		public gt_node next;
		public gt_node prev;
		public gtObject @object;
		public gt_node()
		{
			this.next = null;
			this.prev = null;
		}
	}
}
