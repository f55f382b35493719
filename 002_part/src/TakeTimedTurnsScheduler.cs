using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base type for scheduler tokens. Done reads m_done.
/// </summary>
public abstract class ScheduleToken
{
    public bool m_done = false;
    public bool Done { get { return m_done; } }
}

/// <summary>
/// A fixed pool of tokens. Each requester gets a token with a timePerTurn budget, and the token
/// rejoins the pool when the budget runs out.
/// </summary>
public class TakeTimedTurnsScheduler
{
    public class Token
        : ScheduleToken
    {
        float m_timeLeft;
        object m_owner;
        TakeTimedTurnsScheduler m_Scheduler;

        public void Reassign(float tamount, object owner, TakeTimedTurnsScheduler sched)
        {
            m_timeLeft = tamount;
            m_owner = owner;
            m_Scheduler = sched;
        }
        /// <summary>
        /// Only the current owner may spend time; other callers get false. A call made at or
        /// below zero adds the token to the pool if it is not already there, so one token appears
        /// in it at most once.
        /// </summary>
        public bool ConsumeTime(float dt, object updater)
        {
            if (m_owner != updater)
                return false;

            m_timeLeft -= dt;
            if (m_timeLeft <= 0 && !m_Scheduler.m_available.Contains(this))
            {
                // The owner keeps the token and can still spend from it until someone requests it
                // again.
                m_Scheduler.m_available.Add(this);
            }
            return true;
        }

    }

    protected List<Token> m_available;
    private float m_timePer;

    public TakeTimedTurnsScheduler(int numTokens, float timePerTurn)
    {
        m_available = new System.Collections.Generic.List<Token>(numTokens);
        for (int i = 0; i < numTokens; ++i)
        {
            m_available.Add(new Token());
        }
        m_timePer = timePerTurn;
    }

    public Token RequestToken(object owner)
    {
        int count = m_available.Count;
        if (count > 0)
        {
            // Taken from the end, so the most recently returned token is reissued first. Returns
            // null when the pool is empty.
            Token nextToken = m_available[count - 1];
            m_available.RemoveAt(count - 1);
            nextToken.Reassign(m_timePer, owner, this);
            return nextToken;
        }
        return null;
    }
}
