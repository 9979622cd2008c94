/*
 * Walks the public instance fields declared directly on FieldValueEnumerable and yields each
 * field's value, read from the source object, as a FieldValue. One nested class acts as both the
 * sequence and its cursor. An integer state tracks progress through a field array that reflection
 * fetches on the first MoveNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

internal sealed class FieldValueEnumerable
{
    private sealed class FieldValueEnumerator : IEnumerable<FieldValue>, IEnumerable, IEnumerator<FieldValue>, IDisposable, IEnumerator
    {
        public int state;

        private FieldValue current;

        private int threadId;

        public FieldValueEnumerable source;

        private FieldInfo[] fields;

        private int index;

        [DebuggerHidden]
        public FieldValueEnumerator(int state)
        {
            this.state = state;
            threadId = Thread.CurrentThread.ManagedThreadId;
        }

        FieldValue IEnumerator<FieldValue>.Current
        {
            get { return current; }
        }

        object IEnumerator.Current
        {
            get { return current; }
        }

        IEnumerator<FieldValue> IEnumerable<FieldValue>.GetEnumerator()
        {
            // State -2 on the creating thread lets the first GetEnumerator call reuse this object;
            // any other call gets a fresh cursor at state 0 that shares the same source.
            if (state == -2 && threadId == Thread.CurrentThread.ManagedThreadId)
            {
                state = 0;
                return this;
            }
            var result = new FieldValueEnumerator(0);
            result.source = source;
            return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<FieldValue>)this).GetEnumerator();
        }

        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                // State 0 means not yet started, so the fields are fetched once and the index
                // starts at zero.
                case 0:
                    state = -1;
                    fields = typeof(FieldValueEnumerable).GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                    index = 0;
                    break;
                // State 1 means a value was just returned, so the cursor moves to the next field.
                case 1:
                    state = -1;
                    index++;
                    break;
                // Any other state, including -1 after the end, reports no more items.
                default:
                    return false;
            }

            if (index < fields.Length)
            {
                current = (FieldValue)fields[index].GetValue(source);
                state = 1;
                return true;
            }

            // The array is released at the end, and state stays -1, so later calls return false.
            fields = null;
            return false;
        }

        void IEnumerator.Reset()
        {
            // To restart, call GetEnumerator again.
            throw new NotSupportedException();
        }

        void IDisposable.Dispose()
        {
        }
    }
}
