/*
 * The base for everything placed on a board, plus the connection record linking one element's
 * output to another's input. Each element finds its Circuit lazily by searching up its parents,
 * and it reports its connectors, input count and outgoing connections through abstract members.
 * Because of ExecuteInEditMode its lifecycle also runs in the editor, where OnValidate moves
 * elements that sit outside any board under one. FindOutgoing searches the scene for the element
 * that owns a given connection.
 */
using System;
using UnityEngine;

/// <summary>
/// Struct equality compares Target and ConnectorIndex, and FindOutgoing's Array.IndexOf depends on
/// that.
/// </summary>
[Serializable]
public struct OutConnection
{
	public CircuitElement Target;
	public int ConnectorIndex;

	public OutConnection(CircuitElement target, int connectionInex)
	{
		this.Target = target;
		this.ConnectorIndex = connectionInex;
	}
}

[ExecuteInEditMode, SelectionBase]
public abstract class CircuitElement : MonoBehaviour
{
	private Circuit _Circuit;

	public Circuit Circuit
	{
		get
		{
			if (_Circuit == null)
			{
				// GetComponentInParent also checks this object itself, unlike the two private
				// parent walks below.
				_Circuit = GetComponentInParent<Circuit>();
				// A failed lookup is not cached, so each later access searches again and logs
				// again.
				if (_Circuit == null)
				{
					Debug.LogError("Circuit Element " + this.GetHierarchyName() + " is not placed under board");
				}
			}

			return _Circuit;
		}
	}

	public abstract Transform[] InputConnectors
	{
		get;
	}

	public abstract Transform[] OutputConnectors
	{
		get;
	}

	public abstract int NumInputs
	{
		get;
	}

	public abstract int NumOutputs
	{
		get;
	}

	public abstract OutConnection[] Outgoings
	{
		get;
	}

	public abstract void ProcessInputState(InputState aInputState);

	private Circuit GetParentCircuit()
	{
		var parent = this.transform.parent;

		while(parent != null)
		{
			var circuit = parent.GetComponent<Circuit>();
			if (circuit != null)
				return circuit;

			parent = parent.parent;
		}

		return null;
	}

	private CircuitElement GetParentCircuitElement()
	{
		var parent = this.transform.parent;
		
		while(parent != null)
		{
			var element = parent.GetComponent<CircuitElement>();
			if (element != null)
				return element;
			
			parent = parent.parent;
		}
		
		return null;
	}

	protected virtual void OnValidate()
	{
		// Skipped for inactive objects, so disabled parts are never moved.
		if (this.gameObject.activeInHierarchy)
		{
			var parentCircuit = GetParentCircuit();
			var parentElement = GetParentCircuitElement();
			if (parentCircuit == null 
				&& parentElement == null)
			{
				// Attempt to fix the issue
				parentCircuit = FindObjectOfType<Circuit>();
				if (parentCircuit != null)
				{
					transform.SetParent(parentCircuit.transform);
				}
			}
		}
	}

	protected virtual void Start()
	{
	}

	void OnDestroy()
	{
	}
}

public static class CircuitryEditorUtils
{
	/// <summary>
	/// Returns the first element whose Outgoings contain the connection, with that connection's
	/// index in the array. If none is found it returns the default, whose Target is null and index
	/// 0, so callers must check Target rather than the index.
	/// </summary>
	public static OutConnection FindOutgoing(OutConnection incoming)
	{
		var outgoing = new OutConnection();
		foreach(var element in GameObject.FindObjectsOfType<CircuitElement>())
		{
			var connectorIndex = System.Array.IndexOf(element.Outgoings, incoming);
			if (connectorIndex != -1)
			{
				outgoing = new OutConnection(element, connectorIndex);
				break;
			}
		}

		return outgoing;
	}
}
