/*
 * Disposable, clonable byte storage that is read and written by index.
 */
using System;

internal interface IByteStore : IDisposable
{
	int GetLength();

	void Read(int index, out byte value);

	void Write(int index, ref byte value);

	void Clear();

	IByteStore Clone();
}
