/*
 * The board clock that drives every part in ticks. While heartbeats are on, Update builds up frame
 * time and runs as many fixed-length ticks as fit. Each tick raises BeginOfTick, SignalTriggered
 * and EndOfTick in that order, so parts compute outputs before end-of-tick handlers read them.
 * Explosives under the board end the game as a loss, after which the heartbeats are stopped or
 * kept according to a flag.
 */
using UnityEngine;

public class Circuit : MonoBehaviour 
{
	private float _Timer;

	private Timer[] _AllTimers;

	public int TickCount
	{
		get; internal set;
	}

	[SerializeField]
	private bool _Heartbeats = true;

	[SerializeField]
	private float _Frequency = 10;

	public event SimpleHandler BeginOfTick;
	public event SimpleHandler EndOfTick;
	public event SimpleHandler SignalTriggered;
	public event SimpleHandler WinCallback;
	public event SimpleHandler LoseCallback;

	public event SimpleHandler OnActivateHeartbeats;
	public event SimpleHandler OnDeactivateHeartbeats;
	
	public bool FastForward { get; set; }

	public bool Heartbeats
	{
		get
		{
			// Always false in edit mode, so the clock never runs in the editor.
			return Application.isPlaying && _Heartbeats;
		}
		set
		{
			// The activate and deactivate events fire only on a real change; assigning the current
			// value raises neither.
			if (_Heartbeats != value)
			{
				if (value)
				{
					if (OnActivateHeartbeats != null)
					{
						OnActivateHeartbeats();
					}
				}
				else
				{
					if (OnDeactivateHeartbeats != null)
					{
						OnDeactivateHeartbeats();
					}
				}
			}
			
			_Heartbeats = value;
		}
	}

	public float Frequency { get { return _Frequency; } }

	public bool IsPlaying { get; private set; }

	[SerializeField]
	private bool _StopHeartbeatsOnWin = true;

	[SerializeField]
	private bool _StopHeartbeatsOnLose = true;
	
	private void Win()
	{
		if (WinCallback != null)
		{
			WinCallback();
		}

		// This turns off the heartbeats, which will 
		// effectively turn off all displays on the board
		Heartbeats = ! _StopHeartbeatsOnWin;
	}

	private void Lose()
	{
		if (LoseCallback != null)
		{
			LoseCallback();
		}

		// The stop flag inverts into the new value: true turns the heartbeats off and false keeps
		// them running.
		Heartbeats = !_StopHeartbeatsOnLose;
	}

	void Awake()
	{
		// Runs in Awake so MetaGame is loaded before any Start method on the board.
		MetaGame.EnsureLoaded();
	}

	void Start()
	{
		// Auto-link to all exploders
		foreach (var explosive in GetComponentsInChildren<Explosive>())
		{
			// Only explosives already under the board when Start runs are linked.
			explosive.ExplodedEvent.AddListener(() => Lose());
		}
	}

	void Update()
	{
		if (Heartbeats)
		{
			float deltaTime = Time.deltaTime;

			if (FastForward) deltaTime *= 10f; 

			_Timer += deltaTime;

			// At the default 10 Hz a tick lasts 0.1 seconds.
			var wait = (1f / _Frequency);

			// A long frame runs several ticks and keeps the rest: a 0.25 second frame gives two
			// ticks and carries 0.05. With FastForward, a 0.02 second frame counts as 0.2, which
			// is also two ticks.
			while(_Timer >= wait)
			{
				_Timer -= wait;

				TickCount++;

				if (BeginOfTick != null) BeginOfTick();

				if (SignalTriggered != null) SignalTriggered();

				if (EndOfTick != null) EndOfTick();
			}
		}
	}
}
