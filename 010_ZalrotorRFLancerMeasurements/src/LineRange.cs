using System;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Definition of line range struct.
    /// This is mainly used in measurments plugins query where we perform on that are part of trace data. 
    /// Some traces structures are notorious, 
    /// but this class gives you enough interfaces to access either trace points or spectrogram lines randomly.   
    /// Note: there are totally 4 case in comparing line range r1 and r2:
    /// 1. r1 in r2
    /// 2. r1 contains r2
    /// 3. r1 intersects r2
    /// 4. r1 disjoint r2
    /// </summary>
    [Serializable]
    public struct LineRange
    {
        #region Fields
        // this is the first line number in a range.
        public long First;
        // this is the last line number in a range.
        public long Last;
        #endregion

        #region Constructor
        /// <summary>
        /// initialization by the first and last line number
        /// </summary>
        /// <param name="first"></param>
        /// <param name="last"></param>
        public LineRange(long first, long last)
        {
            First = first;
            Last = last;
        }
        #endregion

        /// <summary>
        /// in case a range for empty, the range will set to 0
        /// </summary>
        public void ResetRangeToZero()
        {
            First = 0;
            // Last one below First makes Range 0 and InRange false for every line.
            Last = -1;
        }

        #region Public Properties, Propeties, Methods


        /// <summary>
        /// calculate out the range with the number of line in it
        /// </summary>
        public long Range
        {
            get 
            {
                long ret = 0;
                if (First <= Last)
                {
                    // The span is inclusive, so 5..9 holds 5 lines. When First > Last the range
                    // counts as empty and Range is 0.
                    ret = Last - First + 1;
                    Math.Max(0, ret);
                }
                return ret;
            }
        }

        /// <summary>
        /// determine a number, n is in the range
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public bool InRange(long n)
        {
            return Range>0 && n >= First && n <= Last;
        }

        /// <summary>
        /// if two ranges  intersect, get themes intersection.
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        public static LineRange Intersect(LineRange r1, LineRange r2)
        {
            LineRange ret = new LineRange(0, 0);
            // The result starts empty, so empty or disjoint inputs return (0,-1).
            ret.ResetRangeToZero();
            if (r1.Range == 0 || r2.Range == 0)
            {
                return ret;
            }
            RangeEnd[] ends = new RangeEnd[4];
            ends[0].Set(true, r1.First);
            ends[1].Set(false, r1.Last);
            ends[2].Set(true, r2.First);
            ends[3].Set(false, r2.Last);
            // Starts sort before ends at the same line, so ranges that only touch, such as [1,3]
            // and [3,5], intersect in [3,3].
            Array.Sort(ends);
            // Every input range here has First <= Last, so the first sorted end is always a start.
            bool prevFirst = true;
            int  flag = 0;
            long prev = 0;
            foreach( RangeEnd e in ends)
            {
                // The sorted ends alternate starts and ends. The first change from a start to an
                // end closes the overlap, running from the latest start to the earliest end. Any
                // later change means a gap, so the result is set empty. For example, [1,5] and
                // [3,8] sort as S1,S3,E5,E8 and give [3,5]. [1,2] and [4,6] sort as S1,E2,S4,E6
                // and come out empty.
                if (e.First != prevFirst)
                {
                    if (flag ==0)
                    {
                        ret.First = prev;
                        ret.Last = e.Val;
                        flag++;
                    }
                    else
                    {
                        ret.ResetRangeToZero();
                    }
                }
                prevFirst = e.First;
                prev = e.Val;
            }

            return ret;
        }
        #endregion

        #region Operators

        /// <summary>
        /// check operator == 
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        public static bool operator ==(LineRange r1, LineRange r2)
        {
            // Equality compares the two ends as stored, so empty ranges with different ends, such
            // as (0,-1) and (5,2), are not equal.
            return r1.First == r2.First && r1.Last == r2.Last;
        }

        /// <summary>
        /// check operator !=
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        public static bool operator !=(LineRange r1, LineRange r2)
        {
            return !(r1 == r2);
        }

        /// <summary>
        /// dummy
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// dummy
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        #endregion


        /// <summary>
        /// Helper structure for LineRange intersect
        /// </summary>
        private struct RangeEnd : IComparable
        {
            public bool First;
            public long Val;

            public RangeEnd(bool first, long val)
            {
                First = first;
                Val = val;
            }

            public void Set(bool first, long val)
            {
                First = first;
                Val = val;
            }

            public int CompareTo(object o)
            {
                RangeEnd end = (RangeEnd)o;
                int cmp = Val.CompareTo(end.Val);
                if (cmp == 0 && First != end.First)
                {
                    // a range start sorts before a range end at the same line
                    cmp = First ? -1 : 1;
                }
                return cmp;
            }
        }
    }
}
