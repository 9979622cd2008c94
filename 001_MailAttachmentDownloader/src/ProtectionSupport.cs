/*
 * Holds supporting types: a ProtectionException hierarchy, a finaliser-driven PendingRelease, and
 * little-endian XOR helpers for byte buffers. It also has a line decoder that turns hex escapes
 * into characters and joins continued lines, and NumberPair, an int with a tag that compares by
 * value only.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

internal class ProtectionException : Exception
{
    public ProtectionException()
    {
    }

    public ProtectionException(string message) : base(message)
    {
    }

    public ProtectionException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// Sealed subtype, so a catch of ProtectionException also catches it.
/// </summary>
internal sealed class ProtectionFailureException : ProtectionException
{
    public ProtectionFailureException()
    {
    }

    public ProtectionFailureException(string message) : base(message)
    {
    }

    public ProtectionFailureException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

internal sealed class PendingRelease
{
    public readonly string Key;
    public readonly cg Owner;
    public readonly u State;

    public PendingRelease(string key, cg owner, u state)
    {
        Key = key;
        Owner = owner;
        State = state;
    }

    /// <summary>
    /// Runs on the finaliser thread once the object is unreachable. The lock on State.ht and the
    /// State.hw check let the body run at most once per State, however many PendingRelease objects
    /// share that State.
    /// </summary>
    ~PendingRelease()
    {
        lock (State.ht)
        {
            if (!State.hw)
            {
                State.hu = es.ayc(Key);
                State.hw = true;
                es.aye(Key);
            }
        }
    }
}

internal static class ByteXor
{
    public static void XorInt32(byte[] buffer, int offset, int value)
    {
        // Byte i is XORed with bits 8i to 8i+7 of value, least significant first. For example,
        // 0x11223344 at offset 0 XORs in 0x44, 0x33, 0x22 and 0x11. It throws
        // IndexOutOfRangeException if fewer than four bytes remain.
        for (int i = 0; i < 4; i++)
        {
            buffer[offset++] ^= (byte)(value >> i * 8);
        }
    }

    public static void XorInt32Partial(byte[] buffer, int offset, int value)
    {
        for (int i = 0; i < 4; i++)
        {
            // Stops at the end of the buffer instead of throwing, so a value at offset Length - 2
            // changes only two bytes.
            if (offset >= buffer.Length)
            {
                return;
            }
            buffer[offset++] ^= (byte)(value >> i * 8);
        }
    }

    public static void XorInt64(byte[] buffer, int offset, long value)
    {
        // Eight-byte form; the shift works on a long, so all 64 bits are reached.
        for (int i = 0; i < 8; i++)
        {
            buffer[offset++] ^= (byte)(value >> i * 8);
        }
    }
}

internal sealed class EscapedText
{
    private EscapedText()
    {
    }

    private static string DecodeMatch(Match match)
    {
        // Group 2 is parsed as base 16 and becomes one UTF-16 char, so Convert throws
        // FormatException on text that is not hex.
        return ((char)Convert.ToInt32(match.Groups[2].Value, 16)).ToString();
    }

    private static string Unescape(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException();
        }
        Regex regex = new Regex(ee.awh(-1838827235), RegexOptions.IgnoreCase);
        return regex.Replace(text, new MatchEvaluator(DecodeMatch));
    }

    /// <summary>
    /// ReadLine strips line endings, so each file line reaches Decode alone. Decode writes a
    /// newline after it unless the line ends with the continuation marker.
    /// </summary>
    public static string ReadFile(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException();
        }
        string result = string.Empty;
        FileInfo file = new FileInfo(path);
        if (!file.Exists)
        {
            throw new FileNotFoundException();
        }
        string line;
        StreamReader reader = file.OpenText();
        try
        {
            while ((line = reader.ReadLine()) != null)
            {
                result += Decode(line);
            }
            return result;
        }
        finally
        {
            // Closed in finally so the file is released even if Decode throws.
            reader.Close();
        }
    }

    public static string Decode(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException();
        }
        string line;
        StringWriter writer = new StringWriter();
        StringReader reader = new StringReader(text);
        try
        {
            while ((line = reader.ReadLine()) != null)
            {
                // A line ending in the marker loses its last character and gets no newline, so it
                // joins the text that follows. Other lines keep a newline, including the last one.
                if (line.EndsWith(ee.awh(-1838809785)))
                {
                    writer.Write(Unescape(line.Substring(0, line.Length - 1)));
                }
                else
                {
                    writer.WriteLine(Unescape(line));
                }
                writer.Flush();
            }
            return writer.ToString();
        }
        finally
        {
            writer.Close();
            reader.Close();
        }
    }
}

/// <summary>
/// Equality and hashing use only value and ignore tag. Because SetValue changes the hash code, a
/// pair used as a dictionary key must not be changed.
/// </summary>
internal sealed class NumberPair
{
    private int value;
    private readonly int tag;

    public NumberPair(int value, int tag)
    {
        SetValue(value);
        this.tag = tag;
    }

    public int GetValue()
    {
        return value;
    }

    public void SetValue(int value)
    {
        this.value = value;
    }

    public int GetTag()
    {
        return tag;
    }

    public override bool Equals(object obj)
    {
        NumberPair other = obj as NumberPair;
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        return HasSameValue(other);
    }

    public bool HasSameValue(NumberPair other)
    {
        return !ReferenceEquals(other, null) && other.GetValue() == GetValue();
    }

    public static bool operator ==(NumberPair left, NumberPair right)
    {
        if (ReferenceEquals(left, null))
        {
            // Two null references are equal; a null and a non-null are not.
            return ReferenceEquals(right, null);
        }
        return left.HasSameValue(right);
    }

    public static bool operator !=(NumberPair left, NumberPair right)
    {
        return !(left == right);
    }

    public override int GetHashCode()
    {
        return GetValue().GetHashCode();
    }

    public override string ToString()
    {
        return GetValue().ToString();
    }
}
