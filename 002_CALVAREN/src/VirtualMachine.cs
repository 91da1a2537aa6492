/*
 * Helpers for a stack-based interpreter. The conversion methods pop one operand, pick a branch
 * from its type code, narrow the value (checked or unchecked) and push the result back as an
 * Int32Value through ReadValue. EvaluateComparison compares two operands and never touches the
 * stack. The static handlers each take the machine and an operand, and each acts on the machine's
 * stack in its own way.
 */
using System;

internal sealed partial class VirtualMachine
{
	private void Initialize()
	{
	}

	private void ConvertToByte(bool checkOverflow)
	{
		StackValue value = this.PopOperand();
		byte result;
		switch (value.GetTypeCode())
		{
		case 0:
			// On a 4-byte pointer size the native value fits in an int, so only the cast to byte
			// can overflow.
			if (IntPtr.Size == 4)
			{
				if (checkOverflow)
				{
					result = checked((byte)(int)((NativeIntValue)value).GetIntPtr());
				}
				else
				{
					result = (byte)(int)((NativeIntValue)value).GetIntPtr();
				}
			}
			else
			{
				if (checkOverflow)
				{
					// Inside checked, a negative pointer value throws at the ulong cast; 300
					// throws at the byte cast.
					result = checked((byte)(ulong)(long)((NativeIntValue)value).GetIntPtr());
				}
				else
				{
					result = (byte)(long)((NativeIntValue)value).GetIntPtr();
				}
			}
			break;
		case 1:
			if (checkOverflow)
			{
				// The uint cast makes negatives fail in checked mode: -1 becomes 0xFFFFFFFF and
				// throws, while the unchecked branch turns -1 into 255.
				result = checked((byte)(uint)((Int32Value)value).GetInt32());
			}
			else
			{
				result = (byte)((Int32Value)value).GetInt32();
			}
			break;
		case 8:
			if (checkOverflow)
			{
				// A checked double-to-byte conversion throws for NaN and for values outside 0 to
				// 255.
				result = checked((byte)((BoolValue)value).GetDouble());
			}
			else
			{
				result = (byte)((BoolValue)value).GetDouble();
			}
			break;
		case 13:
			if (checkOverflow)
			{
				result = checked((byte)(ulong)((Int64Value2)value).GetInt64());
			}
			else
			{
				result = (byte)((Int64Value2)value).GetInt64();
			}
			break;
		case 19:
			if (checkOverflow)
			{
				result = checked((byte)System.Convert.ToUInt64((object)((UInt64Value)value).GetRawValue()));
			}
			else
			{
				result = (byte)System.Convert.ToUInt64((object)((UInt64Value)value).GetRawValue());
			}
			break;
		default:
			throw new InvalidOperationException();
		}
		// The stack holds no byte type, so the byte is widened and pushed as an int from 0 to 255.
		this.ReadValue(new Int32Value((int)result));
	}

	private static void EmitLoadConstant(VirtualMachine host, StackValue operand)
	{
		// The operand is ignored; the constant 8 is pushed every time.
		host.PushInt322(8);
	}

	private static void CopyBlock(VirtualMachine host, StackValue operand)
	{
		// Every call fails, so any instruction routed here stops execution.
		throw new NotSupportedException("Cpblk not supported.");
	}

	private void ConvertToInt32(bool checkOverflow)
	{
		StackValue value = this.PopOperand();
		int integer;
		switch (value.GetTypeCode())
		{
		case 0:
			// On 32-bit the pointer already fits in an int, so no check is needed; on 64-bit a
			// value above int.MaxValue throws only when checked.
			if (IntPtr.Size == 4)
			{
				integer = (int)((NativeIntValue)value).GetIntPtr();
			}
			else
			{
				if (checkOverflow)
				{
					integer = checked((int)(long)((NativeIntValue)value).GetIntPtr());
				}
				else
				{
					integer = (int)(long)((NativeIntValue)value).GetIntPtr();
				}
			}
			break;
		case 1:
			integer = ((Int32Value)value).GetInt32();
			break;
		case 8:
			if (checkOverflow)
			{
				integer = checked((int)((BoolValue)value).GetDouble());
			}
			else
			{
				integer = (int)((BoolValue)value).GetDouble();
			}
			break;
		case 13:
			if (checkOverflow)
			{
				integer = checked((int)((Int64Value2)value).GetInt64());
			}
			else
			{
				integer = (int)((Int64Value2)value).GetInt64();
			}
			break;
		case 19:
			if (checkOverflow)
			{
				integer = checked((int)System.Convert.ToUInt64((object)((UInt64Value)value).GetRawValue()));
			}
			else
			{
				integer = (int)System.Convert.ToUInt64((object)((UInt64Value)value).GetRawValue());
			}
			break;
		default:
			throw new InvalidOperationException();
		}
		Int32Value int32Value = new Int32Value();
		int32Value.SetInt32(integer);
		this.ReadValue(int32Value);
	}

	private static bool EvaluateComparison(StackValue left, StackValue right)
	{
		int num = left.GetTypeCode();
		bool result = false;
		switch (num)
		{
		case 0:
			// A null object on the right is treated as zero, so the result tells whether the
			// pointer is non-zero.
			if (right.GetTypeCode() == 7 && right.GetValue() == null)
			{
				result = ((NativeIntValue)left).GetIntPtr() != IntPtr.Zero;
			}
			else
			{
				result = ((NativeIntValue)left).GetIntPtr() != ((NativeIntValue)right).GetIntPtr();
			}
			break;
		case 1:
			result = (uint)((Int32Value)left).GetInt32() > (uint)((Int32Value)right).GetInt32();
			break;
		case 7:
			result = !(((ObjectValue)left).GetObject() == ((ObjectValue)right).GetObject());
			break;
		case 8:
		{
			double num2 = ((BoolValue)left).GetDouble();
			double num3 = ((BoolValue)right).GetDouble();
			// NaN on either side gives true, so unordered operands count as a match.
			result = (num2 > num3 || double.IsNaN(num2) || double.IsNaN(num3));
			break;
		}
		case 13:
			result = ((ulong)((Int64Value2)left).GetInt64() > (ulong)((Int64Value2)right).GetInt64());
			break;
		case 19:
		{
			ulong num4 = System.Convert.ToUInt64((object)((UInt64Value)left).GetRawValue());
			ulong num5;
			if (right.GetTypeCode() == 1)
			{
				// A negative right Int32 is sign-extended before the unsigned view: -1 becomes
				// ulong.MaxValue, so the left side is never greater.
				num5 = (ulong)(long)((Int32Value)right).GetInt32();
			}
			else
			{
				num5 = System.Convert.ToUInt64((object)((UInt64Value)right).GetRawValue());
			}
			result = (num4 > num5);
			break;
		}
		case 20:
			if (right.GetTypeCode() == 7 && right.GetValue() == null)
			{
				result = ((NativeUIntValue)left).GetUIntPtr() != UIntPtr.Zero;
			}
			else
			{
				result = ((NativeUIntValue)left).GetUIntPtr() != ((NativeUIntValue)right).GetUIntPtr();
			}
			break;
		case 25:
			if (right.GetTypeCode() == 7 && right.GetValue() == null)
			{
				// A reference compared against null always gives true.
				result = true;
			}
			else
			{
				result = !(((ByRefValue)left).GetReference() == ((ByRefValue)right).GetReference());
			}
			break;
		default:
			result = !(left.GetValue() == right.GetValue());
			break;
		}
		return result;
	}

	private static void EmitOperand(VirtualMachine host, StackValue operand)
	{
		// The operand is pushed unchanged.
		host.ReadValue(operand);
	}
}
