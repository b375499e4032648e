using System;

/// <summary>
/// The follow state of the newer brains: EscortState's logic under the property name they set.
/// </summary>
[Serializable]
public class TargetFollowState : EscortState
{
	public ITargetSelectionState TargetSelectionState
	{
		get { return TargetSelection; }
		set { TargetSelection = value; }
	}
}
