/*
 * Round-robin queue of items held in a circular buffer of tokens, where m_cursor is the head and
 * m_count the number of used slots counted from it. Add and Adjust put tokens at the tail. Remove
 * blanks a token in place with the shared empty token. The peek, pop and cycle calls first skip
 * blank slots at the head. Popping sets a token's done flag, which Adjust uses to put it back in
 * the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Scheduler<T>
{
    public class Token 
        : ScheduleToken
    {
        public T m_item;
        public Token() {}
        public Token(T item)
        {
            m_item = item;
        }
    }

    public bool Contains( ScheduleToken token )
    {
        // The cast throws if the token was not created by a Scheduler of this item type.
        Token t = (Token) token;
        return m_schedule.Contains( t );
    }

    public void Adjust( ScheduleToken token, T item )
    {
        Token t = ( Token ) token;
        t.m_item = item;
        // A token still queued only has its item replaced; a popped token is queued again at the
        // tail.
        if ( t.Done )
        {
            t.m_done = false;
            AddToken( t );
        }
    }



    public Token Add( T item )
    {
        Token t = new Token(item);
        AddToken( t );
        return t;
    }

    private void AddToken( Token token )
    {
        // Buffer full: the token is inserted at the cursor, which is just past the tail, and the
        // cursor then moves past it so the head stays the same. Example: [A,B,C] with cursor 0
        // becomes [D,A,B,C] with cursor 1, giving order A,B,C,D.
        if ( m_count + 1 > m_schedule.Count )
        {
            m_schedule.Insert( m_cursor, token );
            m_cursor = ( m_cursor + 1 ) % m_schedule.Count;
        }
        else
        {
            // Room left: the tail slot is m_count past the cursor, wrapping. Example: capacity 4,
            // cursor 3 and count 2 give slot (3+2)%4 = 1.
            int idx = ( m_cursor + m_count ) % m_schedule.Count;
            m_schedule[ idx ] = token;
        }

        m_count++;
    }

    public bool Remove(ScheduleToken token)
    {
        for (int i = 0; i < m_schedule.Count; ++i)
        {
            if (m_schedule[i] == token)
            {
                // Blanked rather than removed so slot positions and m_count stay valid; the slot
                // is reclaimed only when it reaches the head.
                m_schedule[i] = s_empty;
                return true;
            }
        }
        return false;
    }

    private void PopAllEmpty()
    {
        while( m_count > 0 && m_schedule[m_cursor] == s_empty )
        {
            m_cursor = ( m_cursor + 1 ) % m_schedule.Count;
            m_count--;
        }
    }

    public bool Pending
    {
        get
        {
            PopAllEmpty();
            return m_count > 0;
        }
    }

    /// <summary>
    /// Shared blank marker, also returned when nothing is pending; its m_item is default(T).
    /// </summary>
    private static Token s_empty = new Token();

    public Token PeekScheduleToken()
    {
        PopAllEmpty();
        if (m_count > 0)
        {
            return m_schedule[m_cursor];
        }
        return s_empty;
    }

    public Token PopScheduleToken()
    {
        PopAllEmpty();
        if (m_count > 0)
        {
            Token item = m_schedule[m_cursor];
            m_schedule[ m_cursor ] = s_empty;
            m_cursor = ( m_cursor + 1 ) % m_schedule.Count;
            m_count--;

            // Marked done so a later Adjust puts it back in the queue.
            item.m_done = true;
            return item;
        }

        return s_empty;
    }

    public Token CycleScheduleToken()
    {
        // Pops the head and appends it at the tail, so repeated calls rotate through every queued
        // item.
        Token item = PopScheduleToken();
        item.m_done = false;
        AddToken( item );
        return item;
    }

    public T PeekSchedule()
    {
        Token t = PeekScheduleToken();
        return t.m_item;
    }

    public T PopSchedule()
    {
        Token t = PopScheduleToken();
        return t.m_item;
    }


    public T CycleSchedule()
    {
        Token t = CycleScheduleToken();
        return t.m_item;

    }

    public Scheduler( int initCap )
    {
        m_cursor = 0;
        m_count = 0;
        m_schedule = new List<Token>(initCap);

    }

    private int m_cursor;
    private int m_count;
    private List<Token> m_schedule;
};
