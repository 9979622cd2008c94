/*
 * Computes a 64-bit value from the executing assembly's identity and from the metadata tokens of
 * its own nested types, and returns it only when the caller passes an assembly check and a stack
 * check; otherwise it returns 0. GetChecksum builds the value once under a lock. It feeds the
 * public key token, the Unicode bytes of the simple name and eight interleaved bytes of two token
 * values into an add-shift-xor hash, then XORs in a fixed constant. The result is kept in an
 * EncryptedValue, which encrypts it with a 32-round TEA-style cipher in Set and decrypts it in
 * Get. Both Set and Get repeat the same caller checks.
 */
using System;

internal static class AssemblyChecksum
{
    /// <summary>
    /// Shared by every call and also used as the lock object, so concurrent first calls compute and
    /// store the value one at a time.
    /// </summary>
    private static readonly EncryptedValue checksumStore = new EncryptedValue();

    //
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static Int64 GetChecksum()
    {
        // protect against hacking through reflection by ensuring the calling functions come from this assembly
        if (System.Reflection.Assembly.GetCallingAssembly() != typeof(AssemblyChecksum).Assembly || !IsCallerTrusted())
            return 0L;

        lock (checksumStore)
        {
            // A zero from Get is read as "not yet computed". If the final hash ever XORs to zero,
            // the work is simply redone on each call.
            long checksum = checksumStore.Get();
            if (checksum == 0L)
            {
                // the following initialization will happen once
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();

                var data = new System.Collections.Generic.List< byte >();
                System.Reflection.AssemblyName name;
                // If GetName throws, the name is rebuilt by parsing FullName so the computation
                // still goes on.
                try
                {
                    name = assembly.GetName();
                }
                catch
                {
                    name = new System.Reflection.AssemblyName(assembly.FullName);
                }
                var token = name.GetPublicKeyToken();
                // An empty token is treated like none, so an unsigned assembly contributes only
                // its name bytes.
                if (token != null && token.Length == 0)
                    token = null;
                if (token != null)
                    data.AddRange(token);
                data.AddRange(System.Text.Encoding.Unicode.GetBytes(name.Name));

                // Metadata tokens are fixed when the assembly is compiled, so the checksum changes
                // if the type table is laid out differently.
                var typeToken = GetToken(typeof(AssemblyChecksum));

                // TokenMixerC.Mix recurses through E, D, F, B and A. A calls no other Mix, so the
                // chain ends.
                var mixedToken = TokenMixerC.Mix();

                // Bytes go in as type 24, mixed 16, type 16, mixed 8, type 8, mixed 24, type 0,
                // mixed 0. For example, a typeToken of 0x02000005 supplies 0x02, 0x00, 0x00 and
                // 0x05 at the type positions.
                data.Add((byte)(typeToken >> 24));
                data.Add((byte)(mixedToken >> 16));
                data.Add((byte)(typeToken >> 16));
                data.Add((byte)(mixedToken >> 8));

                data.Add((byte)(typeToken >> 8));
                data.Add((byte)(mixedToken >> 24));

                data.Add((byte)typeToken);
                data.Add((byte)mixedToken);

                // and make a 8 byte checksum
                var count = data.Count;
                var hash = 0UL;
                // Each byte is added, spread by a left shift and folded back by a right shift. It
                // is then zeroed so the input does not stay in the list.
                for (var i = 0; i != count; i++)
                {
                    hash += data[i];
                    hash += hash << 20;
                    hash ^= hash >> 12;
                    data[i] = 0;
                }

                // A final round mixes high and low bits once more after the last byte.
                hash += hash << 6;
                hash ^= hash >> 22;
                hash += hash << 30;

                checksum = unchecked((Int64)hash);
                checksum ^= unchecked( (Int64)4081233444320446505L);

                checksumStore.Set(checksum);
            }
            return checksum;
        }
    }

    //
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool IsCallerTrusted()
    {
        // Only wraps IsLegalCaller, but the extra stack frame it adds is counted by the fixed
        // depth used there.
        if (!IsLegalCaller())
            return false;

        return true;
    }

    //
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool IsLegalCaller()
    {
        // check for legal callers
        var trace = new System.Diagnostics.StackTrace();

        // Frame 0 is IsLegalCaller, 1 is IsCallerTrusted and 2 is the entry point (GetChecksum,
        // Get or Set), so frame 3 is whoever called that entry point. NoInlining on each method
        // keeps these depths from collapsing.
        var frame = trace.GetFrame(3);
        var method = frame == null ? null : frame.GetMethod();
        var type = method == null ? null : method.DeclaringType;

        // Refuses a frame whose method is declared by RuntimeMethodHandle, the type a reflection
        // invoke passes through.
        if (type == typeof(RuntimeMethodHandle))
            return false;

        // A missing frame on a shallow stack, or a method with no declaring type, is refused as
        // well.
        if (type == null)
            return false;

        if (type.Assembly != typeof(AssemblyChecksum).Assembly)
            return false;

        return true;
    }

    private static int GetToken(Type type)
    {
        // Returns the metadata token, a value fixed in the compiled assembly rather than computed
        // at run time.
        return type.MetadataToken;
    }

    private sealed class TokenMixerA
    {
        public TokenMixerA()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Int32 Mix()
        {
            // Uses only metadata tokens and calls no other Mix, which makes it the base case of
            // the recursion.
            return Mixing.MixDiff(GetToken(typeof(TokenMixerA)), Mixing.MixXor(GetToken(typeof(TokenMixerC)), Mixing.MixAdd(GetToken(typeof(TokenMixerB)), Mixing.MixDiff(GetToken(typeof(TokenMixerF)), Mixing.MixXor(GetToken(typeof(TokenMixerD)), GetToken(typeof(TokenMixerE)))))));
        }
    }

