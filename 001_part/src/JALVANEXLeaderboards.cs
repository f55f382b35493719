/*
 * Merges leaderboard scores from GameCircle, Facebook and Xbox Live into one list per board, and
 * keeps a local history of the player's best scores. CombineLeaderboards empties one board, stores
 * it as m_lastLB and starts the online fetches. Each fetch raises m_onlineUpdateCount, and its
 * callback lowers the count, adds records through InsertScore into a doubly linked list sorted
 * from high to low, and fires m_UpdatesDone once the count reaches zero. All callbacks write into
 * the board named by m_lastLB, so a later CombineLeaderboards would send pending results to the
 * new board; the busy check refuses such calls for up to MAX_WAIT seconds. SubmitHighScore writes
 * the local history first, then starts online submits counted by m_submitCount, whose handlers
 * fire m_SubmitsDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using P31RestKit.MiniJSON;

public class JALVANEXLeaderboards : Singleton<JALVANEXLeaderboards>
{
    public const int MAX_FRIENDS = 99;
    /// <summary>
    /// Number of seconds since the last fetch was started after which CombineLeaderboards treats a
    /// nonzero fetch counter as stale and resets it instead of refusing the request.
    /// </summary>
    public const float MAX_WAIT = 5.0f;

    #region PLATFORM

    /// <summary>
    /// Set only by GameCircleReady; gates both GameCircle fetches and GameCircle submits.
    /// </summary>
    private bool m_bAZGameCircle = false;
    /// <summary>
    /// Alias of the local GameCircle player, set by ReceivedGameCircleName; PlayerRec.IsMe compares
    /// GameCircle record ids against it, so before it arrives no GameCircle record counts as the
    /// player.
    /// </summary>
    private string m_AZGameCircleName = null;

    /// <summary>
    /// Fired by HandleScoresDone when all outstanding fetches have reported back, including the
    /// case where no fetch was started at all.
    /// </summary>
    public UpdateDoneDelegate m_UpdatesDone = null;
    public UpdateDoneDelegate m_SubmitsDone = null;

    public delegate void UpdateDoneDelegate();

    #endregion


    #region DATASTUCTS

    [Serializable]
    public class PlayerRec
    {
        public int rank;
        public string displayName;
        public string id;
        public int score;
        public eSource source;
        /// <summary>
        /// The list is ordered from highest score to lowest: next points to a lower or equal score
        /// and prev to a higher or equal one; the head has prev null.
        /// </summary>
        public PlayerRec next = null;
        public PlayerRec prev = null;

        public bool IsMe
        {
            get
            {
                // GameCenter and XBoxLive records never match here, so GetMe can only find the
                // player among GameCircle and Facebook records.
                switch (source)
                {
                    case eSource.GameCenter:
                        return false;
                    case eSource.AZGameCircle:
                        return (id == Singleton<JALVANEXLeaderboards>.Instance.m_AZGameCircleName);
                    case eSource.XBoxLive:
                        return false;
                    case eSource.Facebook:
                        if (AutoCreatedSingleton<JALVANEXFacebook>.Instance.CurrentUser != null)
                        {
                            // A Facebook record matches only while a Facebook user is present;
                            // with no current user the method returns false for every Facebook
                            // record.
                            return (id == AutoCreatedSingleton<JALVANEXFacebook>.Instance.CurrentUser.m_id);
                        }
                        return false;
                }
                return false;
            }
        }
    }
    #endregion

    public enum eSource
    {
        GameCenter = 0,
        AZGameCircle,
        Facebook,
        XBoxLive,
        /// <summary>
        /// Count sentinel that follows the real sources; GetMe uses it as an initial source value
        /// that matches no record.
        /// </summary>
        NUM_SOURCES,
    }
    public int m_numLastHighScores = 5;
    public string m_GCPostFix = string.Empty;
    public bool IsGameCircleOn { get { return m_bAZGameCircle; } }
    public bool IsFriendsOnly { get { return m_bLastWasFriendsOnly; } }
    public bool FriendsAvailable { get { return m_bFoundFriends; } }

    /// <summary>
    /// Maps a board id to the head of its sorted list; Clear and CombineLeaderboards store null
    /// here, so a key can exist with an empty list.
    /// </summary>
    public Dictionary<string, PlayerRec> m_leaderboards = new Dictionary<string, PlayerRec>();

    public JALVANEXLeaderboards()
    {
        // GameCircle submit results arrive through these two events, each decrementing
        // m_submitCount that SubmitHighScore raised.
        AGSLeaderboardsClient.SubmitScoreSucceededEvent += SubmitDone;
        AGSLeaderboardsClient.SubmitScoreFailedEvent += SubmitFailed;
        AGSPlayerClient.PlayerReceivedEvent += ReceivedGameCircleName;
        AGSClient.ServiceReadyEvent += GameCircleReady;

		RRGXBoxLiveBridge.OnReceiveLeaderboards += OnXBLReceivedLBs;

        FacebookManager.sessionOpenedEvent += OnFBLogin;
	// If the Xbox Live bridge already holds its leaderboard list when this object is built, the
	// name-to-id map is filled at once rather than waiting for OnReceiveLeaderboards.
	if(AutoCreatedSingleton<RRGXBoxLiveBridge>.Exists() && AutoCreatedSingleton<RRGXBoxLiveBridge>.Instance.Leaderboards != null && AutoCreatedSingleton<RRGXBoxLiveBridge>.Instance.Leaderboards.Length>0)
		{	
			OnXBLReceivedLBs();
		}
    }

    private void SetOnlineUpdateCount(string tag, int diff)
    {
        // This counter tracks every outstanding fetch (submits have m_submitCount). Callbacks fire
        // only once it drops to zero or below, so each increment needs exactly one matching
        // decrement.
        m_onlineUpdateCount += diff;
        if (diff > 0)
        {
            // The timestamp is refreshed only when a fetch starts, so CombineLeaderboards measures
            // staleness from the most recent start, not from the last reply.
            m_onlineUpdateTimestamp = Time.time;
        }
        Debug.Log("UpdateOnlineCount " + tag + ": " + m_onlineUpdateCount, "LB");
    }

    public string GCLBName(string id)
    {
        // Example: id "42" with m_GCPostFix "_hd" gives "42_hd"; with the default empty postfix
        // the id is returned unchanged.
        return id + m_GCPostFix;
    }

    public void Clear(string boardid)
    {
        // The key is kept with a null head, so later lookups by ContainsKey still succeed and
        // walks simply find an empty list.
        m_leaderboards[boardid] = null;
    }

	Dictionary<string, uint> m_XBLNameToID = new Dictionary<string, uint>();
	private void OnFBLogin()
    {
    }
	private void OnXBLReceivedLBs()
	{
		RRGXBoxLiveBridge.LeaderboardInfo[] lbs = AutoCreatedSingleton<RRGXBoxLiveBridge>.Instance.Leaderboards;
		foreach(RRGXBoxLiveBridge.LeaderboardInfo lb in lbs)
		{
			// Later entries with the same name overwrite earlier ones.
			m_XBLNameToID[lb.name] = lb.id;
		}
	}
    public bool IsSubmitting { get { return (m_submitCount > 0); } }
    public bool IsUpdating { get { return (m_onlineUpdateCount > 0); } }
    private int m_onlineUpdateCount = 0;
    private float m_onlineUpdateTimestamp;
    private int m_submitCount = 0;
    private bool m_bFoundFriends = false;
    private bool m_bLastWasFriendsOnly = false;
    private string m_lastLB = null;

    // client MUST clear all their data structures after CombineLeaderboards
    // then GetXX() leaderboards later to use the new online data
    public void CombineLeaderboards(string boardid, bool bFriendsOnly)
    {
        // With fetches pending, a request is allowed only after MAX_WAIT seconds have passed since
        // the last fetch started; then the counter is zeroed and any replies still in flight will
        // push it negative, which the next check repairs.
        if (m_onlineUpdateCount > 0)
        {
            // the client should NOT be calling Combine Leaderboards while there is an update in progress
            if (Time.time - m_onlineUpdateTimestamp > MAX_WAIT)
            {
                m_onlineUpdateCount = 0; // some networking thing probably failed so we don't get a callback...
            }
            else
            {
                Debug.LogError("ERR: leaderboard online activity is happening, you're trying to do too much shit at once. " + m_onlineUpdateCount);

                // do NOT allow this so that gamecircle event handling gets screwed up!
                // The request is refused while busy, whether or not GameCircle is on.
                return;
            }
        }
        // A negative count comes from late replies after a forced reset; adding its absolute value
        // brings it back to zero so the done test below works.
        if (m_onlineUpdateCount < 0)
        {
            SetOnlineUpdateCount("Reset negative", -m_onlineUpdateCount);
        }

        Debug.Log("Filling leaderboard: " + boardid, "LB");

        // The board is emptied before any fetch starts, so each callback rebuilds it from nothing;
        // old records are dropped, not merged.
        m_leaderboards[boardid] = null;

        m_bLastWasFriendsOnly = bFriendsOnly;
        m_lastLB = boardid;

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!Application.isEditor && m_bAZGameCircle)
            {
                Debug.Log("** Getting gamecircle scores", "LB");
                bFriendsOnly = false;

                SetOnlineUpdateCount("GameCircle request scores", 1);
                // These handlers are subscribed for this one request; OnGotLeaderboards and
                // ReceivedGameCircleScoresFailed both remove them so a later request does not
                // trigger them twice.
                AGSLeaderboardsClient.RequestLeaderboardsFailedEvent += ReceivedGameCircleScoresFailed;
                AGSLeaderboardsClient.RequestLeaderboardsSucceededEvent += OnGotLeaderboards;
                AGSLeaderboardsClient.RequestLeaderboards();
            }

            if (AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn())
            {
                AutoCreatedSingleton<JALVANEXFacebook>.Instance.getScores(FBScoresLoaded);
                SetOnlineUpdateCount("FB", 1);
            }
        }

        // If nothing was started, for example offline or in the editor without Facebook,
        // completion is reported right away.
        if (m_onlineUpdateCount <= 0)
        {
            HandleScoresDone();
        }
    }

    /// <summary>
    /// Adds newRec to the board's sorted list and moves the lastRec cursor so the next record can
    /// be placed without rescanning from the head. Example: list 100, 80, 50, inserting 80 with a
    /// null cursor: the scan passes 100 and 80 (both at least 80) and stops at 50, so the new 80
    /// goes between the old 80 and 50, after existing equal scores.
    /// </summary>
    private void InsertScore(string lb, ref PlayerRec lastRec, PlayerRec newRec)
    {
        if (!m_leaderboards.ContainsKey(lb) || m_leaderboards[lb] == null)
        {
            // first score in the list!
            m_leaderboards[lb] = newRec;
            lastRec = newRec;
            return;
        }

        // find where to splice this "new" score into the scoretables
        PlayerRec scan = null;
        // A scan that starts from the cursor only moves forward, so this shortcut places correctly
        // only scores no higher than the cursor's.
        if (lastRec != null)
        {
            // lastRec is used for efficiency to not scan the list from start each time since we assume scores will come in the same order each time
            scan = lastRec.next;
        }
        else
        {
            scan = m_leaderboards[lb];
        }
        while (scan != null && scan.score >= newRec.score)
        {
            lastRec = scan;
            scan = scan.next;
        }

        if (scan == null)
        {
            // story is just lower than all other scores!
            if (lastRec != null)
            {
                lastRec.next = newRec;
            }				

            newRec.prev = lastRec;
            lastRec = newRec;
        }
        else
        {
            newRec.next = scan;
            newRec.prev = lastRec;
            scan.prev = newRec;
            // When the new record becomes the head, lastRec stays null, so the next insertion
            // scans from the head again.
            if (lastRec != null)
            {
                lastRec.next = newRec;
                lastRec = newRec;
            }
            else
            {
                // got the top score of the list now
                m_leaderboards[lb] = newRec;
            }
        }
    }

    private void DebugScores(string lb)
    {
        // Counted like a real fetch so IsUpdating reports true until the fake result arrives.
        SetOnlineUpdateCount("DebugScores", 1);
        GameObject go = new GameObject("debug_" + lb);
        MonoBehaviour mo = go.AddComponent<MonoBehaviour>();
        mo.StartCoroutine(DebugScoresResult(lb, mo));
    }
    public IEnumerator DebugScoresResult(string lb, MonoBehaviour mo)
    {
        float start = JALVANEXTime.realtimeSinceStartup;
        // Waits one second of real time before producing data, to act like a network round trip.
        while (JALVANEXTime.realtimeSinceStartup - start < 1.0f)
        {
            yield return 1;
        }

        SetOnlineUpdateCount("Debug Scores result", -1);
        PlayerRec lastRec = null;

        const int targetPos = 5;
        int myscore = GetMyHighscore(lb);
        int lastScore = 999999;

        // Builds 25 fake records with falling scores: each is drawn from half the previous score
        // up to the previous score, so the list comes in already sorted and the cursor shortcut
        // stays valid.
        for (int ii = 0; ii < 25; ++ii)
        {
            PlayerRec rec = new PlayerRec();
            rec.rank = ii + 1;
            rec.source = eSource.GameCenter;
            rec.score = UnityEngine.Random.Range(lastScore / 2, lastScore);
            lastScore = rec.score;
            if (ii == targetPos)
            {
                if (rec.score > GetMyHighscore(lb))
                {
                    AddHighScore(lb, rec.score);
                }
                // The fake player score is set one above the sixth record, so the "ME!" entry
                // lands just above it.
                myscore = rec.score + 1;
            }

            if (m_bLastWasFriendsOnly)
            {
                m_bFoundFriends |= m_bLastWasFriendsOnly;
                rec.displayName = "test friend " + ii;
            }
            else
            {
                rec.displayName = "test dude " + ii;
            }

            Debug.Log("debug SCORE: " + rec.displayName + " / " + rec.score, "LB");

            InsertScore(lb, ref lastRec, rec);
        }

        if (myscore > 0)
        {
            // insert myscore
            PlayerRec rec = new PlayerRec();
            rec.rank = 0;
            rec.source = eSource.GameCenter;
            rec.score = myscore;
            rec.displayName = "ME!";
            // The cursor is reset because the player's score is higher than the last fake record
            // and must be placed by scanning from the head.
            lastRec = null; // force it to find right place
            InsertScore(lb, ref lastRec, rec);
        }

        if (m_onlineUpdateCount <= 0)
        {
            HandleScoresDone();
        }

        GameObject.Destroy(mo.gameObject);
    }
    private void FBScoresLoaded(string err, List<object> scores)
    {
        // The counter is lowered first, on both success and error, so a failed Facebook request
        // still lets completion fire.
        SetOnlineUpdateCount("FBScoresLoaded", -1);

        if (err != null)
        {
            Debug.LogError("FB scores err: " + err);

            // hmmm..nothing loaded? oh well
            // report back anyway
            if (m_onlineUpdateCount <= 0)
            {
                HandleScoresDone();
            }
            return;
        }
        Debug.Log("FB scores received", "FB");
        m_bFoundFriends = true;

        PlayerRec lastRec = null;
        string lb = m_lastLB;
        // The cursor starts empty, so the first merged score is scanned from the top.
        if (!m_leaderboards.ContainsKey(lb))
        {
            m_leaderboards[lb] = null;
        }

        for (int ii = 0; ii < scores.Count; ++ii)
        {
            object score = scores[ii];
            Dictionary<string, object> dict = score as Dictionary<string, object>;
            var user = dict.SafeGet("user") as Dictionary<string, object>;
            // The score is unboxed as long and then narrowed to int below; rank is the position in
            // the returned list, counting from 1.
            float scoreVal = (long)dict.SafeGet("score");
            string name = user.SafeGetString("name");
            string id = user.SafeGetString("id");

            PlayerRec pr = new PlayerRec();
            pr.source = eSource.Facebook;
            pr.score = (int)scoreVal;
            pr.displayName = name;
            pr.id = id;
            pr.rank = ii + 1;

            // Only a better score from the player's own record is added to the local history, so
            // online results can raise the stored best but never lower it.
            if (pr.IsMe && pr.score > GetMyHighscore(lb))
            {
                AddHighScore(lb, pr.score);
            }

            InsertScore(lb, ref lastRec, pr);
        }

        if (m_onlineUpdateCount <= 0)
        {
            HandleScoresDone();
        }
    }

    private void OnLeaderboardLoaded(RRGXBoxLiveBridge.LeaderBoardRow[] rows, RRGXBoxLiveBridge.LeaderBoardRow playerRow)
    {
        PlayerRec lastRec = null;
        string lb = m_lastLB;

        if (!m_leaderboards.ContainsKey(lb))
        {
            m_leaderboards[lb] = null;
        }

        if (rows != null)
        {
            foreach (var row in rows)
            {
                Debug.Log("XBL SCORE: " + row.gamerTag + " / " + row.scoresData[0], "LB");
                PlayerRec pr = new PlayerRec();
                pr.source = eSource.XBoxLive;
                // If the text does not parse, TryParse leaves the score at 0 and the row is still
                // inserted.
                int.TryParse(row.scoresData[0], out pr.score);
                pr.displayName = row.gamerTag;
                pr.id = row.gamerTag;
                pr.rank = (int)row.rank;

                if (pr.IsMe && pr.score > GetMyHighscore(lb))
                {
                    AddHighScore(lb, pr.score);
                }

                InsertScore(lb, ref lastRec, pr);
            }
        }
           
        // The counter is lowered after the rows are added, and also when rows is null.
        SetOnlineUpdateCount("XBL", -1);
        if (m_onlineUpdateCount <= 0)
        {
            HandleScoresDone();
        }
    }

    public void StartOverClosestScores()
    {
    }

    /// <summary>
    /// Walks to the first record whose score is at most the given score and returns the record just
    /// above it, the lowest score that still beats it. Example: list 100, 80, 50 with score 70
    /// stops at 50 and returns 80; score 120 returns null because 100 has no prev; score 10 returns
    /// null because the walk runs off the end. A board that is missing from the dictionary also
    /// returns null.
    /// </summary>
    public PlayerRec FindNextClosestScore(string leaderboard, int score)
    {
        if (!m_leaderboards.ContainsKey(leaderboard))
        {
            return null;
        }
        PlayerRec head = m_leaderboards[leaderboard];

        while (head != null && head.score > score)
        {
            head = head.next;
        }

        if (head == null || (head.score > score))
        {
            return head;
        }



        return head.prev;
    }

    private void HandleScoresDone()
    {
        Debug.Log("Calling updated done", "LB");
        if (m_UpdatesDone != null)
        {
            m_UpdatesDone();
        }
        Debug.Log("Done Calling updated done", "LB");
    }

    public int GetMyHighscore()
    {
        return GetMyHighscore(m_lastLB);
    }
    public int GetMyHighscore(int leaderboard)
    {
        return GetMyHighscore(leaderboard.ToString());
    }
    /// <summary>
    /// The player's best is history slot 0, stored under a key such as "lb_&lt;board&gt;_0"; it is
    /// read from PlayerExtra, so it is not affected by clearing or rebuilding m_leaderboards.
    /// </summary>
    public int GetMyHighscore(string leaderboard)
    {
        return AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(leaderboard, 0)].AsInt();
    }

    /// <summary>
    /// Keeps the last m_numLastHighScores slots sorted from high to low by inserting the score and
    /// shifting lower ones down. Example: [90, 70, 50, 30, 10] plus 60 sets slot 2 to 60 and
    /// carries 50 into slot 3 and 30 into slot 4, and 10 drops off. A score below every slot is not
    /// stored, and a score equal to a slot goes in front of it, so the history can hold duplicates.
    /// </summary>
    private void AddHighScore(string leaderboard, int score)
    {
        int carry = -1;
        for (int ii = 0; ii < m_numLastHighScores; ++ii)
        {
            int curScore = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(leaderboard, ii)].AsInt();
            if (carry >= 0)
            {
                int tmp = curScore;
                AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(leaderboard, ii)].SetValue(carry);
                carry = tmp;
            }
            else if (score >= curScore)
            {
                carry = curScore;
                AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(leaderboard, ii)].SetValue(score);
            }
        }
    }

    public int[] GetHighScoresHistory()
    {
        return GetHighScoresHistory(m_lastLB);
    }
    public int[] GetHighScoresHistory(string lb)
    {
        // Returns a new array filled from stored values, so changing it does not change the stored
        // history.
        int[] scores = new int[m_numLastHighScores];
        for (int ii = 0; ii < m_numLastHighScores; ++ii)
        {
            scores[ii] = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(lb, ii)].AsInt();
        }
        return scores;
    }

    private string GetLBKey(string leaderboard, int history)
    {
        return "lb_" + leaderboard + "_" + history;
    }

    /// <summary>
    /// this must return true we need to check the online submit as well and wait for callback
    /// </summary>
    public bool SubmitHighScore(string leaderboard, int score, RRGXBoxLiveBridge.LeaderboardAggregation agg = RRGXBoxLiveBridge.LeaderboardAggregation.Invalid)
    {
        // The local history is updated before any online submit, so GetMyHighscore reflects the
        // new score even if every submit fails.
        AddHighScore(leaderboard, score);

        if (AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn())
        {
            ++m_submitCount;
            // Facebook receives GetMyHighscore(), the stored best of the board last passed to
            // CombineLeaderboards, not the score given to this call.
            AutoCreatedSingleton<JALVANEXFacebook>.Instance.postScore(GetMyHighscore(), delegate(string errString)
            {
                if (errString != null)
                {
                    Debug.LogError("FB score post failed: " + errString);
                }
                SubmitDone(leaderboard);
            });
        }

        if (m_bAZGameCircle)
        {
            ++m_submitCount;
            Debug.Log("GameCirlce Submit score: " + score + " / " + (long)score, "LB");
            // Completion arrives through SubmitScoreSucceededEvent or SubmitScoreFailedEvent,
            // which were subscribed in the constructor.
            AGSLeaderboardsClient.SubmitScore(leaderboard, score);
        }

        if (Application.isEditor)
        {
            ++m_submitCount;
            // In the editor a fake submit is counted and finished after one second on the player
            // object's coroutine, so m_SubmitsDone still fires.
            AutoCreatedSingleton<JALVANEXPlayer>.Instance.StartCoroutine(DebugSubmitScore(score, leaderboard));
        }

        // Submits are counted apart from fetches, so neither holds back the other's callback. If
        // no online submit was started, m_SubmitsDone fires at once.
        if (m_submitCount <= 0 && m_SubmitsDone != null)
        {
            m_SubmitsDone();
        }
        return true;
    }
    IEnumerator DebugSubmitScore(int score, string lb)
    {
        float start = JALVANEXTime.realtimeSinceStartup;
        while (JALVANEXTime.realtimeSinceStartup - start < 1.0f)
        {
            yield return 1;
        }

        SubmitDone(lb);
    }
    private void ReceivedGameCircleName(AGSPlayer profile)
    {
        Debug.Log("My AMZ name: " + profile.alias, "LB");
        m_AZGameCircleName = profile.alias;
    }

    private void GameCircleReady()
    {
        Debug.Log("GameCircle ready!", "LB");
        m_bAZGameCircle = true;
        // The reply arrives through PlayerReceivedEvent and fills m_AZGameCircleName.
        AGSPlayerClient.RequestLocalPlayer();
    }

    private void OnGotLeaderboards(List<AGSLeaderboard> lbs)
    {
        // Both handlers are removed before the results are used, so they run once per request
        // whether the board is found or not.
        AGSLeaderboardsClient.RequestLeaderboardsFailedEvent -= ReceivedGameCircleScoresFailed;
        AGSLeaderboardsClient.RequestLeaderboardsSucceededEvent -= OnGotLeaderboards;
        foreach (var lb in lbs)
        {
            UnityEngine.Debug.Log(" LB: " + lb.id + " - " + lb.name);
            if (lb.id == m_lastLB)
            {
                ReceivedGameCircleScores(lb.scores);
                return;
            }
        }
        // When no returned board id equals m_lastLB, the request goes down the failure path so the
        // fetch counter is still lowered.
        ReceivedGameCircleScoresFailed("lb " + m_lastLB + " not found");
    }
    private void ReceivedGameCircleScoresFailed(string err)
    {
        AGSLeaderboardsClient.RequestLeaderboardsFailedEvent -= ReceivedGameCircleScoresFailed;
        AGSLeaderboardsClient.RequestLeaderboardsSucceededEvent -= OnGotLeaderboards;
        SetOnlineUpdateCount("ReceivedGameCircleScoresFailed", -1);
        Debug.LogError("Failed to retreive GameCircle scores: " + err);
        if (m_onlineUpdateCount <= 0)
        {
            HandleScoresDone();
        }
    }
    private void ReceivedGameCircleScores(List<AGSScore> scores)
    {
        SetOnlineUpdateCount("ReceivedGameCircleScores", -1);
        Debug.Log("Gamcircle scores recv", "LB");

        // The friends flag is set only if the last request asked for friends, even though
        // GameCircle fetches ignore that setting.
        m_bFoundFriends |= m_bLastWasFriendsOnly;

        PlayerRec lastRec = null;
        string lb = m_lastLB;
        if (!m_leaderboards.ContainsKey(lb))
        {
            m_leaderboards[lb] = null;
        }

        foreach (AGSScore score in scores)
        {
            Debug.Log("score: " + score.ToString(), "LB");

            // add this new score to the datastruct
            PlayerRec pr = new PlayerRec();
            pr.source = eSource.AZGameCircle;
            pr.score = (int)score.scoreValue;
            pr.displayName = score.playerAlias;
            pr.id = score.playerAlias;
            pr.rank = score.rank;

            if (pr.IsMe && pr.score > GetMyHighscore(lb))
            {
                AddHighScore(lb, pr.score);
            }

            InsertScore(lb, ref lastRec, pr);
        }
        if (m_onlineUpdateCount <= 0)
        {
            HandleScoresDone();
        }
    }

    private void SubmitDoneNoArg()
    {
        SubmitDone("na");
    }

    private void GCSubmitDone(string lb)
    {
        Debug.Log("Done w/ GC submit: " + lb, "LB");
        SubmitDone(lb);
    }                          

    /// <summary>
    /// Lowers the submit counter and fires m_SubmitsDone once it reaches zero or below; the lb
    /// argument is used only for logging.
    /// </summary>
    private void SubmitDone(string lb)
    {
        --m_submitCount;
        Debug.Log("Submit done: " + lb + " count: " + m_submitCount, "LB");
        if (m_submitCount <= 0 && m_SubmitsDone != null)
        {
            m_SubmitsDone();
        }
    }
    /// <summary>
    /// This overload matches the GameCircle failure event, which passes the board first; both
    /// failure paths lower m_submitCount like a success.
    /// </summary>
    private void SubmitFailed(string lb, string err)
    {
        SubmitFailed(err);
    }
    private void SubmitFailed(string err)
    {
        --m_submitCount;
        Debug.LogError("Submit FAILED: " + err + " count: " + m_submitCount);
        if (m_submitCount <= 0 && m_SubmitsDone != null)
        {
            m_SubmitsDone();
        }
    }

    /// <summary>
    /// Steps back up to n / 2 records, then returns at most n records from there going forward. When
    /// dude is near the top, the window therefore holds more records below than above it.
    /// </summary>
    public List<PlayerRec> GetNAroundRecord(PlayerRec dude, int n)
    {
        if (dude == null)
        {
            return null;
        }

        List<PlayerRec> scores = new List<PlayerRec>();

        // get to the first one of the set
        for (int ii = 0; ii < n / 2; ++ii)
        {
            // Stops early at the head, which is how a window near the top ends up with more
            // records below than above.
            if (dude.prev != null)
            {
                dude = dude.prev;
            }
            else
            {
                break;
            }
        }

        // return the list starting one before our score and going forwards
        for (int ii = 0; ii < n; ++ii)
        {
            if (dude != null)
            {
                scores.Add(dude);
                dude = dude.next;
            }
            else
            {
                break;
            }
        }
        return scores;
    }

    /// <summary>
    /// Places the window on the last record scoring above the given score, or on the head if none
    /// does. Example: list 100, 80, 50 with score 70 centers on 80. An empty board gives a null
    /// start, and GetNAroundRecord then returns null.
    /// </summary>
    public List<PlayerRec> GetNAroundScore(string lb, int n, int score)
    {
        if (!m_leaderboards.ContainsKey(lb))
        {
            Debug.LogError("Could not find leaderboard: " + lb);
            return null;
        }
        PlayerRec dude = m_leaderboards[lb];
        PlayerRec lastDude = dude;

        // find where we actually are
        while (dude != null && dude.score > score)
        {
            lastDude = dude;
            dude = dude.next;
        }

        return GetNAroundRecord(lastDude, n);
    }

    public PlayerRec GetMe(string lb)
    {
        // The dictionary indexer throws if the board key is missing; GetNAroundMe checks for the
        // key before calling this.
        PlayerRec dude = m_leaderboards[lb];
        string id = string.Empty;
        eSource src = eSource.NUM_SOURCES;
        // id stays empty, so the condition reduces to stopping at the first record for which IsMe
        // is true; null is returned when no record matches.
        while (dude != null && ((id != string.Empty && dude.source != src && dude.id != id) || (id == string.Empty && !dude.IsMe)))
        {
            dude = dude.next;
        }
        return dude;
    }

	public List<PlayerRec> GetNAroundMe(string lb, int n)
	{
		if (!m_leaderboards.ContainsKey(lb))
		{
			Debug.LogError("Could not find leaderboard: " + lb);
			return null;
		}

		PlayerRec meDude = GetMe(lb);
		if (meDude == null)
		{
			// we're not on the leaderboards?!
			int myscore = GetMyHighscore(lb);
			Debug.Log("my score: " + myscore, "LB");
			// find our slot
			return GetNAroundScore(lb, n, myscore);
		}
		else
			return GetNAroundRecord(meDude, n);
	}

    public void DebugShowScores(string lbid)
    {
        if (m_leaderboards.ContainsKey(lbid))
        {
            // The printed rank is the position in the list, not the rank field of each record.
            int rank = 1;
            PlayerRec pr = m_leaderboards[lbid];
            while (pr != null)
            {
                Debug.Log(rank + ". " + pr.displayName + "  :  " + pr.score, "LB");
                rank++;
                pr = pr.next;
            }
        }
        else
        {
            Debug.LogError("No lb \"" + lbid + "\" found");
        }
    }
}
