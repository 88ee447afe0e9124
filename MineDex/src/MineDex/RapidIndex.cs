/*
 * Keeps a sorted multimap from comparable keys to values, split into bins so that an insert or
 * removal reallocates only one bin. Keys and Values are parallel jagged arrays. Bins are ordered
 * by their first key, each bin is sorted, and duplicate keys are allowed. Lookups first
 * binary-search the bins' first keys, then search inside the chosen bin. Add inserts at the
 * position that search returns and then calls Balance, which splits oversized bins once enough
 * operations have passed. Range queries turn search positions into sizes and copy whole bins plus
 * partial edges into a flat result, and Save streams every pair in key order.
 */
using System;
using System.IO;
using System.Linq;

namespace MineDex
{
    /// <summary>
    /// Keys are ordered only through CompareTo, while Has tests key equality with Equals. Values
    /// are only ever compared with Equals, in RemoveValue.
    /// </summary>
    public class RapidIndex<T, U> where T : IComparable
    {        
        
        /// <summary>
        /// Floor for MAX_BIN_SIZE. Because of it, an unforced rebalance needs at least 16 calls to
        /// Balance.
        /// </summary>
        private const long MIN_BIN_SIZE = 16;
        /// <summary>
        /// Number of Balance calls since the last rebalance. Only Add and AddBulk call Balance, so
        /// removals do not advance it.
        /// </summary>
        private long operationCount = 0;
        /// <summary>
        /// Target bin length, recomputed on each rebalance as the square root of Count and never
        /// below 16. It also serves as the number of Balance calls that must pass before the next
        /// unforced rebalance. It is public and writable, so an outside change affects both roles.
        /// </summary>
        public long MAX_BIN_SIZE = MIN_BIN_SIZE;
        /// <summary>
        /// Two dimensional jagged array that holds all data. The first dimension is sorted in ascending order and the 2nd dimesion is sorted in ascending order.
        /// </summary>
        public T[][] Keys = new T[0][];
        /// <summary>
        /// Same shape as Keys: Values[i][j] belongs to Keys[i][j]. Every method that inserts,
        /// removes or reorders an entry in one array does the same in the other.
        /// </summary>
        public U[][] Values = new U[0][];
        public RapidIndex()
        {

        }
        /// <summary>
        /// Places the pair after any existing equal keys, because SimpleFindKey returns the slot
        /// just past the last key &lt;= k. Example: with bins [[1,3],[5,7]] and k = 4, bin 0 is
        /// picked (1 &lt;= 4 while 5 &gt; 4) with slot 2, so bin 0 becomes [1,3,4]. A key smaller
        /// than every stored key goes to bin 0, slot 0.
        /// </summary>
        public void Add(T k, U v)
        {            
            // An index with no bins, or the single empty bin that AddBulk leaves when both the
            // index and its input are empty, becomes one bin of one entry. The searches below need
            // a nonempty first bin.
            if(Keys.Length < 1 || (Keys.Length == 1 && Keys[0].Length < 1))
            {
                Keys = new T[1][];
                Keys[0] = new T[1];
                Keys[0][0] = k;
                Values = new U[1][];
                Values[0] = new U[1];
                Values[0][0] = v;
                return;
            }
            long[] indecies = SimpleFindKey(k);
            //Add the Key first
            T[] newKeysBin = new T[Keys[indecies[0]].Length + 1];
            // The bin is rebuilt one element longer: entries before the slot are copied, k goes in
            // the slot, and the rest shift up by one. Values gets the same treatment so the pairs
            // stay aligned.
            Array.Copy((Array)Keys[indecies[0]], 0, (Array)newKeysBin, 0, indecies[1]);
            newKeysBin[indecies[1]] = k;
            Array.Copy((Array)Keys[indecies[0]], indecies[1], (Array)newKeysBin, indecies[1] + 1, Keys[indecies[0]].Length - indecies[1]);
            Keys[indecies[0]] = newKeysBin;

            //Now add the value
            U[] newValuesBin = new U[Values[indecies[0]].Length + 1];
            Array.Copy((Array)Values[indecies[0]], 0, (Array)newValuesBin, 0, indecies[1]);
            newValuesBin[indecies[1]] = v;
            Array.Copy((Array)Values[indecies[0]], indecies[1], (Array)newValuesBin, indecies[1] + 1, Values[indecies[0]].Length - indecies[1]);
            Values[indecies[0]] = newValuesBin;
            // Runs after every single insert. Most calls only increment operationCount and return.
            Balance();
        }
        /// <summary>
        /// Pairs keys[i] with values[i]. A small batch into a large index (under 100 new keys and
        /// over 1000 stored) goes through Add one pair at a time. Otherwise everything is
        /// flattened, merged, re-sorted and re-binned.
        /// </summary>
        public void AddBulk(T[] keys, U[] values)
        {
            //What is our theresholde
            if (keys.Length < 100 && Count() > 1000)
            {
                for(long i = 0; i < keys.Length; i++)
                {
                    Add(keys[i], values[i]);
                }
                return;
            }
            //Do this the lazy way for now
            var old = ToArray();
            T[] newKeys = new T[old.Length + keys.Length];
            Array.Copy((Array)old, (Array)newKeys, old.Length);
            Array.Copy((Array)keys, 0, (Array)newKeys, old.Length, keys.Length);
            var oldValues = ValueArray();
            U[] newValues = new U[oldValues.Length + values.Length];
            Array.Copy((Array)oldValues, (Array)newValues, oldValues.Length);
            Array.Copy((Array)values, 0, (Array)newValues, oldValues.Length, values.Length);
            Array.Sort<T, U>(newKeys, newValues);
            // The sorted data becomes one bin, and Balance(true) splits it immediately regardless
            // of operationCount. Example: 1000 entries give MAX_BIN_SIZE 31, so the bin becomes 33
            // bins: 32 of 31 entries and one of 8.
            Keys = new T[1][];
            Keys[0] = newKeys;
            Values = new U[1][];
            Values[0] = newValues;
            // With 32 or fewer entries, MAX_BIN_SIZE stays 16 and the single bin is kept whole.
            // Only bins longer than twice MAX_BIN_SIZE are split.
            Balance(true);
        }
        /// <summary>
        /// Balance my bin sizes, if bins are getting too full, put the elements elsewhere.
        /// </summary>
        private void Balance(bool forceBalance = false)//Could benifit from multi-threading
        {            
            // Counts this call. Unless forced, real work happens only once operationCount reaches
            // MAX_BIN_SIZE, after which the count resets to 0. Bins are only split here and never
            // merged, so bins shrunk by removals stay small.
            operationCount++;
            if (!forceBalance && operationCount < MAX_BIN_SIZE)
                return;            
            //update the size of a bin, but not too small
            MAX_BIN_SIZE = Math.Max(MIN_BIN_SIZE, (long)Math.Sqrt(Count()));
            //if bins are larger than MAX_BIN_SIZE*2, cut them up
            long maxElementSize = MAX_BIN_SIZE * 2;
            // The new size is floor(sqrt(Count)), but at least 16. A bin is split only when it is
            // longer than twice that: with 400 entries the size is 20, so bins of 41 or more are
            // cut.
            for(long i = 0; i < Keys.Length; i++)
            {
                if (Keys[i].Length > maxElementSize)
                {
                    // The number of pieces is the ceiling of length / MAX_BIN_SIZE. Each piece
                    // holds MAX_BIN_SIZE entries except the last, which takes the remainder.
                    // Example: a bin of 100 with size 31 gives three full pieces and a fourth of
                    // 7.
                    long numberOfNewBins = (Keys[i].Length / MAX_BIN_SIZE);
                    if(Keys[i].Length % MAX_BIN_SIZE > 0)
                        numberOfNewBins++;
                    //les keep track - specially for the bins not being chopped, so we don't lose track when extending the jaggered arrays
                    long untouchedIndex = i;
                    // Bins before i keep their places. Bins after i move right by numberOfNewBins
                    // - 1 to make room, and the pieces land at i through i + numberOfNewBins - 1.
                    long oldJaggedIndex = i + 1;
                    long jaggedAdjustment = numberOfNewBins - 1;
                    long newJaggedIndex = oldJaggedIndex + jaggedAdjustment;
                    long effectedElementsCount = Keys.Length - (untouchedIndex) - 1;
                    long newJaggedCount = Keys.Length + (numberOfNewBins - 1);
                    T[][] newKeys = new T[newJaggedCount][];
                    U[][] newValues = new U[newJaggedCount][];
                    //Keep track of untouched values
                    Array.Copy((Array)Keys, 0, (Array)newKeys, 0, i);
                    // When i is the last bin, nothing follows it to shift.
                    if(effectedElementsCount > 0)
                        Array.Copy((Array)Keys, oldJaggedIndex, (Array)newKeys, newJaggedIndex, effectedElementsCount);
                    Array.Copy((Array)Values, 0, (Array)newValues, 0, i);
                    if (effectedElementsCount > 0)
                        Array.Copy((Array)Values, oldJaggedIndex, (Array)newValues, newJaggedIndex, effectedElementsCount);
                    long currentElemetIndex = 0;
                    for(long j = 0; j < numberOfNewBins; j++)
                    {
                        long newBinSize = Math.Min(MAX_BIN_SIZE, Keys[i].Length - currentElemetIndex);
                        T[] newKeyBin = new T[newBinSize];
                        Array.Copy((Array)Keys[i], currentElemetIndex, (Array)newKeyBin, 0, newBinSize);                        
                        U[] newValueBin = new U[newBinSize];
                        Array.Copy((Array)Values[i], currentElemetIndex, (Array)newValueBin, 0, newBinSize);
                        currentElemetIndex += newBinSize;
                        newKeys[(i) + j] = newKeyBin;
                        newValues[(i) + j] = newValueBin;
                    }
                    // The new outer arrays are swapped in before i advances. The loop therefore
                    // continues through the new pieces, which are short enough to be skipped, and
                    // Keys.Length is read from the new array.
                    Keys = newKeys;
                    Values = newValues;
                }
            }          
            operationCount = 0;           
        }
        /// <summary>
        /// Removes the first item with the provided value, looking under the provided key first. Returns true if an item was removed.
        /// </summary>
        public bool RemoveValue(U v, T k = default(T))
        {
            // A key that is null or equal to default(T) counts as no hint; for example, key 0 with
            // int keys goes straight to the full scan. Otherwise GetLocationRange gives the
            // inclusive span of entries whose key equals k.
            if (k != null && !k.Equals(default(T)))
            {
                long[] indecies = GetLocationRange(k);

                // Walks the span entry by entry, moving to slot 0 of the next bin past each bin's
                // end. It stops once the position passes the span's end (indecies[2],
                // indecies[3]).
                while (indecies != null && (indecies[0] < indecies[2] || (indecies[0] == indecies[2] && indecies[1] <= indecies[3])))
                {
                    if(Values[indecies[0]][indecies[1]].Equals(v))
                    {
                        RemoveAt(indecies[0], indecies[1]);
                        return true;
                    }
                    indecies[1]++;
                    if(Keys[indecies[0]].Length <= indecies[1])
                    {
                        indecies[1] = 0;
                        indecies[0]++;
                    }
                }
            }
            // Reached when there is no hint, the key is absent, or no entry under the key holds v.
            // Every entry is scanned in key order and the first value that Equals v is removed,
            // whatever its key.
            for (long i = 0; i < Keys.Length; i++)
            {
                for (long j = 0; j < Keys[i].Length; j++)
                {
                    if (Values[i][j].Equals(v))
                    {
                        RemoveAt(i, j);
                        return true;
                    }
                }
            }            
            return false;
        }
        /// <summary>
        /// Removes one entry. Unlike Add, it does not call Balance or count toward operationCount.
        /// </summary>
        private void RemoveAt(long index1, long index2)
        {
            // A bin about to become empty is dropped from both outer arrays, so every bin stays
            // nonempty; the searches read Keys[b][0] of each bin they probe. Removing the last
            // entry overall leaves zero bins, which Add treats as empty.
            if(Keys[index1].Length < 2)//A bin with only one value in it, we will remove it
            {
                T[][] newKeys = new T[Keys.Length - 1][];
                Array.Copy((Array)Keys, (Array)newKeys, index1);
                // The tail copy runs only when the dropped bin is not the last one.
                if(index1 < Keys.GetUpperBound(0))
                    Array.Copy((Array)Keys, index1 + 1, (Array)newKeys, index1, Keys.Length - index1 - 1);
                Keys = newKeys;
                U[][] newValues = new U[Values.Length - 1][];
                Array.Copy((Array)Values, (Array)newValues, index1);
                if (index1 < Values.GetUpperBound(0))
                    Array.Copy((Array)Values, index1 + 1, (Array)newValues, index1, Values.Length - index1 - 1);
                Values = newValues;
            }
            else
            {
                // Otherwise the bin is rebuilt one entry shorter: entries before index2 stay in
                // place and those after it shift down by one.
                T[] newKeysBin = new T[Keys[index1].Length - 1];                
                Array.Copy((Array)Keys[index1], (Array)newKeysBin, index2);                
                Array.Copy((Array)Keys[index1], index2 + 1, (Array)newKeysBin, index2, Keys[index1].Length - index2 - 1);                
                Keys[index1] = newKeysBin;
                U[] newValuesBin = new U[Values[index1].Length - 1];
                Array.Copy((Array)Values[index1], (Array)newValuesBin, index2);
                Array.Copy((Array)Values[index1], index2 + 1, (Array)newValuesBin, index2, Values[index1].Length - index2 - 1);
                Values[index1] = newValuesBin;
            }
        }
        /// <summary>
        /// NearestSmallerIndecies gives the position of the last key strictly below k, and every
        /// value up to and including it is returned in key order. Example: with bins [[1,3],[5,7]]
        /// and k = 5 it gives bin 0, slot 1, so the values for 1 and 3 are returned.
        /// </summary>
        public U[] GetValuesLessThan(T k)
        {
            long[] indecies = NearestSmallerIndecies(k);
            // Slot -1 in bin 0 means k is at or below the first key, and bin -1 means the index is
            // empty. In either case nothing qualifies.
            if (indecies[0] < 0 || (indecies[0] == 0 && indecies[1] < 0))
                return new U[0];
            // The result size is the full lengths of all earlier bins plus slot + 1 entries of the
            // found bin.
            long valueArraySize = indecies[1] + 1;
            for (long i = 0; i < indecies[0]; i++)
            {
                valueArraySize += Keys[i].Length;
            }
            U[] result = new U[valueArraySize];
            long currentIndex = 0;
            for (long i = 0; i < indecies[0]; i++)
            {
                Array.Copy((Array)Values[i], 0, (Array)result, currentIndex, Values[i].Length);
                currentIndex += Values[i].Length;
            }
            Array.Copy((Array)Values[indecies[0]], 0, (Array)result, currentIndex, indecies[1] + 1);
            return result;
        }
        /// <summary>
        /// SimpleFindKey's slot equals the number of entries in its bin with key &lt;= k, so it is
        /// used directly as the count to take from that bin. Example: with bins [[1,3],[5,7]] and k
        /// = 5 it gives bin 1, slot 1, returning the values for 1, 3 and 5.
        /// </summary>
        public U[] GetValuesLessThanEqualTo(T k)
        {
            long[] indecies = SimpleFindKey(k);
            // Slot 0 in bin 0 means every stored key is greater than k.
            if (indecies[0] < 0 || (indecies[0] == 0 && indecies[1] <= 0))
                return new U[0];
            long valueArraySize = indecies[1];
            for (long i = 0; i < indecies[0]; i++)
            {
                valueArraySize += Keys[i].Length;
            }
            U[] result = new U[valueArraySize];
            long currentIndex = 0;
            for (long i = 0; i < indecies[0]; i++)
            {
                Array.Copy((Array)Values[i], 0, (Array)result, currentIndex, Values[i].Length);
                currentIndex += Values[i].Length;
            }
            Array.Copy((Array)Values[indecies[0]], 0, (Array)result, currentIndex, indecies[1]);
            return result;
        }
        /// <summary>
        /// Takes every entry after the last key strictly below k. When k is at or below the first
        /// key, the slot is -1 and all of bin 0 is included.
        /// </summary>
        public U[] GetValuesGreaterThanEqualTo(T k)
        {
            long[] indecies = NearestSmallerIndecies(k);
            // When the last smaller key is the final entry overall, nothing is greater or equal.
            if (indecies[0] < 0 || (indecies[0] == Keys.Length - 1 && indecies[1] == Keys[indecies[0]].Length - 1))
                return new U[0];
            // Later bins are copied first, starting at index 0, and the remainder of the found bin
            // is appended last. So when that remainder is nonempty, its values follow those of all
            // later bins.
            long valueArraySize = Keys[indecies[0]].Length - indecies[1] - 1;
            for (long i = indecies[0] + 1; i < Keys.Length; i++)
            {
                valueArraySize += Keys[i].Length;
            }
            U[] result = new U[valueArraySize];
            long currentIndex = 0;
            for (long i = indecies[0] + 1; i < Keys.Length; i++)
            {
                Array.Copy((Array)Values[i], 0, (Array)result, currentIndex, Values[i].Length);
                currentIndex += Values[i].Length;
            }
            Array.Copy((Array)Values[indecies[0]], indecies[1] + 1, (Array)result, currentIndex, Values[indecies[0]].Length - indecies[1] - 1);
            return result;
        }
        /// <summary>
        /// Takes entries from SimpleFindKey's slot onward, since that slot is the first entry in
        /// its bin with key &gt; k, plus all later bins. Example: with bins [[1,3],[5,7]] and k = 5
        /// it gives bin 1, slot 1, so only the value for 7 is returned. As in
        /// GetValuesGreaterThanEqualTo, the found bin's tail is copied after the later bins.
        /// </summary>
        public U[] GetValuesGreaterThan(T k)
        {
            long[] indecies = SimpleFindKey(k);
            // The slot is the one just past the last key <= k; in the last bin at its end, no key
            // is greater.
            if (indecies[0] < 0 || (indecies[0] == Keys.Length - 1 && indecies[1] == Keys[indecies[0]].Length))
                return new U[0];
            long valueArraySize = Keys[indecies[0]].Length - indecies[1];
            for (long i = indecies[0] + 1; i < Keys.Length; i++)
            {
                valueArraySize += Keys[i].Length;
            }
            U[] result = new U[valueArraySize];
            long currentIndex = 0;
            for (long i = indecies[0] + 1; i < Keys.Length; i++)
            {
                Array.Copy((Array)Values[i], 0, (Array)result, currentIndex, Values[i].Length);
                currentIndex += Values[i].Length;
            }
            Array.Copy((Array)Values[indecies[0]], indecies[1], (Array)result, currentIndex, Values[indecies[0]].Length - indecies[1]);
            return result;
        }
        /// <summary>
        /// Takes one key and returns, in stored order, the values under exactly that key, using the
        /// inclusive span from GetLocationRange. An absent key gives an empty array.
        /// </summary>
        public U[] GetValuesBetween(T k1)
        {
            long[] indecies = GetLocationRange(k1);
            U[] result = new U[0];
            if (indecies == null)
                return result;
            // A span inside one bin is a single slice. Otherwise the result is the tail of the
            // first bin, all middle bins, then the last bin up to its end slot. Example: bins
            // [[1,5],[5,7]] with k = 5 give span [0,1,1,0], so one value comes from each bin.
            if (indecies[0] == indecies[2])
            {
                result = new U[indecies[3] - indecies[1] + 1];
                Array.Copy((Array)Values[indecies[0]], indecies[1], (Array)result, 0, result.Length);
            }
            else
            {
                long resultSize = Values[indecies[0]].Length - indecies[1];
                for (long i = indecies[0] + 1; i < indecies[2]; i++)
                {
                    resultSize += Values[i].Length;
                }
                resultSize += indecies[3] + 1;
                result = new U[resultSize];
                long currentResult = Values[indecies[0]].Length - indecies[1];
                Array.Copy((Array)Values[indecies[0]], indecies[1], (Array)result, 0, currentResult);

                for (long i = indecies[0] + 1; i < indecies[2]; i++)
                {
                    Array.Copy((Array)Values[i], 0, (Array)result, currentResult, Values[i].Length);
                    currentResult += Values[i].Length;
                }
                Array.Copy((Array)Values[indecies[2]], 0, (Array)result, currentResult, indecies[3] + 1);                
            }
            return result;
        }
        /// <summary>
        /// True when some stored key Equals k; CorrectFindKey returns {-1,-1} otherwise.
        /// </summary>
        public bool Has(T k)
        {
            long[] indecies = CorrectFindKey(k);
            return indecies[0] != -1 && indecies[1] != -1;
        }
        /// <summary>
        /// Sums bin lengths on every call, so each call is one pass over the bins. Balance, ToArray
        /// and the array builders all call it.
        /// </summary>
        public long Count()
        {
            return Keys.Sum(i => (long)i.Length);
        }
        /// <summary>
        /// Turns GetFirstLocaation's insertion position into a hit or {-1,-1}. The position fails
        /// when it is past the bin's end, meaning k is above every key in that bin. It also fails
        /// when the slot holds a different key, as when k is absent or below every key, where bin 0
        /// slot 0 is checked.
        /// </summary>
        private long[] CorrectFindKey(T k)
        {
            long[] indecies = GetFirstLocaation(k);
            if (indecies[0] == -1 || indecies[1] == -1)
                return indecies;
            if (Keys[indecies[0]].Length <= indecies[1] || !Keys[indecies[0]][indecies[1]].Equals(k))
                return new long[] { -1, -1 };
            return indecies;
        }
        /// <summary>
        /// Two binary searches with exclusive bounds, lowerIndex = -1 and higherIndex = length. The
        /// first finds the last bin whose first key is &lt;= k, clamped to bin 0 when k is below
        /// every key. The second returns the first slot in that bin whose key is &gt; k, which may
        /// equal the bin's length. An empty index gives {-1,-1}.
        /// </summary>
        private long[] SimpleFindKey(T k)
        {
            long[] indecies = new long[2] { -1, -1 };
            if (Keys.Length <= 0 || (Keys.Length == 1 && Keys[0].Length < 1))
                return indecies;
            long higherIndex = Keys.Length;
            long lowerIndex = -1;
            long currentIndex = (higherIndex + lowerIndex) / 2;
            while (lowerIndex + 1 != higherIndex)
            {                
                // "First key <= k" holds for a prefix of the ordered bins, which is what this
                // bisection relies on.
                if (Keys[currentIndex][0].CompareTo(k) <= 0)
                    lowerIndex = currentIndex;
                else
                    higherIndex = currentIndex;
                if (lowerIndex + 1 == higherIndex)
                    break;
                currentIndex = (higherIndex + lowerIndex) / 2;
            }
            if (lowerIndex == -1)
                lowerIndex = 0;
            indecies[0] = lowerIndex;
            higherIndex = Keys[indecies[0]].Length;
            lowerIndex = -1;
            currentIndex = (higherIndex + lowerIndex) / 2;
            while (lowerIndex + 1 != higherIndex)
            {
                if (Keys[indecies[0]][currentIndex].CompareTo(k) <= 0)
                    lowerIndex = currentIndex;
                else
                    higherIndex = currentIndex;
                currentIndex = (higherIndex + lowerIndex) / 2;
            }
            indecies[1] = higherIndex;
            return indecies;
        }
        /// <summary>
        /// Same two-step search as SimpleFindKey but with strict &lt; comparisons, returning the
        /// last slot whose key is below k. The slot can be -1 only in bin 0, when k is at or below
        /// the first key, because any other chosen bin starts with a key below k.
        /// </summary>
        private long[] NearestSmallerIndecies(T k)
        {
            long[] indecies = new long[2] { -1, -1 };
            if (Keys.Length <= 0 || (Keys.Length == 1 && Keys[0].Length < 1))
                return indecies;
            //The first half of the function to find the bin
            long higherIndex = Keys.Length;
            long lowerIndex = -1;
            long currentIndex = (higherIndex + lowerIndex) / 2;
            while (lowerIndex + 1 != higherIndex)
            {
                if (Keys[currentIndex][0].CompareTo(k) < 0)
                    lowerIndex = currentIndex;
                else
                    higherIndex = currentIndex;
                if (lowerIndex + 1 == higherIndex)
                    break;
                currentIndex = (higherIndex + lowerIndex) / 2;

            }
            if (lowerIndex == -1)
                lowerIndex = 0;
            indecies[0] = lowerIndex;
            higherIndex = Keys[indecies[0]].Length;
            lowerIndex = -1;
            currentIndex = (higherIndex + lowerIndex) / 2;
            while (lowerIndex + 1 != higherIndex)
            {
                if (Keys[indecies[0]][currentIndex].CompareTo(k) < 0)
                    lowerIndex = currentIndex;
                else
                    higherIndex = currentIndex;
                currentIndex = (higherIndex + lowerIndex) / 2;
            }
            indecies[1] = lowerIndex; // this is different from GetFirstLocaton
            return indecies;
        }
        /// <summary>
        /// Returns {firstBin, firstSlot, lastBin, lastSlot}, the inclusive span of entries whose
        /// key equals k, or null when there are none. The start is one past the last key &lt; k and
        /// the end is one before the first key &gt; k, each moving across a bin edge when needed.
        /// </summary>
        private long[] GetLocationRange(T k)
        {
            long[] indeciesLess = NearestSmallerIndecies(k);
            long[] indices = SimpleFindKey(k);
            if (indeciesLess[0] == -1 && indices[0] == -1)
                return null;
            // The two searches choose different bins only when some bin begins with k itself. So
            // if both land in one bin with adjacent positions, no entry equals k.
            if(indeciesLess[0] == indices[0] && (indeciesLess[1] + 1) == indices[1])//check if 2 are out of range
                return null;
            if(indeciesLess[0] == indices[0] + 1 && indices[1] == 0 && indeciesLess[1] == Keys[indeciesLess[0]].Length - 1)
                return null;
            // Example: with bins [[1,5],[5,7]] and k = 5, the smaller position (0,0) becomes (0,1)
            // and the greater position (1,1) becomes (1,0), giving span [0,1,1,0].
            indeciesLess[1]++;
            if(Keys[indeciesLess[0]].Length == indeciesLess[1])
            {
                indeciesLess[1] = 0;
                indeciesLess[0]++;
            }
            indices[1]--;
            if(indices[1] < 0)
            {
                indices[0]--;
                indices[1] = Keys[indices[0]].Length - 1;
            }
            return new long[] { indeciesLess[0], indeciesLess[1], indices[0], indices[1] };
        }
        /// <summary>
        /// Chooses the bin the same way as SimpleFindKey, but inside it returns the first slot
        /// whose key is &gt;= k. When k also ends the previous bin, this is k's first slot in the
        /// chosen bin rather than its first occurrence overall, which is all Has needs.
        /// </summary>
        private long[] GetFirstLocaation(T k)
        {
            //We need to find the key, the first time the key appears (if th ekey never appears, we need to know the position where it should go)
            long[] indecies = new long[2] { -1, -1 };
            if (Keys.Length == 0)
                return indecies;
            //The first half of the function to find the bin
            long higherIndex = Keys.Length;
            long lowerIndex = -1;
            long currentIndex = (higherIndex + lowerIndex) / 2;            
            while (lowerIndex + 1 != higherIndex)
            {                
                if (Keys[currentIndex][0].CompareTo(k) <= 0)
                    lowerIndex = currentIndex;
                else
                    higherIndex = currentIndex;
                if (lowerIndex + 1 == higherIndex)
                    break;
                currentIndex = (higherIndex + lowerIndex) / 2;
            }
            if (lowerIndex == -1)
                lowerIndex = 0;
            indecies[0] = lowerIndex;
            higherIndex = Keys[indecies[0]].Length;
            lowerIndex = -1;
            currentIndex = (higherIndex + lowerIndex) / 2;
            while (lowerIndex + 1 != higherIndex)
            {
                if (Keys[indecies[0]][currentIndex].CompareTo(k) < 0)
                    lowerIndex = currentIndex;
                else
                    higherIndex = currentIndex;
                currentIndex = (higherIndex + lowerIndex) / 2;
            }            
            indecies[1] = higherIndex;
            return indecies;
        }
        /// <summary>
        /// Maps a flat position to a key by subtracting each bin's length until the remainder fits
        /// inside a bin, so the cost grows with the number of bins. Positions at or beyond Count
        /// throw.
        /// </summary>
        public T GetKeyAt(long index)
        {
            long binSize = 0;
            for (long i = 0; i < Keys.Length; i++)
            {
                binSize = Keys[i].Length;
                if (index < binSize)
                    return Keys[i][index];
                index -= binSize;
            }
            throw new Exception("Index outside bounds of list.");
        }
        /// <summary>
        /// All keys, flattened in sorted order. AddBulk uses this as the base of its merge, and
        /// KeyArray builds the same array.
        /// </summary>
        public T[] ToArray()
        {
            var newKeys = new T[Count()];
            long currentIndex = 0;
            for(long i = 0; i < Keys.Length; i++)
            {
                Array.Copy((Array)Keys[i], 0, (Array)newKeys, currentIndex, Keys[i].Length);
                currentIndex += Keys[i].Length;
            }
            return newKeys;
        }
        public T[] KeyArray()
        {
            var newKeys = new T[Count()];
            long currentIndex = 0;
            for (long i = 0; i < Keys.Length; i++)
            {
                Array.Copy((Array)Keys[i], 0, (Array)newKeys, currentIndex, Keys[i].Length);
                currentIndex += Keys[i].Length;
            }
            return newKeys;
        }
        /// <summary>
        /// Values flattened in the same order, so position i matches position i of ToArray.
        /// </summary>
        public U[] ValueArray()
        {
            var newValues = new U[Count()];
            long currentIndex = 0;
            for (long i = 0; i < Values.Length; i++)
            {
                Array.Copy((Array)Values[i], 0, (Array)newValues, currentIndex, Values[i].Length);
                currentIndex += Values[i].Length;
            }
            return newValues;
        }
        /// <summary>
        /// Writes Count as a 64-bit integer, then each pair as key followed by value in key order,
        /// using the supplied writers for the encoding. The bin layout itself is not written.
        /// </summary>
        public void Save(BinaryWriter BW, WriteAByte keyWriter, WriteAByte valueWriter)
        {           
            BW.Write(Count());
            for(long i = 0; i < Keys.Length; i++)
            {
                for(long j = 0; j < Keys[i].Length; j++)
                {
                    keyWriter(Keys[i][j], BW);
                    valueWriter(Values[i][j], BW);
                }
            }
        }

    }
}  
