using System;
using System.Linq;

namespace MineDex
{
    /// <summary>
    /// A fast insertable array based list
    /// </summary>
    /// <typeparam name="T">The object to be stored in the list</typeparam>
    public class RapidList<T> where T : IComparable
    {
        /// <summary>
        /// This is the floor for MinArraySize after every reindex.
        /// </summary>
        private const long DefaultArraySize = 16;

        /// <summary>
        /// It counts inserts since the last split pass, so splitting runs only about once every
        /// MinArraySize inserts.
        /// </summary>
        private long changesSinceReindex = 0;

        /// <summary>
        /// The ideal array size
        /// </summary>
        public long MinArraySize = 16;

        /// <summary>
        /// The data contained in an indexed array
        /// </summary>
        public T[][] Data = new T[0][]; 

        /// <summary>
        /// Default constructor
        /// </summary>
        public RapidList()
        { }

        /// <summary>
        /// Creates a list initialized with an array of entries
        /// </summary>
        /// <param name="entries">The entries to fill the array with</param>
        public RapidList(T[] entries)
        {
            // The caller's array is used as it is, not copied, and is assumed to be sorted
            // already, because searches rely on the order.
            Data = new T[1][];
            Data[0] = entries; 

            // Arrays of 16 or fewer entries stay in one segment. Larger ones are split right away.
            if (entries.Length > DefaultArraySize)
            {
                Reindex(true);
            }
        }

        /// <summary>
        /// Inserts a new value into the list
        /// </summary>
        /// <param name="value">The value to be inserted</param>
        public void Insert(T value)
        {
            // An empty list gets a fresh single segment holding only this value.
            if (Data.Length < 1 || Data[0].Length < 1)
            {
                Data = new T[1][];
                Data[0] = new T[1];
                Data[0][0] = value;
                return;
            }

            long[] position = FindPosition(value);

            // A value that is already present is not inserted again, so the list holds no
            // duplicates.
            if (Data[position[0]].Length > position[1] && Data[position[0]][position[1]].Equals(value))
            {
                return;
            }

            // Inserting copies only the target segment, so the cost grows with the segment length,
            // not the whole list.
            T[] expanded = new T[Data[position[0]].Length + 1];
            Array.Copy(Data[position[0]], 0, expanded, 0, position[1]);
            expanded[position[1]] = value;
            Array.Copy(Data[position[0]], position[1], expanded, position[1] + 1, Data[position[0]].Length - position[1]);

            Data[position[0]] = expanded;

            Reindex();
        }

        /// <summary>
        /// Fills the RapidList with the specified entries
        /// </summary>
        /// <param name="entries">The entries to be added to the list</param>
        public void Fill(T[] entries)
        {
            T[] existing = ToArray();
            T[] combined = new T[existing.Length + entries.Length];

            Array.Copy(existing, 0, combined, 0, existing.Length);
            Array.Copy(entries, 0, combined, existing.Length, entries.Length);

            Array.Sort(combined);

            Data = new T[1][];
            Data[0] = combined.Distinct().ToArray();

            Reindex(true);
        }

        /// <summary>
        /// Ensures that the list is kept properly indexed
        /// </summary>
        private void Reindex(bool force = false)
        {
            changesSinceReindex++;

            if (!force && changesSinceReindex < MinArraySize)
            {
                return;
            }
            else
            {   
                // The segment size follows the square root of the count. For 10,000 entries
                // MinArraySize becomes 100, and segments longer than 200 are split.
                MinArraySize = Math.Max(DefaultArraySize, (long)Math.Sqrt(Count()));
                
                long splitSize = MinArraySize * 2;

                for (long i = 0; i < Data.Length; i++)
                {
                    if (Data[i].Length > splitSize)
                    {
                        // The first half gets exactly MinArraySize entries and the rest goes to
                        // the second. A 250-entry segment becomes 100 and 150.
                        T[] firstHalf = new T[MinArraySize];
                        T[] secondHalf = new T[Data[i].Length - MinArraySize];

                        Array.Copy(Data[i], 0, firstHalf, 0, firstHalf.Length);
                        Array.Copy(Data[i], firstHalf.Length, secondHalf, 0, secondHalf.Length);

                        T[][] segments = new T[Data.Length + 1][];
                        Array.Copy(Data, 0, segments, 0, i);
                        segments[i] = firstHalf;
                        segments[i + 1] = secondHalf;
                        Array.Copy(Data, i + 1, segments, i + 2, Data.Length - i - 1);

                        // The loop reads Data.Length again on each pass, so the new second half is
                        // checked on the next pass and split again if it is still too long.
                        Data = segments;
                    }
                }

                changesSinceReindex = 0;
            }
        }

