/*
 * Schedules creep spawns during an invasion. Emitters, prefabs and request settings are three
 * parallel lists that share one index. ConstructRequests expands each request into one timed entry
 * per creep and sorts the entries by time. Update then walks that sorted list as its clock
 * advances. The expanded list is cached, so edits made through Add, Remove, Clear or CreepRequest
 * reach the schedule only after ReconstructRequests.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ScheduleCreeps.
/// </summary>
public class ScheduleCreeps : MonoSingleton<ScheduleCreeps>
{
	[System.Serializable]
	public class _CreepRequest
	{
		public float m_emitTime;
		public float m_emitDelay;
		public int m_numEmit;

		public _CreepRequest()
		{
			m_numEmit = 1;
		}

		public _CreepRequest(float emitTime, float emitDelay, int numEmit)
		{
			m_emitTime = emitTime;
			m_emitDelay = emitDelay;
			m_numEmit = numEmit;
		}
	}

	/// <summary>
	/// One expanded spawn: its fire time, the parallel-list index it came from, and whether it is
	/// the first creep of its request. It is also its own comparer and orders by time only, so
	/// List.Sort gives entries with equal times no fixed order.
	/// </summary>
	private struct ActiveRequest : IComparer<ActiveRequest>
	{
		public static readonly ActiveRequest s_comparer = new ActiveRequest();

		public float m_emitTime;
		public int m_index;
		public bool m_first;

		public ActiveRequest(float emitTime, int index, bool first)
		{
			m_emitTime = emitTime;
			m_index = index;
			m_first = first;
		}

		public int Compare(ActiveRequest a, ActiveRequest b)
		{
			if (a.m_emitTime < b.m_emitTime) return -1;
			if (a.m_emitTime > b.m_emitTime) return 1;
			return 0;
		}
	}

    public string m_schedulePath;

	public List<EmitCreeps> m_creepEmitters = new List<EmitCreeps>();
	public List<GameObject> m_creepPrefabs = new List<GameObject>();
	public List<_CreepRequest> m_creepRequests = new List<_CreepRequest>();

	/// <summary>
	/// Index into the sorted schedule of the next entry Update has not handled; it only ever
	/// increases.
	/// </summary>
	private int m_hintIdx;
	/// <summary>
	/// Schedule seconds elapsed, counted only on frames that pass Update's level checks.
	/// </summary>
	private float m_currentTime;

	private List<ActiveRequest> _m_activeRequests;

	public int Count { get { return m_creepRequests.Count; } }

	public void GetFirstLastEmitTimes(out float first, out float last)
	{
		first = 99999;
		last = 0;

		var requests = Requests;
		for (int i = 0; i < requests.Count; i++)
		{
			var request = requests[i];
			var time = request.m_emitTime - m_currentTime;
			if (time < first) first = time;
			else if (time > last) last = time;
		}
	}

	/// <summary>
	/// Gets the requests.
	/// </summary>
	/// <value>The requests.</value>
	List<ActiveRequest> Requests
	{
		get
		{
			ConstructRequests();
			return _m_activeRequests;
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

    private void Start()
    {
		ConstructRequests();

		List<string> unitsToPreload = new List<string>();
		foreach (var creepPrefab in m_creepPrefabs)
		{
			var unit = creepPrefab.GetComponent<UnitBase>();
			if (unit != null)
			{
				unitsToPreload.Add(unit.m_assetRegistryID);
			}
		}

		UnitAssetRegistry.Instance.PreloadResources(unitsToPreload);
    }

	/// <summary>
	/// Called prior to destroying the object.
	/// </summary>
	private void OnDestroy ()
	{
		m_creepEmitters = null;
		m_creepPrefabs = null;
		m_creepRequests = null;
		_m_activeRequests = null;
	}

	/// <summary>
	/// Builds only when nothing is cached. Each non-null emitter adds NumEmit entries spaced by
	/// EmitDelay. For example, time 2, delay 0.5 and count 3 give entries at 2, 2.5 and 3, and only
	/// the first is flagged. The emitter is then marked Scheduled.
	/// </summary>
	private void ConstructRequests()
	{
		if (_m_activeRequests == null)
		{
			int numCreeps = 0;
			for (int i = 0; i < m_creepRequests.Count; i++)
			{
				numCreeps += m_creepRequests[i].m_numEmit;
			}

			_m_activeRequests = new List<ActiveRequest>(numCreeps);
			for (int i = 0; i < m_creepEmitters.Count; ++i)
			{
				if (i >= m_creepEmitters.Count) break;
				EmitCreeps emitter = m_creepEmitters[i];
				if (emitter != null)
				{
					var request = m_creepRequests[i];

					float time = request.m_emitTime;
					float delay = request.m_emitDelay;
					bool first = true;
					for (int j = 0; j < request.m_numEmit; j++)
					{
						_m_activeRequests.Add(new ActiveRequest(time, i, first));
						first = false;
						time += delay;
					}

					emitter.Scheduled = true;
				}
			}

			_m_activeRequests.Sort(ActiveRequest.s_comparer);
		}
	}

	public void ReconstructRequests()
	{
		_m_activeRequests = null;
		ConstructRequests();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// With no level, no invasion yet, game over or the timer paused, the clock stays frozen.
		if (MonoSingleton<LevelSetup>.Instance == null)
			return;
		
		if (!MonoSingleton<LevelSetup>.Instance.InvasionStarted || MonoSingleton<LevelSetup>.Instance.GameOver || MonoSingleton<LevelSetup>.Instance.m_bPauseTimer)
			return;

		float lastTime = m_currentTime;

		var requests = Requests;
		if (requests == null)
		{
			Debug.Log("Something went wrong.  Trying to update requests w/ no request list.");
			return;
		}

		m_currentTime += Time.deltaTime;

		// Fires entries whose time lies between the previous clock value and the new one. For
		// example, 1.9 plus a 0.2 frame gives 2.1: an entry at 2 fires and one at 2.5 stops the
		// loop. An entry earlier than the previous clock value is stepped past without emitting.
		while (m_hintIdx < requests.Count)
		{
			ActiveRequest request = requests[m_hintIdx];

			// While capped, the loop stops without advancing the index, although the clock has
			// already moved this frame.
			if (MonoSingleton<LevelSetup>.Instance.Capped)
			{
				break;
			}

			if (request.m_emitTime < m_currentTime)
			{
				if (request.m_emitTime >= lastTime)
				{
					EmitCreeps emitter = m_creepEmitters[request.m_index];
					emitter.EmitCreep(m_creepPrefabs[request.m_index]);

					// Only the first creep of each request puts a radar blip at the emitter.
					if (request.m_first)
					{
						HUDManager.Hud.RadarBlip(emitter.transform.position);
					}
				}
			}
			else
			{
				break;
			}

			m_hintIdx++;
		}
	}

	#region Interface Clear/Add/Remove/Request
	/// <summary>
	/// Handle on one index of the three shared lists. Its setters write straight into those lists,
	/// and _CreepRequest is a class, so its fields change in place. A default instance has null
	/// lists and reports Valid as false.
	/// </summary>
	public struct CreepRequest
	{
		int m_index;
		List<EmitCreeps> m_creepEmitters;
		List<GameObject> m_creepPrefabs;
		List<_CreepRequest> m_creepRequests;

		public CreepRequest (int index, List<EmitCreeps> creepEmitters, List<GameObject> creepPrefabs, List<_CreepRequest> creepRequests)
		{
			m_index = index;
			m_creepEmitters = creepEmitters;
			m_creepPrefabs = creepPrefabs;
			m_creepRequests = creepRequests;
		}

		_CreepRequest Request
		{
			get { return m_creepRequests[m_index]; }
		}

		public float EmitTime
		{
			get { return Request.m_emitTime; }
			set { Request.m_emitTime = value; }
		}

		public int NumEmit
		{
			get { return Request.m_numEmit; }
			set { Request.m_numEmit = value; }
		}

		public float EmitDelay
		{
			get { return Request.m_emitDelay; }
			set { Request.m_emitDelay = value; }
		}

		public EmitCreeps Emitter
		{
			get { return m_creepEmitters[m_index]; }
			set { m_creepEmitters[m_index] = value; }
		}

		public GameObject Prefab
		{
			get { return m_creepPrefabs[m_index]; }
			set { m_creepPrefabs[m_index] = value; }
		}

		public bool Valid { get { return (m_creepRequests != null); } }
	}

	public void Clear()
	{
		m_creepRequests.Clear();
		m_creepEmitters.Clear();
		m_creepPrefabs.Clear();
	}

	/// <summary>
	/// Appends to all three lists together so one index keeps matching the emitter, its prefab and
	/// a default one-creep request.
	/// </summary>
	public void Add(EmitCreeps emitter)
	{
		m_creepRequests.Add(new _CreepRequest());
		m_creepEmitters.Add(emitter);
		m_creepPrefabs.Add(emitter.m_creepPrefab);
	}

	public void Remove(int index)
	{
		if (index >= 0 && index < m_creepRequests.Count)
		{
			m_creepRequests.RemoveAt(index);
			m_creepEmitters.RemoveAt(index);
			m_creepPrefabs.RemoveAt(index);
		}
	}

	public CreepRequest Request(int index)
	{
		if (index >= 0 && index < m_creepRequests.Count)
		{
			return new CreepRequest(index, m_creepEmitters, m_creepPrefabs, m_creepRequests);
		}

		return new CreepRequest();
	}
	#endregion
}