    private sealed class TokenMixerB
    {
        public TokenMixerB()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Int32 Mix()
        {
            // Depends on TokenMixerA.Mix, so it ends after one level.
            return Mixing.MixXor(GetToken(typeof(TokenMixerF)), GetToken(typeof(TokenMixerA)) ^ Mixing.MixAdd(GetToken(typeof(TokenMixerB)), Mixing.MixDiff(GetToken(typeof(TokenMixerE)), TokenMixerA.Mix())));
        }
    }

    private static class Mixing
    {
        /// <summary>
        /// Every helper runs unchecked, so sums and differences wrap around instead of throwing on
        /// overflow.
        /// </summary>
        internal static Int32 MixXor(Int32 left, Int32 right)
        {
            return unchecked(left ^ (right - 792641535));
        }

        internal static Int32 MixAdd(Int32 left, Int32 right)
        {
            return unchecked((left + 1475819178) ^ (right + 584930847));
        }

        internal static Int32 MixDiff(Int32 left, Int32 right)
        {
            // Mixes in the difference of the two inputs, so swapping left and right changes the
            // result.
            return unchecked(left ^ ((right + 402896483) ^ (left - right)));
        }
    }

    private sealed class TokenMixerC
    {
        public TokenMixerC()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Int32 Mix()
        {
            return Mixing.MixDiff(Mixing.MixAdd(GetToken(typeof(TokenMixerB)), Mixing.MixDiff(GetToken(typeof(TokenMixerC)), GetToken(typeof(TokenMixerD)))), TokenMixerE.Mix());
        }
    }

    private sealed class TokenMixerD
    {
        public TokenMixerD()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Int32 Mix()
        {
            // Calls both F.Mix and B.Mix, so B and A each run twice along this path.
            return Mixing.MixAdd(Mixing.MixAdd(TokenMixerF.Mix(), Mixing.MixXor(GetToken(typeof(TokenMixerD)), TokenMixerB.Mix())), GetToken(typeof(TokenMixerE)));
        }
    }

    // keeps a 64 bit value encrypted while it is held in memory
    private sealed class EncryptedValue
    {
        /// <summary>
        /// low holds the encrypted lower half and high the encrypted upper half; the plain value is
        /// not kept after Set.
        /// </summary>
        private int low;
        private int high;

        internal EncryptedValue()
        {
            Set(0L);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal long Get()
        {
            // A caller from another assembly, or one that fails the stack check, gets a fixed
            // value instead of the decrypted one.
            if (System.Reflection.Assembly.GetCallingAssembly() != typeof(EncryptedValue).Assembly)
                return 2918384L;

            if (!IsCallerTrusted())
                return 2918384L;

            var key = new int[] { 0x01010101, 0x02020202, 0x03030303, 0x04040404 }; // key placeholder
            int v0 = low;
            int v1 = high;
            // Decryption starts sum at 32 times delta, wrapped to 32 bits, which is the value
            // Set's loop ends with. The rounds then run in reverse so each subtraction undoes one
            // addition.
            int delta = -1640531527;
            int sum = -957401312;
            unchecked
            {
                for (var round = 0; round != 32; round++)
                {
                    // v1 is undone before v0 because Set updates v0 first in each round.
                    v1 -= (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + key[(sum >> 11) & 3]);
                    sum -= delta;
                    v0 -= (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + key[sum & 3]);
                }
            }
            // The key array is zeroed so the words do not stay in that array after use.
            for (var i = 0; i != 4; i++)
                key[i] = 0;

            // v1 becomes the upper half and v0 the lower half. v0 is cast through uint so its sign
            // bit does not fill the top 32 bits.
            var result = unchecked((ulong)v1 << 32);
            result |= unchecked((uint)v0);
            return unchecked((long)result);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Set(long value)
        {
            // Calls that fail the checks return silently and leave the previous encrypted value in
            // place.
            if (System.Reflection.Assembly.GetCallingAssembly() != typeof(EncryptedValue).Assembly)
                return;

            if (!IsCallerTrusted())
                return;

            var key = new int[] { 0x01010101, 0x02020202, 0x03030303, 0x04040404 }; // key placeholder
            int delta = -1640531527;
            // The lower 32 bits go to v0 and the upper 32 bits to v1, matching how Get reassembles
            // them.
            int v0 = unchecked((int)value);
            int v1 = unchecked((int)(value >> 32));
            int sum = 0;
            unchecked
            {
                for (var round = 0; round != 32; round++)
                {
                    // Each step picks one of the four key words, using sum & 3 for v0 and (sum >>
                    // 11) & 3 for v1.
                    v0 += (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + key[sum & 3]);
                    sum += delta;
                    v1 += (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + key[(sum >> 11) & 3]);
                }
            }
            for (var i = 0; i != 4; i++)
                key[i] = 0;

            low = v0;
            high = v1;
        }
    }

    private sealed class TokenMixerE
    {
        public TokenMixerE()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Int32 Mix()
        {
            return Mixing.MixXor(GetToken(typeof(TokenMixerE)), Mixing.MixDiff(Mixing.MixAdd(GetToken(typeof(TokenMixerD)), GetToken(typeof(TokenMixerC))), Mixing.MixDiff(GetToken(typeof(TokenMixerF)) ^ 296386474, TokenMixerD.Mix())));
        }
    }

    private sealed class TokenMixerF
    {
        public TokenMixerF()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Int32 Mix()
        {
            return Mixing.MixDiff(Mixing.MixXor(TokenMixerB.Mix() ^ 527758446, GetToken(typeof(TokenMixerA))), Mixing.MixAdd(GetToken(typeof(TokenMixerC)) ^ GetToken(typeof(TokenMixerE)), -1310314799));
        }
    }
}
