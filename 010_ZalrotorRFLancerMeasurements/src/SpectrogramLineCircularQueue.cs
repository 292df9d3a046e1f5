/*
 * A fixed-size ring of SpectrogramLine slots, indexed from the newest entry: index 0 is the line
 * most recently enqueued, index 1 the one before it, and so on. m_beginning is the internal slot
 * of index 0, and GetInternalIndex maps a logical index to a slot by subtracting it from
 * m_beginning and wrapping once. Enqueue advances m_beginning and hands back the line it
 * overwrites, so a full queue recycles its oldest line; Dequeue moves m_beginning back, dropping
 * the newest lines. Structural changes bump m_version, and the nested Iterator checks it.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrogramLineCircularQueue
    {
        private const int defaultCapacity = 100;
        private SpectrogramLine[] m_buffer;
        /// <summary>
        /// Slot holding logical index 0; it starts at Capacity - 1 so that the first Enqueue wraps
        /// to slot 0.
        /// </summary>
        public int m_beginning;
        private int m_count;
        private int m_version;

        public SpectrogramLineCircularQueue()
        {
            SetCapacity(defaultCapacity);
        }

        public SpectrogramLineCircularQueue(int capacity)
        {
            SetCapacity(capacity);
        }

        public int Capacity
        {
            get
            {
                return m_buffer.Length;
            }
        }

        public int Count
        {
            get
            {
                return m_count;
            }
        }

        /// <summary>
        /// Both accessors go through ValidateIndex and then GetInternalIndex; setting a slot
        /// replaces the line there without changing Count or m_version.
        /// </summary>
        public SpectrogramLine this[int index]
        {
            get
            {
                index = ValidateIndex(index);
                return m_buffer[GetInternalIndex(index)];
            }
            set
            {
                index = ValidateIndex(index);
                m_buffer[GetInternalIndex(index)] = value;
            }
        }

        public void SetCapacity(int capacity)
        {
            if (m_buffer == null)
            {
                m_buffer = new SpectrogramLine[capacity];
                m_beginning = capacity - 1;
                m_count = 0;
                m_version++;
            }
            else if (capacity != Capacity)
            {
                // Resizing keeps the newest min(Count, capacity) lines and discards older ones.
                // The newest line lands at slot lim - 1 with older lines below it, and m_beginning
                // points there. For example, 3 lines resized to capacity 2 put the two newest in
                // slots 1 and 0, with m_beginning 1; an empty queue gets m_beginning 0.
                SpectrogramLine[] b = new SpectrogramLine[capacity];
                int lim = Math.Min(m_count, capacity);
                for (int i = 0; i < lim; i++)
                {
                    b[lim - 1 - i] = m_buffer[GetInternalIndex(i)];
                }
                m_buffer = b;
                m_beginning = Math.Max(0, lim - 1);
                m_count = Math.Min(m_count, capacity);
                m_version++;
            }
        }

        public void Clear()
        {
            // mark all as invalid
            for (int i = 0; i < m_buffer.Length; i++)
            {
                SpectrogramLine s = m_buffer[i];
                if (s != null)
                {
                    s.Valid = false;
                }
            }
            m_count = 0;
            m_beginning = Capacity - 1;
            m_version++;
        }

        public SpectrogramLine Enqueue(SpectrogramLine val)
        {
            SpectrogramLine ret = null;

            // beginning is where it will be inserted
            m_beginning = Math.Max(0, GetInternalIndex(-1));
            ret = m_buffer[m_beginning];
            m_buffer[m_beginning] = val;
            m_count++;
            m_count = Math.Min(m_count, Capacity);
            m_version++;

            return ret;
        }

        public void Dequeue(int numLines)
        {
            if (numLines > 0)
            {
                // Moving m_beginning back numLines slots removes the newest numLines lines: with
                // m_beginning 3 and numLines 2 it becomes 1. Count floors at 0, and zero or
                // negative numLines changes nothing.
                int newBeginning = Math.Max(0, GetInternalIndex(numLines));
                m_count = Math.Max(0, m_count - numLines);
                m_beginning = newBeginning;
                m_version++;
                return;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new Iterator(this);
        }

        /// <summary>
        /// SetNewBeginning and SetCount reposition or resize the ring directly, without bumping
        /// m_version, so running iterators are not invalidated.
        /// </summary>
        public void SetNewBeginning(int currentIndex)
        {
            m_beginning = GetInternalIndex(currentIndex);
        }

        public void SetCount(int newCount)
        {
            m_count = newCount;
        }

        private int GetInternalIndex(int index)
        {
            // Wraps by Capacity only once: with capacity 4 and m_beginning 1, index 3 gives -2 and
            // then slot 2.
            int intIndex = m_beginning - index;
            if (intIndex < 0)
            {
                intIndex += Capacity;
            }
            else if (intIndex >= Capacity)
            {
                intIndex -= Capacity;
            }
            return intIndex;
        }

        /// <summary>
        /// Throws on zero capacity and accepts any index from -Capacity up to 2 * Capacity - 1,
        /// returning it unchanged.
        /// </summary>
        private int ValidateIndex(int index)
        {
            int ret = index;
            if (Capacity == 0)
            {
                throw new InvalidOperationException("queue capacity is zero");
            }
            if (index >= 2 * Capacity)
            {
                throw new IndexOutOfRangeException("index larger than capacity");
            }
            if (index < -Capacity)
            {
                throw new IndexOutOfRangeException("index negative");
            }
            return ret;
        }

        /// <summary>
        /// Calls are compiled out of non-DEBUG builds. Times are shown relative to the first valid
        /// line's timestamp, and the label adds offset to i while the line read is this[i].
        /// </summary>
        [Conditional("DEBUG")]
        public void Dump(bool dfile, long n, long offset)
        {
            TimeStamp firstTime = TimeStamp.Invalid;

            for (int i = 0; i < n; i++)
            {
                string s = string.Empty;
                int index = i + (int)offset;
                SpectrogramLine sl = this[i];
                if (sl != null)
                {
                    if (sl.Valid)
                    {
                        if (!firstTime.Valid)
                        {
                            firstTime = sl.Timestamp;
                        }

                        decimal t = TimeStamp.Difference(sl.Timestamp, firstTime);

                        s = "line:" + index + " recId:" + sl.RecordSetId +
                        " first:" + sl.FirstInRecord + " time:" + t;
                    }
                    else
                    {
                        s = "line:" + index + " invalid";
                    }
                }
                else
                {
                    s = "line:" + index + " is null";
                }
                if (dfile)
                {
                    DebugFile.dfile.Write(s);
                }
            }
        }

        /// <summary>
        /// Starts before index 0 and walks from newest to oldest. MoveNext and Reset throw once the
        /// queue's version differs from the one captured at creation.
        /// </summary>
        private class Iterator : IEnumerator
        {
            private SpectrogramLineCircularQueue m_parent;
            private int m_current;
            private int m_parentVersion;

            public Iterator(SpectrogramLineCircularQueue parent)
            {
                m_parent = parent;
                m_parentVersion = m_parent.m_version;
                Reset();
            }

            public void Reset()
            {
                if (m_parent.m_version != m_parentVersion)
                {
                    throw new InvalidOperationException("collection has been modified; iterator is invalidated");
                }
                m_current = -1;
            }

            public object Current
            {
                get
                {
                    if (m_current > m_parent.Count)
                    {
                        throw new InvalidOperationException("iterator beyond end of collection");
                    }
                    return m_parent[m_current];
                }
            }

            public bool MoveNext()
            {
                if (m_parent.m_version != m_parentVersion)
                {
                    throw new InvalidOperationException("collection has been modified; iterator is invalidated");
                }
                bool ret = true;
                m_current++;
                if (m_current >= m_parent.Count)
                {
                    ret = false;
                }
                return ret;
            }
        }
    }
}