        /// <summary>
        /// Removes an entry from the list
        /// </summary>
        /// <param name="value">The entry to remove</param>
        /// <returns>True if the entry was found and removed</returns>
        public bool Remove(T value)
        {
            long[] location = Find(value);

            if (location != null && location[0] != -1 && location[1] != -1)
            {
                // A segment holding one entry is removed whole, so no empty segment is left to
                // break the search, which reads Data[middle][0].
                if (Data[location[0]].Length < 2)
                {
                    T[][] segments = new T[Data.Length - 1][];
                    Array.Copy(Data, segments, location[0]);

                    if (location[0] < Data.GetUpperBound(0))
                    {
                        Array.Copy(Data, location[0] + 1, segments, location[0], Data.Length - location[0] - 1);
                    }

                    Data = segments;

                    return true;
                }
                else
                {
                    // Removal never merges segments and never counts toward a reindex.
                    T[] shrunk = new T[Data[location[0]].Length - 1];
                    Array.Copy(Data[location[0]], shrunk, location[1]);
                    Array.Copy(Data[location[0]], location[1] + 1, shrunk, location[1], Data[location[0]].Length - location[1] - 1);
                    Data[location[0]] = shrunk;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines if the collection contains the specified object.
        /// </summary>
        /// <param name="value">The entry to look for</param>
        public bool Contains(T value)
        {
            if (Find(value) != null)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Gets the number of entries stored in the list
        /// </summary>
        public long Count()
        {
            return Data.Sum(segment => (long)segment.Length);
        }

        /// <summary>
        /// Finds an entry within the list
        /// </summary>
        /// <param name="value">The entry to find</param>
        private long[] Find(T value)
        {
            long[] location = FindPosition(value);
            
            if (location[0] == -1 || location[1] == -1)
            {
                return null;
            }
            // FindPosition returns the insert point, so a match is confirmed only when that slot
            // holds an equal value.
            if (Data[location[0]].Length > location[1] && Data[location[0]][location[1]].Equals(value))
            {
                return location; 
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Finds an index within the list of arrays to hold the specified entry
        /// </summary>
        /// <param name="value">The entry to place</param>
        private long[] FindPosition(T value)
        {
            long[] position = new long[] { -1, -1 };

            if (Data.Length == 0 || (Data.Length == 1 && Data[0].Length == 0))
            {
                return position;
            }

            long middle;

            // The bounds are exclusive sentinels, -1 and Length, so lower ends up as the last
            // segment whose first entry is less than or equal to the value.
            long upper = Data.Length - 1 + 1;
            long lower = 0 - 1;
            middle = (upper + lower) / 2;

            while (lower + 1 != upper)
            {
                if (Data[middle][0].CompareTo(value) <= 0)
                {
                    lower = middle;
                }
                else
                {
                    upper = middle;
                }

                if (lower + 1 == upper)
                {
                    break;
                }

                middle = (upper + lower) / 2;
            }

            // A value smaller than every first entry goes into segment 0.
            if (lower == -1)
            {
                lower = 0;
            }

            position[0] = lower;

            upper = Data[position[0]].Length;
            lower = 0 - 1;
            middle = (upper + lower) / 2;

            while (lower + 1 != upper)
            {
                // This is a strict comparison, so upper ends on the first entry greater than or
                // equal to the value. That slot is both the insert point and the match slot.
                if (Data[position[0]][middle].CompareTo(value) < 0)
                {
                    lower = middle;
                }
                else
                {
                    upper = middle;
                }

                middle = (upper + lower) / 2;
            }

            // The slot can equal the segment length, meaning the value goes after the last entry.
            position[1] = upper;

            return position;
        }

        /// <summary>
        /// Gets the entry at the specified index
        /// </summary>
        /// <param name="index">The position of the entry</param>
        public T Get(long index)
        {
            long segmentLength = 0;

            for (long i = 0; i < Data.Length; i++)
            {
                segmentLength = Data[i].Length;

                if (index < segmentLength)
                {
                    return Data[i][index];
                }
                else
                {
                    // The index is made relative to each later segment as the loop moves on. An
                    // index past the total count ends in the exception.
                    index -= segmentLength;
                }
            }

            throw new Exception("Index outside bounds of list.");
        }


        /// <summary>
        /// Gets all the entries within the list
        /// </summary>
        public T[] ToArray()
        { 
            // Count runs across all segments once, and the copy runs across them again.
            T[] entries = new T[Count()];

            long offset = 0;

            for (long i = 0; i < Data.Length; i++)
            {
                Array.Copy(Data[i], 0, entries, offset, Data[i].Length);
                offset += Data[i].Length;
            }

            return entries;
        }
    }
}
