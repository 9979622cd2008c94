/*
 * Node holding a reference to another TypedObjectBase, with type code 1; CopyFrom and Clone share
 * that target rather than copying it.
 */
using System;

internal sealed class ReferenceNode : NodeBase
{
	private TypedObjectBase target;

	public ReferenceNode()
	{
	}

	public TypedObjectBase GetTarget()
	{
		return this.target;
	}

	public void SetTarget(TypedObjectBase value)
	{
		this.target = value;
	}

	public override int GetTypeCode()
	{
		return 1;
	}

	public override TypedObjectBase CopyFrom(TypedObjectBase source)
	{
		// The value type is set before the key check, so it is already overwritten when a
		// mismatched source throws.
		this.SetValueType(source.GetValueType());
		if (source.ComputeKey() != 1)
		{
			throw new ArgumentOutOfRangeException();
		}
		this.SetTarget(((ReferenceNode)source).GetTarget());
		return this;
	}

	public override TypedObjectBase Clone()
	{
		ReferenceNode copy = new ReferenceNode();
		// Only the reference is copied, so the clone and the original point at the same target
		// object.
		copy.SetTarget(this.GetTarget());
		copy.SetValueType(this.GetValueType());
		return copy;
	}
}
