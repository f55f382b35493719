/*
 * Keeps items in a list laid out as an implicit binary tree, so the item the Comp comparer ranks
 * lowest sits at index 0. Push appends an item and sifts it up. Pop takes the root, moves the last
 * item into its place and sifts that item down. Check NotEmpty before calling Pop, because Pop
 * reads index 0 directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BinaryHeap<T, Comp> where Comp : IComparer<T>, new()
{
    /// <summary>
    /// A single comparer instance is created once per closed generic type and shared by every heap
    /// of that type.
    /// </summary>
    private static Comp comp = new Comp();
    private List<T> m_list;

    public BinaryHeap()
    {
        m_list = new List<T>();
    }

    public BinaryHeap(int capacity)
    {
        m_list = new List<T>(capacity);
    }

    /// <summary>
    /// The last item rises only while it compares as exactly -1 against its parent; any other
    /// result, ties included, stops it.
    /// </summary>
    private void MoveLastUp()
    {
        int currentIdx = m_list.Count-1;
        while (currentIdx>0)
        {
            // This equals (i-1)/2: for i=3, (2&~1)>>1 is 1, and for i=4, (3&~1)>>1 is also 1.
            int parentIdx = ((currentIdx-1)&(~1)) >> 1;
            if (comp.Compare(m_list[currentIdx], m_list[parentIdx]) == -1)
            {
                T swap = m_list[currentIdx];
                m_list[currentIdx] = m_list[parentIdx];
                m_list[parentIdx] = swap;
                currentIdx = parentIdx;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// The root swaps with a child it compares as exactly 1 against. When both children qualify, it
    /// takes the left one only if left compares -1 to right, so ties go right.
    /// </summary>
    private void MoveFirstDown()
    {
        int parentIdx = 0;
        while (parentIdx<m_list.Count)
        {
            int leftIdx = (parentIdx << 1)+1;
            int rightIdx = leftIdx +1;

            bool moveLeft = (leftIdx<m_list.Count && comp.Compare(m_list[parentIdx],m_list[leftIdx])==1);
            bool moveRight = (rightIdx < m_list.Count && comp.Compare(m_list[parentIdx], m_list[rightIdx]) == 1);

            if (moveLeft&&moveRight)
            {
                if (comp.Compare(m_list[leftIdx], m_list[rightIdx]) == -1)
                {
                    moveRight = false;
                }
                else
                {
                    moveLeft = false;
                }
            }

            if (moveLeft)
            {
                T swap = m_list[parentIdx];
                m_list[parentIdx] = m_list[leftIdx];
                m_list[leftIdx] = swap;
                parentIdx = leftIdx;
            }
            else if (moveRight)
            {
                T swap = m_list[parentIdx];
                m_list[parentIdx] = m_list[rightIdx];
                m_list[rightIdx] = swap;
                parentIdx = rightIdx;
            }
            else
            {
                break;
            }
        }
    }

    public void Push(T item)
    {
        m_list.Add(item);
        MoveLastUp();
    }

    public T Pop()
    {
        T ret = m_list[0];
        // With one item there is nothing to move: the RemoveAt below empties the list and the loop
        // in MoveFirstDown then ends at once.
        if (m_list.Count > 1)
        {
            m_list[0] = m_list[m_list.Count - 1];
        }
        m_list.RemoveAt(m_list.Count-1);

        MoveFirstDown();

        return ret;
    }

    public void Clear()
    {
        m_list.Clear();
    }

    public bool NotEmpty { get { return !(m_list.Count==0); } }
}
