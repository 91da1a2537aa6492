/*
 * Part of a stack-based interpreter: opcode handlers that pop operands with PopOperand, switch on
 * the StackValue kind, and hand results back through ReadValue, plus helpers for resolving fields,
 * building default values and leaving a protected scope. Most static handlers take (Interpreter,
 * StackValue) and ignore the operand when the opcode has none. Conversions dispatch on kinds 1,
 * 13, 19 and 8 (read with GetInt32, GetInt64, GetUInt64 and GetDouble) and throw
 * InvalidOperationException for any other kind. The scope stack and instructionOffset are state
 * shared between PopFrameScope and the jump logic.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal sealed partial class Interpreter
{
	/// <summary>
	/// Pops one operand, converts it to IntPtr according to its kind and process bitness, and
	/// passes a NativeIntValue to ReadValue; checkOverflow selects checked arithmetic.
	/// </summary>
	private void PushNativeInt(bool checkOverflow)
	{
		StackValue operand = PopOperand();
		// True only in a 32-bit process, where IntPtr holds 32 bits.
		bool isRunningX = System.IntPtr.Size == 4;
		IntPtr pointer;
		switch (operand.GetKind())
		{
		case 1:
		{
			int value = ((Int32Value)operand).GetInt32();
			if (isRunningX)
			{
				if (checkOverflow)
				{
					// The (uint) cast is inside the checked context, so any negative value throws
					// here, e.g. -1 raises OverflowException.
					pointer = new IntPtr(checked((int)(uint)value));
				}
				else
				{
					// The sign is kept: -1 becomes IntPtr -1.
					pointer = new IntPtr(value);
				}
			}
			else if (checkOverflow)
			{
				pointer = new IntPtr(checked((long)(uint)value));
			}
			else
			{
				// Zero-extends through uint: -1 becomes 4294967295, not -1.
				pointer = new IntPtr((long)(uint)value);
			}
			break;
		}
		case 8:
		{
			double value = ((BoolValue)operand).GetDouble();
			if (isRunningX)
			{
				if (checkOverflow)
				{
					// The double must fit ulong and then int, so 3.7 gives 3, while -1.0 or 2^31
					// throws.
					pointer = new IntPtr(checked((int)((ulong)value)));
				}
				else
				{
					pointer = new IntPtr((int)((ulong)value));
				}
			}
			else if (checkOverflow)
			{
				pointer = new IntPtr(checked((long)((ulong)value)));
			}
			else
			{
				// Truncates toward zero without a range check: 3.7 gives 3.
				pointer = new IntPtr((long)value);
			}
			break;
		}
		case 13:
		{
			long value = ((Int64Value2)operand).GetInt64();
			if (isRunningX)
			{
				if (checkOverflow)
				{
					pointer = new IntPtr(checked((int)((ulong)value)));
				}
				else
				{
					// Keeps only the low 32 bits: 0x1_0000_0005 becomes 5.
					pointer = new IntPtr((int)value);
				}
			}
			else if (checkOverflow)
			{
				// A negative long fails the checked ulong cast and throws.
				pointer = new IntPtr(checked((long)((ulong)value)));
			}
			else
			{
				pointer = new IntPtr(value);
			}
			break;
		}
		// Convert.ToInt64 throws OverflowException above long.MaxValue; the unchecked branch
		// wraps instead.
		case 19:
			if (checkOverflow)
			{
				pointer = new IntPtr(Convert.ToInt64(((UInt64Value)operand).GetUInt64()));
			}
			else
			{
				pointer = new IntPtr(unchecked((long)((UInt64Value)operand).GetUInt64()));
			}
			break;
		default:
			throw new InvalidOperationException();
		}
		NativeIntValue nativeIntValue = new NativeIntValue();
		nativeIntValue.SetValue(pointer);
		this.ReadValue(nativeIntValue);
	}

	private static void PushDoubleType(Interpreter interpreter, StackValue operand)
	{
		interpreter.PushTypeHandle(typeof(double));
	}

	private static void ApplyStackSix(Interpreter interpreter, StackValue operand)
	{
		interpreter.PushInt322(6);
	}

	/// <summary>
	/// The checked counterpart for unsigned targets: every case runs in a checked context, so
	/// negative or too-large inputs throw OverflowException, e.g. Int32 -1 fails the (uint) cast.
	/// </summary>
	private static void ConvertToNativeUInt(Interpreter interpreter, StackValue operand)
	{
		StackValue value = interpreter.PopOperand();
		IntPtr pointer;
		switch (value.GetKind())
		{
		case 1:
			pointer = new IntPtr(checked((uint)((Int32Value)value).GetInt32()));
			break;
		case 8:
			pointer = new IntPtr(checked((long)((BoolValue)value).GetDouble()));
			break;
		case 13:
			pointer = new IntPtr(checked((long)((ulong)((Int64Value2)value).GetInt64())));
			break;
		case 19:
			pointer = new IntPtr(checked((long)Convert.ToUInt64(((UInt64Value)value).GetUInt64())));
			break;
		default:
			throw new InvalidOperationException();
		}
		NativeIntValue nativeIntValue = new NativeIntValue();
		nativeIntValue.SetValue(pointer);
		interpreter.ReadValue(nativeIntValue);
	}

	/// <summary>
	/// Returns the field for a token; isCacheable is only ever cleared here, so the caller must set
	/// it to true beforehand.
	/// </summary>
	private FieldInfo ResolveField(int index, TokenOperand operand, ref bool isCacheable)
	{
		// Reference kind 0 means a definition token the module can resolve directly.
		if (operand.GetReferenceKind() == 0)
		{
			isCacheable = false;
			return this.module.ResolveField(operand.GetToken());
		}
		MemberReference memberReference = (MemberReference)operand.GetMemberReference();
		Type declaringType = ResolveType(memberReference.GetDeclaringType().GetToken(), false);
		// Fields on generic types are not marked cacheable here.
		if (declaringType.IsGenericType)
		{
			isCacheable = false;
		}
		BindingFlags bindingAttr = GetBindingFlags(memberReference.IsStatic());
		// Type.GetField returns null when no matching name exists for these flags.
		FieldInfo result = declaringType.GetField(memberReference.GetName(), bindingAttr);
		return result;
	}

	private static void SetOffsetFromOperand(Interpreter interpreter, StackValue operand)
	{
		// The right operand is on top of the stack, so it is popped before the left.
		StackValue right = interpreter.PopOperand();
		if (EvaluateComparison(interpreter.PopOperand(), right))
		{
			// On a true comparison, the unsigned 32-bit value of the instruction operand is passed
			// to SetCachedToken; otherwise nothing is stored.
			uint value = ((Int64Value)operand).GetUInt32();
			interpreter.SetCachedToken(value);
		}
	}

	private static void PeekFrameSlot(Interpreter interpreter, StackValue operand)
	{
		interpreter.PopOperand();
	}

	private static void MarkPrefixedCall(Interpreter interpreter, StackValue operand)
	{
		interpreter.StoreSlot(2);
	}

	private static void PushMethodBase(Interpreter interpreter, StackValue operand)
	{
		Int32Value tokenValue = (Int32Value)operand;
		MethodBase method = interpreter.ResolveMethod(tokenValue.GetInt32());
		Interpreter target = interpreter;
		MethodOwner methodOwner = new MethodOwner();
		methodOwner.SetMethod(method);
		target.ReadValue(methodOwner);
	}

	public static object CreateDefaultValue(Type type)
	{
		if (!type.IsValueType)
		{
			return null;
		}
		// Activator.CreateInstance builds a zero-initialized boxed instance for a value type, e.g.
		// 0 for int.
		object result = Activator.CreateInstance(type);
		return result;
	}

	/// <summary>
	/// Leaves the innermost scope: the popped Int32 must equal that scope's start offset, and at
	/// least two scopes are required so an outer one remains to Peek after the Pop.
	/// </summary>
	private static void PopFrameScope(Interpreter interpreter, StackValue operand)
	{
		StackValue value = interpreter.PopOperand();
		if (value.GetKind() != 1)
		{
			throw new InvalidOperationException();
		}
		int targetOffset = ((Int32Value)value).GetInt32();
		Stack<DisposableScope> exceptionBlocks = interpreter.GetScopeStack();
		if (exceptionBlocks.Count < 2)
		{
			throw new InvalidOperationException();
		}
		using (DisposableScope scope = exceptionBlocks.Pop())
		{
			if ((scope != null) ? (scope.region.GetStartOffset() != targetOffset) : true)
			{
				throw new InvalidOperationException();
			}
			DisposableScope outerScope = exceptionBlocks.Peek();
			// Restores interpreter state from the enclosing scope before moving on.
			interpreter.CopyState(outerScope);
			// Moves execution past the region: with length 12, instructionOffset grows by 12
			// before JumpTo.
			interpreter.instructionOffset += (uint)scope.region.GetLength();
			interpreter.JumpTo(interpreter.instructionOffset);
		}
	}

	/// <summary>
	/// Maps an accessor kind to a stack value: 2 unboxes a stored value, 11 and 24 wrap a typed
	/// object, 18 reads a field on its target, and 23 indexes arguments2.
	/// </summary>
	private StackValue ResolveOperandValue(ThrowingAccessor accessor)
	{
		switch (accessor.GetKind())
		{
		case 2:
			return ((ValueBox)accessor).GetStackValue();
		case 11:
		case 24:
		{
			TypedValueAccessor typedValue = (TypedValueAccessor)accessor;
			return StackValue.FromObject(typedValue.GetValue(), typedValue.GetValueType());
		}
		case 18:
		{
			IReleasable fieldAccessor = (IReleasable)accessor;
			return StackValue.FromObject(fieldAccessor.GetField().GetValue(fieldAccessor.GetTarget()), null);
		}
		case 23:
			return this.arguments2[((ParserState)accessor).GetIndex()];
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	private static void UnsupportedCopyObject(Interpreter interpreter, StackValue operand)
	{
		throw new NotSupportedException("Cpobj is not supported.");
	}

	private void SaveFrameIfNeeded(StackValue value)
	{
		// A nonzero flag pushes the current offset and heldValue onto blockStack and clears
		// hasRootValue; ProcessNextFrame runs either way.
		if (((Int32Value)this.PopOperand()).GetInt32() != 0)
		{
			this.blockStack.Push(new ValueHandle(this.instructionOffset, this.heldValue));
			this.hasRootValue = false;
		}
		this.ProcessNextFrame();
	}

	private static void HandleUnsignedConversion(Interpreter interpreter, StackValue operand)
	{
		interpreter.ConvertValue(true);
	}

	/// <summary>
	/// Public and non-public members are always included; the static flag picks either Static or
	/// Instance, never both.
	/// </summary>
	private static BindingFlags GetBindingFlags(bool isStatic)
	{
		BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic;
		if (isStatic)
		{
			bindingFlags |= BindingFlags.Static;
		}
		else
		{
			bindingFlags |= BindingFlags.Instance;
		}
		return bindingFlags;
	}
}
