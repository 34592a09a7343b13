/*
 * Holds a range as a start and end position that are fixed at construction. Equals compares both
 * ends, while CompareTo orders ranges by start alone.
 */
using System;
using System.Collections.Generic;

namespace GALRALIX.Comparer.Logic
{
    public class Difference : IComparable
    {
        public Difference(long start, long end)
        {
            start_ = start;
            end_ = end;
        }

        public static Difference Empty
        {
            get { return new Difference(0, 0); }
        }

        public long Start
        {
            get { return start_; }
        }

        public long End
        {
            get { return end_; }
        }

        public override bool Equals(object obj)
        {
            Difference other = obj as Difference;
            return other != null && start_ == other.start_ && end_ == other.end_;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two ranges with the same Start but different End compare as 0 here, even though Equals
        /// treats them as different.
        /// </summary>
        public int CompareTo(object obj)
        {
            Difference other = obj as Difference;
            return start_.CompareTo(other.start_);
        }

        private long start_;
        private long end_;
    }
}
