/*
 * Node holding one int, identified by type code 9; CopyFrom and Clone carry both the int and the
 * node's value type.
 */
using System;

internal sealed class IntegerNode : NodeBase
{
	private int value;

	public IntegerNode()
	{
	}

	public int GetValue()
	{
		return this.value;
	}

	public void SetValue(int newValue)
	{
		this.value = newValue;
	}

	public override int GetTypeCode()
	{
		return 9;
	}

	public override TypedObjectBase CopyFrom(TypedObjectBase source)
	{
		// The value type is copied before the key check, so a rejected source has already
		// overwritten it when the exception is thrown.
		this.SetValueType(source.GetValueType());
		if (source.ComputeKey() != 9)
		{
			throw new ArgumentOutOfRangeException();
		}
		this.SetValue(((IntegerNode)source).GetValue());
		return this;
	}

	public override TypedObjectBase Clone()
	{
		IntegerNode copy = new IntegerNode();
		copy.SetValue(this.value);
		copy.SetValueType(this.GetValueType());
		return copy;
	}
}
