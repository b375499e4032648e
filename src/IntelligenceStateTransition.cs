/*
 * Read-only rule linking a source state index to a destination state index, with a parameterless
 * boolean condition delegate.
 */
using System;

internal class IntelligenceStateTransition
{
	public IntelligenceStateTransition(int sourceStateIndex, int destStateIndex, Func<bool> condition)
	{
		SourceStateIndex = sourceStateIndex;
		DestStateIndex = destStateIndex;
		Condition = condition;
	}

	public int SourceStateIndex { get; private set; }

	public int DestStateIndex { get; private set; }

	public Func<bool> Condition { get; private set; }
}
