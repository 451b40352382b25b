    /*
     * Keeps gtObject references in a doubly linked list of gt_node entries, addressed by handle or
     * by 1-based position, with optional priority ordering and one shared cursor. Insert takes one
     * reference on each stored object, and Remove, RemoveLast, Clear and Close release it,
     * disposing the object when ReleaseObject reports zero, unless process shutdown has started.
     * Methods that hand out an object add a further reference that the caller must release.
     * m_current is moved by First, Next, Prev, Last and NextImmediate, and also as a side effect
     * of Insert, removals, handle lookups, GetByIndex, Exists and FindObject. An iteration that
     * interleaves with those calls therefore needs StoreCurrentGtNode and RestoreCurrentGtNode.
     * Locking happens only after SetThreadSafe(true) or Lock has created the critical section.
     */
    using System;
    namespace MapLibNET
    {
        internal class gtLinkedList : gtObject
        {
            /// <summary>
            /// m_first and m_last are both null exactly when the list is empty; m_current is the
            /// shared cursor and m_stored the node saved by StoreCurrentGtNode.
            /// </summary>
            private gt_node m_first, m_last, m_current, m_stored;
            /// <summary>
            /// Null means the list does no locking; it is created by SetThreadSafe(true) or Lock
            /// and destroyed by SetThreadSafe(false).
            /// </summary>
            private gtCriticalSection m_csList;
            /// <summary>
            /// Changed only by Insert and m_RemoveNode, and reset to 0 by Close and Clear.
            /// </summary>
            private int m_count;
    
            /// <summary>
            /// Releases the list's reference on every object, disposing those whose count reaches
            /// zero, then destroys every node and empties the list. The critical section is kept,
            /// so the instance stays usable. Once shutdown has started, objects are neither
            /// released nor disposed, but the nodes are still destroyed.
            /// </summary>
            public override void Close()
            {
                gt_node node, next_node;
    
                if (m_csList != null) m_csList.Lock();
    
                if ((node = m_first) != null)
                {
                    do
                    {
                        // The successor is read before __dtor so the walk continues without
                        // touching the destroyed node.
                        next_node = node.next;
                        if (node.@object != null && System.Environment.HasShutdownStarted == false)
                        {
                            if (node.@object.ReleaseObject() == 0)
                                node.@object.Dispose();
                            node.@object = null;
                        }
                        node.__dtor();
                        node = next_node;
                    }
                    while (next_node != null);
                }
                m_first = null;
                m_last = null;
                m_current = null;
                m_count = 0;
    
                if (m_csList != null) m_csList.Unlock();
            }
    
            // removes all objects in the list, retains base instance
            public void Clear()
            {
                // Same teardown as Close; prev_node holds the node being destroyed after node has
                // already moved on to its successor.
                gt_node node, prev_node;
    
                if (m_csList != null) m_csList.Lock();
    
                if ((node = m_first) != null)
                {
                    do
                    {
                        if (node.@object != null && System.Environment.HasShutdownStarted == false)
                        {
                            if (node.@object.ReleaseObject() == 0)
                                node.@object.Dispose();
                            node.@object = null;
                        }
                        prev_node = node;
                        node = node.next;
                        prev_node.__dtor();
                    }
                    while (node != null);
                }
                m_first = null;
                m_last = null;
                m_current = null;
                m_count = 0;
    
                if (m_csList != null) m_csList.Unlock();
            }
    
            /// <summary>
            /// Calls Close on every stored object but keeps all nodes and references, so the list
            /// still holds the closed objects afterwards.
            /// </summary>
            public void CloseItems()
            {
                gt_node node;
    
                if (m_csList != null) m_csList.Lock();
    
                if ((node = m_first) != null)
                {
                    do { node.@object.Close(); node = node.next; }
                    while (node != null);
                }
    
                if (m_csList != null) m_csList.Unlock();
            }
    
            /******************************************************************************
             * Remove - Removes an object from the list by its handle and returns a boolean
             * value to indicate status.
             *
             * @param handle - the handle in memory of the object we need to remove
             * @return (boolean true or false)
             *
             ******************************************************************************/
            public bool Remove(gtObject obj)
            {
                // A null object counts as not found. Otherwise removal goes by handle, so the
                // first node whose object has the same handle is removed, whether or not it holds
                // obj itself.
                if (obj != null)
                {
                    return (Remove(obj.GetHandle()));
                }
                else
                {
                    return (false);
                }
            }
    
            /// <summary>
            /// Lookup and unlink run under one lock when locking is on. Afterwards the cursor is at
            /// the head, because m_RemoveNode resets it.
            /// </summary>
            public bool Remove(int handle)
            {
                gt_node node;
                bool ret = false;
    
                if (m_csList != null) m_csList.Lock();
    
                if ((node = m_get_node_by_handle(handle)) != null)
                {
                    m_RemoveNode(node);
                    ret = true;
                }
    
                if (m_csList != null) m_csList.Unlock();
    
                return (ret);
            }
    
            /// <summary>
            /// On an empty list m_last is null and m_RemoveNode does nothing.
            /// </summary>
            public void RemoveLast()
            {
                if (m_csList != null) m_csList.Lock();
    
                m_RemoveNode(m_last);
    
                if (m_csList != null) m_csList.Unlock();
            }
    
            /// <summary>
            /// An index of -1 is negative, so the object is appended.
            /// </summary>
            public void Insert(gtObject obj) { Insert(obj, -1, false); }
            public void Insert(gtObject obj, int index) { Insert(obj, index, false); }
            /// <summary>
            /// Without use_priority, the third argument is a 1-based position. 0 or 1 puts obj at
            /// the front, 2..Count puts it in front of the node at that position so that it takes
            /// that index, and any negative value or value above Count appends. A null obj changes
            /// nothing; otherwise the new node becomes the cursor.
            /// </summary>
            public void Insert(gtObject obj, int priority, bool use_priority)
            {
                int pos;
                gt_node node, node2;
    
                if (m_csList != null) m_csList.Lock();
    
                if (obj != null)
                {
                    node = new gt_node();
                    obj.AddReference(); // indicate this object is in use
                    node.@object = obj;
                    node.next = null;
                    // Nodes inserted by position get priority 0, which later priority scans
                    // compare against like any other priority.
                    node.priority = ((!use_priority) ? 0 : priority);
    
                    if (use_priority)
                    {
                        // pos stops at the first node whose priority is strictly greater, or at
                        // Count+1 when there is none, which appends. With priorities 1,3,3,5,
                        // inserting 3 stops at pos 4, after both 3s, so equal priorities keep
                        // insertion order. Each step restarts m_get_node_by_index from the head
                        // and moves the cursor.
                        pos = 1;
                        if (1 <= (m_count))
                        {
                            do
                            {
                                node2 = m_get_node_by_index(pos);
                                if (priority < node2.priority)
                                    break;
                                pos++;
                            }
                            while (pos <= (m_count));
                        }
                    }
                    else
                    {
                        pos = priority;
                    }
    
                    // On an empty list pos is ignored.
                    if (m_first == null)
                    {
                        m_first = node;
                        m_last = node;
                        node.prev = null;
                    }
                    else if (pos >= 0 && pos <= m_count)
                    {
    
                        // Positions 0 and 1 both mean the head.
                        if (pos == 0 || pos == 1)
                        {
                            m_first.prev = node;
                            node.next = m_first;
                            node.prev = null;
                            m_first = node;
                        }
                        else
                        {
                            // Here pos is at least 2 and at most Count, so node2 exists and is not
                            // the head, and node2.prev is non-null.
                            node2 = m_get_node_by_index(pos);
                            node.prev = node2.prev;
                            node2.prev.next = node;
                            node.next = node2;
                            node2.prev = node;
                        }
                    }
                    else
                    {
                        // Reached for negative positions and for positions above Count, including
                        // the Count+1 that a priority scan yields.
                        m_last.next = node;
                        node.prev = m_last;
                        m_last = node;
                    }
    
                    m_count++;
                    m_current = node;
                }
    
                if (m_csList != null) m_csList.Unlock();
            }
    
            /// <summary>
            /// Returns null when no node holds the handle. The cursor moves to the found node, or
            /// to null when none is found.
            /// </summary>
            public gtObject GetByHandle(int handle)
            {
                gtObject obj;
                gt_node node;
    
                if (m_csList != null) m_csList.Lock();
    
                if ((node = m_get_node_by_handle(handle)) != null)
                    obj = node.@object;
                else
                    obj = null;
    
                // The reference is added before the lock is released, so a removal on another
                // thread cannot dispose the object first; the caller owns it and must release it.
                if (obj != null)
                    obj.AddReference(); // indicate this object is in use
    
                if (m_csList != null) m_csList.Unlock();
    
                return (obj);
            }
    
            /// <summary>
            /// Index is 1-based. 0, negative values or values above Count return null and leave the
            /// cursor null. The returned object carries an added reference.
            /// </summary>
            public gtObject GetByIndex(int index)
            {
                gtObject obj;
                gt_node node;
    
                if (m_csList != null) m_csList.Lock();
    
                if ((node = m_get_node_by_index(index)) != null)
                    obj = node.@object;
                else
                    obj = null;
    
                if (obj != null)
                    obj.AddReference(); // indicate this object is in use
    
                if (m_csList != null) m_csList.Unlock();
    
                return (obj);
            }
    
            /// <summary>
            /// Same 1-based walk as m_get_node_by_index, but it leaves the cursor alone and adds no
            /// reference. An empty list or an out-of-range index gives 0.
            /// </summary>
            public int GetHandleByIndex(int index)
            {
                int pos;
                int handle;
                gt_node node;
    
                if (m_csList != null) m_csList.Lock();
    
                node = m_first;
                pos = 1;
                handle = 0;
    
                if (node != null)
                {
                    do
                    {
                        if (pos == index)
                            break;
                        pos++;
                        node = node.next;
                    }
                    while (node != null);
    
                    if (node != null)
                        handle = node.@object.GetHandle();
                    else
                        handle = 0;
                }
    
                if (m_csList != null) m_csList.Unlock();
    
                return (handle);
            }
    
            /// <summary>
            /// Returns the 1-based position of the first node with that handle, or 0 when it is
            /// absent; with handles 7,9 a lookup of 9 gives 2. The cursor is untouched.
            /// </summary>
            public int GetIndexByHandle(int handle)
            {
                int pos;
                int ret;
                gt_node node;
    
                if (m_csList != null) m_csList.Lock();
    
                node = m_first;
                pos = 1;
                ret = 0;
    
                if (node != null)
                {
                    do
                    {
                        if (node.@object.GetHandle() == handle)
                            break;
                        node = node.next;
                        pos++;
                    }
                    while (node != null);
    
                    if (node != null)
                        ret = pos;
                }
    
                if (m_csList != null) m_csList.Unlock();
    
                return (ret);
            }
    
            /// <summary>
            /// Moves the cursor to the head and returns its object with an added reference, or null
            /// on an empty list.
            /// </summary>
            public gtObject First()
            {
                gtObject value;
    
                if (m_csList != null) m_csList.Lock();
    
                m_current = m_first;
                value = Current();
    
                if (m_csList != null) m_csList.Unlock();
    
                return (value);
            }
    
            /// <summary>
            /// Past the tail the cursor becomes null and stays null on further Next or Prev calls,
            /// so iteration never wraps. Each non-null result carries a reference the caller must
            /// release.
            /// </summary>
            public gtObject Next()
            {
                gtObject value;
                
                if (m_csList != null) m_csList.Lock();
    
                if (m_current != null)
                    m_current = m_current.next;
                value = Current();
    
                if (m_csList != null) m_csList.Unlock();
    
                return (value);
            }
    
            public gtObject Prev()
            {
                gtObject value;
                
                if (m_csList != null) m_csList.Lock();
    
                if (m_current != null)
                    m_current = m_current.prev;
                value = Current();
    
                if (m_csList != null) m_csList.Unlock();
    
                return (value);
            }
    
            public gtObject Last()
            {
                gtObject value;
    
                if (m_csList != null) m_csList.Lock();
    
                m_current = m_last;
                value = Current();
    
                if (m_csList != null) m_csList.Unlock();
    
                return (value);
            }
    
            /// <summary>
            /// Only one position is kept, so a second store overwrites the first.
            /// </summary>
            public void StoreCurrentGtNode()
            {
                if (m_csList != null) m_csList.Lock();
    
                m_stored = m_current;
                
                if (m_csList != null) m_csList.Unlock();
            }
    
            public void RestoreCurrentGtNode()
            {
                if (m_csList != null) m_csList.Lock();
    
                m_current = m_stored;
                
                if (m_csList != null) m_csList.Unlock();
            }
    
            /// <summary>
            /// Next and Prev then follow whatever node is given, so it should be one from this
            /// list, such as a result of GetCurrentGtNode.
            /// </summary>
            public void SetCurrentGtNode(gt_node node)
            {
                if (m_csList != null) m_csList.Lock();
    
                m_current = node;
                
                if (m_csList != null) m_csList.Unlock();
            }
    
            public gt_node GetCurrentGtNode()
            {
                gt_node node;
                if (m_csList != null) m_csList.Lock();
    
                node = m_current;
                
                if (m_csList != null) m_csList.Unlock();
    
                return(node);
            }
    
            /// <summary>
            /// Unlike First, this only positions the cursor and takes no reference; it pairs with
            /// NextImmediate.
            /// </summary>
            public void FirstPosition()
            {
                if (m_csList != null) m_csList.Lock();
    
                m_current = m_first;
                
                if (m_csList != null) m_csList.Unlock();
            }
    
            /// <summary>
            /// Returns the cursor's object and then advances. After FirstPosition, repeated calls
            /// yield the 1st, 2nd and later objects, then null, and each result carries a reference
            /// added by Current.
            /// </summary>
            public gtObject NextImmediate()
            {
                gtObject obj;
    
                if (m_csList != null) m_csList.Lock();
    
                obj = Current();
                if (m_current != null)
                    m_current = m_current.next;
                
                if (m_csList != null) m_csList.Unlock();
    
                return(obj);
            }
    
            /// <summary>
            /// Every call adds a reference to a non-null result, so even a peek needs a matching
            /// ReleaseObject, as EqualObject does.
            /// </summary>
            public gtObject Current()
            {
                gtObject obj;
    
                if (m_csList != null) m_csList.Lock();
    
                if (m_current != null) obj = m_current.@object;
                else obj = null;
                
                if (obj != null)
                    obj.AddReference(); // indicate this object is in use
    
                if (m_csList != null) m_csList.Unlock();
    
                return (obj);
            }
    
            public int Count()
            {
                int value;
                if (m_csList != null) m_csList.Lock();
    
                value = m_count;
                
                if (m_csList != null) m_csList.Unlock();
    
                return (value);
            }
    
            public int GetLength() { return (Count()); }
    
            /// <summary>
            /// Also moves the cursor to the matching node, or to null when there is no match.
            /// </summary>
            public bool Exists(int handle)
            {
                int ret;
    
                if (m_csList != null) m_csList.Lock();
    
                ret = ((m_get_node_by_handle(handle) != null) ? 1 : 0);
    
                if (m_csList != null) m_csList.Unlock();
    
                return (ret != 0);
            }
    
            /// <summary>
            /// A null obj gives false. Like Exists(int), it matches any object with the same handle
            /// and moves the cursor.
            /// </summary>
            public bool Exists(gtObject obj)
            {
                gt_node node;
                int ret;
    
                if (m_csList != null) m_csList.Lock();
    
                if (obj != null)
                    node = m_get_node_by_handle(obj.GetHandle());
                else
                    node = null;
    
                if (m_csList != null) m_csList.Unlock();
    
                ret = ((node != null) ? 1 : 0);
                return (ret != 0);
            }
    
            public void InsertionSort(gtICompare func) { InsertionSort(func, false); }
            /// <summary>
            /// Sorts ascending by func.Compare, where a positive result means the first argument
            /// belongs later, or descending when desc is set. Only object references are swapped
            /// between nodes, so the nodes, their priority values and the cursor node stay in place
            /// while their contents change.
            /// </summary>
            public void InsertionSort(gtICompare func, bool desc)
            {
                if (m_csList != null) m_csList.Lock();
    
                if(m_count>1)
                {
                    gt_node temp, current, prev;
                    current=m_first.next;
                    if(current!=null)
                    {
                        // For each node from the second one on, walks back to the head and swaps
                        // every adjacent out-of-order pair, with no early stop. For 3,1,2 the
                        // first pass gives 1,3,2; the second swaps 3 and 2, then leaves 1 before
                        // 2, giving 1,2,3. Equal elements never swap, so the sort is stable.
                        do
                        {
                            temp=current.prev;
                            prev=current;
                            if(temp!=null)
                            {
                                do
                                {
                                    int value = func.Compare(temp.@object,prev.@object);
                                    if((desc==false&&value>0) || (desc!=false&&value<0))
                                    {
                                        gtObject swap = prev.@object;
                                        prev.@object=temp.@object;
                                        temp.@object=swap;
                                    }
                                    prev=temp;
                                    temp=temp.prev;
                                }
                                while (temp!=null);
                            }
                            current=current.next;
                        }
                        while(current!=null);
                    }
                }
    
                if (m_csList != null) m_csList.Unlock();
            }
    
            /// <summary>
            /// Returns the first stored object for which compare.Compare(object, target) is 0, with
            /// an added reference, and leaves the cursor on its node, or on null when nothing
            /// matches. With a null compare or target it returns null without moving the cursor.
            /// </summary>
            public gtObject FindObject(gtICompare compare, gtObject target)
            {
                gtObject value=null;
                gt_node node;
                if (m_csList != null) m_csList.Lock();
    
                if(compare!=null && target!=null)
                {
                    node=m_first;
                    if(node!=null)
                    {
                        do
                        {
                            value=node.@object;
                            if (compare.Compare(value,target)==0)
                                break;
                            node=node.next;
                            // Clearing value makes a search that runs off the end return null
                            // rather than the last object compared.
                            value=null;
                        }
                        while (node!=null);
                    }
                    m_current=node;
                }
    
                if (value != null)
                    value.AddReference();
    
                if (m_csList != null) m_csList.Unlock();
    
                return (value);
            }
    
            /// <summary>
            /// Existence test built on FindObject. The reference FindObject added is released at
            /// once, disposing the object if it was the last one, except during shutdown. The
            /// cursor is still moved as FindObject leaves it.
            /// </summary>
            public bool EqualObject(gtICompare compare, gtObject target)
            {
                gtObject obj;
                int value;
                obj=FindObject(compare,target);
                value=((obj!=null) ? 1 : 0);
                if(obj!=null)
                {
                    if(System.Environment.HasShutdownStarted==false && obj.ReleaseObject()==0)
                        obj.Dispose();
                }
                return (value!=0);
            }
    
            /// <summary>
            /// Enabling twice keeps the existing critical section. Disabling destroys it, after
            /// which every method runs without locking.
            /// </summary>
            public void SetThreadSafe(bool v)
            {
                if(v)
                {
                    if(m_csList==null)
                        m_csList=new gtCriticalSection();
                }
                else if(v==false && m_csList!=null)
                {
                    if(m_csList!=null) m_csList.__dtor();
                    m_csList=null;
                }
            }
    
            /// <summary>
            /// Enables locking if needed, then takes the same critical section the list methods
            /// use; each Lock needs a matching Unlock.
            /// </summary>
            public void Lock()
            {
                SetThreadSafe(true);
                m_csList.Lock();
            }
    
            public void Unlock()
            {
                // Does nothing when locking was never enabled.
                if (m_csList != null) m_csList.Unlock();
            }
    
            /**********************************
             * INTERNAL (PRIVATE) FUNCTIONS
             **********************************/
    
            private void m_RemoveNode(gt_node node)
            {
                // The caller holds the lock. A sole node empties the list, a tail hands m_last to
                // prev, a head hands m_first to next, and a middle node joins its neighbours. Then
                // the list's reference is released (disposing at zero unless shutdown has
                // started), the node is destroyed, the count drops by one and the cursor returns
                // to the head.
                if (node != null)
                {
                    gt_node next, prev;
                    next = node.next;
                    prev = node.prev;
    
                    if (next == null)
                    {
                        if (prev == null)
                        {
                            m_first = null;
                            m_last = null;
                        }
                        else
                        {
                            m_last = prev;
                            prev.next = null;
                        }
                    }
                    else
                    {
                        next.prev = prev;
                    }
    
                    if (prev == null)
                    {
                        if (next != null)
                        {
                            m_first = next;
                            next.prev = null;
                        }
                    }
                    else
                    {
                        prev.next = next;
                    }
    
                    if (node.@object != null && System.Environment.HasShutdownStarted == false)
                    {
                        if (node.@object.ReleaseObject() == 0)
                            node.@object.Dispose();
                        node.@object = null;
                    }
    
                    node.__dtor();
                    m_count--;
                    m_current = m_first;
                }
            }
    
            private gt_node m_get_node_by_handle(int handle)
            {
                // Linear scan from the head; the first node whose object has the handle wins.
                // GetHandle is called on each node's object, so every node must hold one. The
                // result, null included, becomes the cursor.
                gt_node node;
                node = m_first;
                if (node != null)
                {
                    while (node.@object.GetHandle() != handle)
                    {
                        node = node.next;
                        if (node == null)
                            break;
                    }
                }
                m_current = node;
                return (node);
            }
    
            private gt_node m_get_node_by_index(int index)
            {
                // Positions are 1-based, with index 1 the head. An index below 1 never equals pos,
                // so the walk runs past the tail and returns null. The result also becomes the
                // cursor.
                gt_node node;
                int pos;
                node = m_first;
                pos = 1;
                if (node != null)
                {
                    while (index != pos)
                    {
                        pos++;
                        node = node.next;
                        if (node == null)
                            break;
                    }
                }
                m_current = node;
                return (node);
            }
        }
    }
