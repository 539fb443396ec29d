/*
 * A meter part that charges while its single input is on and drains while it is off, showing the
 * charge as lit bars. ComputeOutputState caches the input, and OnEndOfTick, run after each tick's
 * signal pass, uses that cached value to move a counter kept in tick units. It then turns the
 * counter into a bar count and repaints through UpdateBars. Start seeds the counter from the
 * serialized lit count.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public sealed class Accumulator : PartBase
{
	[SerializeField]
	private Transform _InputConnector, _OutputConnector;
	[SerializeField]
	private Transform _BarsRoot;

	[SerializeField]
	private int _TotalBarCount = 2;

	[SerializeField]
	private float _TotalBarHeight = 0.0220511f;
	[SerializeField]
	private float _BarsSpacing = 0.0006f;

	[SerializeField]
	private int _TicksPerBar = 9;
	[SerializeField]
	private int _FillSpeed = 9;
	[SerializeField, FormerlySerializedAs("_Divider")]
	private int _DrainSpeed = 1;

	/// <summary>
	/// Serialized so that a starting lit count set in the editor carries into play, where Start
	/// converts it to counter ticks.
	/// </summary>
	[SerializeField]
	private int _LitBarCount;
	/// <summary>
	/// Charge in ticks, held between 0 and TotalBarCount * TicksPerBar.
	/// </summary>
	private int _Counter;

	[SerializeField]
	private bool _OnWhenFull;

	[SerializeField]
	private Material 
		_LitBarMaterial,
		_UnlitBarMaterial;
	
	[SerializeField]
	private UnityEngine.Events.UnityEvent
		_Gained1BarEvent, _Lost1BarEvent;

	public int LitBarCount { get { return _LitBarCount; } }
	public int TotalBarCount { get { return _TotalBarCount; } }

	private bool _LastInputState;



	public override Transform[] InputConnectors
	{
		get { return new[]{_InputConnector}; }
	}

	public override Transform[] OutputConnectors
	{
		get { return new[]{_OutputConnector}; }
	}

	public override int NumInputs
	{
		get { return 1; }
	}

	protected override bool ComputeOutputState ()
	{
		_LastInputState = LastInputStates.First().State;

		// A live input always gives a live output; otherwise _OnWhenFull decides whether a full
		// meter or any lit bar is needed.
		if (_LastInputState)
			return true;
		
		if (_OnWhenFull)
			return _LitBarCount >= _TotalBarCount;
		
		return _LitBarCount != 0;
	}

	void OnEndOfTick()
	{
		// With the defaults, 2 bars of 9 ticks each, the meter is full at 18.
		var fullCounter = _TotalBarCount * _TicksPerBar;
		if (_LastInputState)
		{
			_Counter += _FillSpeed;

			if (_Counter > fullCounter)
				_Counter = fullCounter;
		}
		else
		{
			_Counter -= _DrainSpeed;

			if (_Counter < 0)
				_Counter = 0;
		}

		// Rounds to the nearest bar: with 9 ticks per bar a counter of 13 gives 1.44, so 1 bar,
		// and 14 gives 1.56, so 2 bars.
		var targetLitCount = Mathf.RoundToInt((float)_Counter / _TicksPerBar);
		var deltaBar = targetLitCount - _LitBarCount;
		if (deltaBar != 0)
		{
			_LitBarCount = targetLitCount;
			UpdateBars();

			// Only one event fires per tick, however many bars the count moved by.
			if (deltaBar < 0 && _Lost1BarEvent != null)
			{
				_Lost1BarEvent.Invoke();
			}
			else if(deltaBar > 0 && _Gained1BarEvent != null)
			{
				_Gained1BarEvent.Invoke();
			}
		}
	}

	void UpdateBars()
	{
		// Fix Children
		if (_TotalBarCount != _BarsRoot.childCount)
		{
			for (int i = _BarsRoot.childCount - 1; i >= _TotalBarCount; i--)
			{
				var bar = _BarsRoot.GetChild(i);
				if (Application.isPlaying)
				{
					// Destroy is deferred to the end of the frame, so unparenting first makes
					// childCount drop at once for the loop below.
					bar.parent = null;
					UnityEngine.Object.Destroy(bar.gameObject);
				}
			}
            
            for (int i = _BarsRoot.childCount; i < _TotalBarCount; i++)
			{
				// New bars are clones of child 0, so the root needs at least one bar present.
				var bar = Instantiate(_BarsRoot.GetChild(0));
				bar.SetParent(_BarsRoot, false);
            }

            for (int i = 0; i < _TotalBarCount; i++)
			{
				var barTransform = _BarsRoot.GetChild(i);

				var barPosition = barTransform.localPosition;
                // Bars are spread evenly around y = 0: with 2 bars, height 0.0220511 and spacing
                // 0.0006 the pitch is 0.01132555, giving y of about -0.00566 and +0.00566.
                barPosition.y = (_TotalBarHeight + _BarsSpacing) / _TotalBarCount * (i - .5f * (_TotalBarCount - 1));
				barTransform.localPosition = barPosition;

				var barScale = barTransform.localScale;
				// Each bar's height is its share of the total minus the spacing, about 0.01043 in
				// that example.
				barScale.y = _TotalBarHeight / _TotalBarCount - _BarsSpacing;
				barTransform.localScale = barScale;
			}
		}

		for (var i = 0
			; i < Mathf.Min(_LitBarCount, _TotalBarCount)
			; i++)
		{
			_BarsRoot.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = _LitBarMaterial;
		}

		for (var i = Mathf.Min(_LitBarCount, _TotalBarCount)
			; i < _TotalBarCount
			; i++)
		{
			_BarsRoot.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = _UnlitBarMaterial;
		}
	}

	void OnEnable()
	{
		if (Application.isPlaying)
			Circuit.EndOfTick += OnEndOfTick;
	}

	void OnDisable()
	{
		if (Application.isPlaying)
			Circuit.EndOfTick -= OnEndOfTick;
	}

	protected override void Start()
	{
		base.Start();

		if(Application.isPlaying)
		{
			_Counter = _LitBarCount * _TicksPerBar;
		}
	}

	protected override void OnValidate ()
	{
		base.OnValidate ();

		// A zero count would divide by zero in the bar layout and leave the counter with no range.
		if(_TotalBarCount <= 0)
		{
			_TotalBarCount = 1;
		}
	}
}
