// Stand-in for the Windows Runtime's Windows.Storage.Streams (IBuffer, DataWriter, DataReader), which
// these machines lack: byte buffers in memory.
using System;
using System.Collections.Generic;

namespace Windows.Storage.Streams;

public interface IBuffer
{
    uint Length { get; }
}

/// <summary>
/// The one IBuffer here: a byte array.
/// </summary>
internal sealed class ByteBuffer(byte[] bytes) : IBuffer
{
    public byte[] Bytes { get; } = bytes;

    public uint Length => (uint)Bytes.Length;
}

public sealed class DataWriter
{
    private readonly List<byte> _bytes = [];

    public void WriteBytes(byte[] value)
    {
        _bytes.AddRange(value);
    }

    /// <summary>
    /// Hands over what was written and starts an empty buffer.
    /// </summary>
    public IBuffer DetachBuffer()
    {
        var buffer = new ByteBuffer(_bytes.ToArray());
        _bytes.Clear();
        return buffer;
    }
}

public sealed class DataReader
{
    private readonly byte[] _bytes;
    private int _position;

    private DataReader(byte[] bytes)
    {
        _bytes = bytes;
    }

    public static DataReader FromBuffer(IBuffer buffer)
    {
        return new DataReader(((ByteBuffer)buffer).Bytes);
    }

    public uint UnconsumedBufferLength => (uint)(_bytes.Length - _position);

    /// <summary>
    /// Fills the whole array; throws when fewer bytes remain, as Windows does.
    /// </summary>
    public void ReadBytes(byte[] value)
    {
        if (value.Length > UnconsumedBufferLength)
        {
            throw new ArgumentOutOfRangeException(nameof(value), "Fewer bytes remain in the buffer than asked for.");
        }

        Array.Copy(_bytes, _position, value, 0, value.Length);
        _position += value.Length;
    }
}
