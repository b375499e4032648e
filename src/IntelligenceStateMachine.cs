/*
 * States live in one flat list and layers in another, and all links between them are indices: a
 * state's LayerIndex and a layer's StateIndex, which is -1 for a top-level layer. Registration
 * order therefore fixes every index. A parent state must be registered before its sub-layers and
 * its transitions, because IndexOf throws for unknown states. After ShutDown, Update and
 * FixedUpdate do nothing for good.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Runs layers of states side by side, each with one active state. A layer registered under a
/// parent state (its StateIndex) runs only while that state is active. Default states (the one
/// registered as default, else the first) are entered before anything is ticked; on Update the first
/// true transition from a layer's active state, in registration order, switches it.
/// </summary>
public class IntelligenceStateMachine : IIntelligenceStateMachine
{
	private class StateEntry
	{
		public IIntelligenceState State;
		public int LayerIndex;
	}

	private class LayerEntry
	{
		public IntelligenceStateLayer Layer;
		/// <summary>
		/// -1 means the layer has no states yet. An ActiveState of -1 means the layer is idle, so
		/// EnterDefaults may enter its default state.
		/// </summary>
		public int DefaultState = -1;
		public int ActiveState = -1;
		/// <summary>
		/// Implicit layers are created by RegisterState(parent, ...) and reused for later states
		/// under the same parent. Named layers are never reused by that lookup.
		/// </summary>
		public bool Implicit;
	}

	private readonly List<LayerEntry> Layers = new List<LayerEntry>();
	private readonly List<StateEntry> States = new List<StateEntry>();
	private readonly List<IntelligenceStateTransition> Transitions = new List<IntelligenceStateTransition>();
	private bool IsShutDown;

	public IntelligenceStateLayer RegisterLayer(string name)
	{
		return AddLayer(name, -1, false);
	}

	public IntelligenceStateLayer RegisterLayer(IIntelligenceState parent, string name)
	{
		return AddLayer(name, IndexOf(parent), false);
	}

	public void RegisterState(IntelligenceStateLayer layer, IIntelligenceState state, bool isDefault = false, int resource = 0)
	{
		LayerEntry entry = Layers[layer.LayerIndex];
		States.Add(new StateEntry { State = state, LayerIndex = layer.LayerIndex });
		// The default is the first state registered, unless a later state passes isDefault, in
		// which case the last one to do so wins. Registering A, B(isDefault) and C(isDefault) in
		// that order leaves C as the default.
		if (isDefault || entry.DefaultState < 0)
			entry.DefaultState = States.Count - 1;
		// OnRegister is called after the entry is added, so the state can register sub-states or
		// transitions with itself as the parent.
		state.OnRegister(this);
	}

	public void RegisterState(IIntelligenceState parent, IIntelligenceState state, bool isDefault = false, int resource = 0)
	{
		int parentIndex = IndexOf(parent);
		LayerEntry sublayer = Layers.Find(l => l.Implicit && l.Layer.StateIndex == parentIndex);
		RegisterState(sublayer != null ? sublayer.Layer : AddLayer(null, parentIndex, true), state, isDefault, resource);
	}

	public void RegisterTransition(IIntelligenceState sourceState, IIntelligenceState destState, Func<bool> condition)
	{
		// Indices are resolved now, so both states must already be registered.
		Transitions.Add(new IntelligenceStateTransition(IndexOf(sourceState), IndexOf(destState), condition));
	}

	public void Update()
	{
		if (IsShutDown)
			return;
		// Entering defaults first gives each running layer an active state to test transitions
		// from.
		EnterDefaults();
		for (int i = 0; i < Layers.Count; i++)
		{
			LayerEntry layer = Layers[i];
			// Layers are visited in registration order, and each layer switches at most once per
			// Update. A switch exits and re-enters sub-layers, so a later sub-layer is tested from
			// its freshly entered default in the same pass.
			if (layer.ActiveState < 0 || !IsRunning(i))
				continue;
			foreach (IntelligenceStateTransition transition in Transitions)
			{
				if (transition.SourceStateIndex == layer.ActiveState && transition.Condition())
				{
					Switch(layer, transition.DestStateIndex);
					break;
				}
			}
		}
		// Catches any running layer that is still without an active state before the states are
		// ticked.
		EnterDefaults();
		for (int i = 0; i < Layers.Count; i++)
		{
			if (Layers[i].ActiveState >= 0 && IsRunning(i))
				States[Layers[i].ActiveState].State.OnUpdateState(this);
		}
	}

	public void FixedUpdate()
	{
		if (IsShutDown)
			return;
		EnterDefaults();
		for (int i = 0; i < Layers.Count; i++)
		{
			if (Layers[i].ActiveState >= 0 && IsRunning(i))
				States[Layers[i].ActiveState].State.OnFixedUpdateState(this);
		}
	}

	/// <summary>
	/// Leaves every active state (children first), so states release what they hold, and stops the
	/// machine.
	/// </summary>
	public void ShutDown()
	{
		if (IsShutDown)
			return;
		IsShutDown = true;
		for (int i = 0; i < Layers.Count; i++)
		{
			// Only top-level layers are handled here. ExitState recurses into sub-layers first, so
			// children leave before their parents.
			if (Layers[i].Layer.StateIndex < 0 && Layers[i].ActiveState >= 0)
			{
				ExitState(Layers[i].ActiveState);
				Layers[i].ActiveState = -1;
			}
		}
	}

	private IntelligenceStateLayer AddLayer(string name, int parentStateIndex, bool isImplicit)
	{
		// The layer's index is Layers.Count taken before the add, which equals its position in the
		// list.
		var layer = new IntelligenceStateLayer(this, Layers.Count, name, parentStateIndex);
		Layers.Add(new LayerEntry { Layer = layer, Implicit = isImplicit });
		return layer;
	}

	private int IndexOf(IIntelligenceState state)
	{
		// Matching is by reference, and if the same instance was registered twice, its first entry
		// is returned.
		int index = States.FindIndex(s => s.State == state);
		if (index < 0)
			throw new ArgumentException("State is not registered with this machine.");
		return index;
	}

	/// <summary>
	/// A layer runs only if every ancestor state up the chain is active. For example, layer 2 under
	/// state 5 (in layer 1), which is under state 0 (in layer 0), runs only when layer 1 has state
	/// 5 active and layer 0 has state 0 active.
	/// </summary>
	private bool IsRunning(int layerIndex)
	{
		int parent = Layers[layerIndex].Layer.StateIndex;
		if (parent < 0)
			return true;
		int parentLayer = States[parent].LayerIndex;
		return Layers[parentLayer].ActiveState == parent && IsRunning(parentLayer);
	}

	private void EnterDefaults()
	{
		for (int i = 0; i < Layers.Count; i++)
		{
			if (Layers[i].ActiveState < 0 && Layers[i].DefaultState >= 0 && IsRunning(i))
				EnterState(Layers[i], Layers[i].DefaultState);
		}
	}

	private void EnterState(LayerEntry layer, int stateIndex)
	{
		// The parent is marked active and entered before its sub-layers' defaults, which are then
		// entered depth first.
		layer.ActiveState = stateIndex;
		States[stateIndex].State.OnEnter(this);
		foreach (LayerEntry child in Layers)
		{
			if (child.Layer.StateIndex == stateIndex && child.DefaultState >= 0)
				EnterState(child, child.DefaultState);
		}
	}

	private void ExitState(int stateIndex)
	{
		// Sub-layers exit before the state itself. Clearing their ActiveState lets a later
		// EnterState or EnterDefaults enter them again.
		foreach (LayerEntry child in Layers)
		{
			if (child.Layer.StateIndex == stateIndex && child.ActiveState >= 0)
			{
				ExitState(child.ActiveState);
				child.ActiveState = -1;
			}
		}
		States[stateIndex].State.OnExit(this);
	}

	private void Switch(LayerEntry layer, int destStateIndex)
	{
		// The source is captured before the exit because ActiveState changes once the new state is
		// entered.
		IIntelligenceState source = States[layer.ActiveState].State;
		ExitState(layer.ActiveState);
		EnterState(layer, destStateIndex);
		int parent = layer.Layer.StateIndex;
		// OnTransition goes only to the parent state of the layer, so switches in top-level layers
		// notify no state.
		if (parent >= 0)
			States[parent].State.OnTransition(this, source, States[destStateIndex].State);
	}
}
