/*
 * Keeps a sorted map from comparable keys to values as parallel jagged arrays: strip h of keys
 * matches strip h of values index for index, and keys ascend within and across strips. A lookup
 * binary-searches the strips by their first keys, then searches inside the chosen strip. Inserts
 * grow one strip, and every so many inserts any strip that has grown too long is cut into slices;
 * removals shrink or drop a strip and never merge strips. The lookup and update methods lock
 * LockObject; C# locks are reentrant, so SetManySorted can call Set and Count while holding it.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace MineDex {
	public class RapidDictionary<T, U> where T : IComparable<T> {
		/// <summary>
		/// Floor for the slice size, so a small store splits a strip only once it exceeds 32
		/// entries.
		/// </summary>
		private const long minimumRebalanceSize = 16;

		private U defaultReturnValue;

		/// <summary>
		/// Incremented on every InternalRebalance call; an unforced call splits nothing until this
		/// reaches autoRebalanceAfterThisManyCounts, and each full pass resets it to zero.
		/// </summary>
		private long counterSinceRebalance = 0;
		/// <summary>
		/// Serves both as the number of inserts between split passes and as the slice length; each
		/// pass resets it to the larger of 16 and the square root of Count, e.g. 1024 entries give
		/// 32, so strips over 64 get cut.
		/// </summary>
		public long autoRebalanceAfterThisManyCounts = 16;
		
		public object LockObject = new object();

		/// <summary>
		/// keys[h] and values[h] always have the same length, and values[h][i] belongs to
		/// keys[h][i].
		/// </summary>
		public T[][] keys = new T[0][];
		public U[][] values = new U[0][];

		public RapidDictionary(U defaultReturn) {
			defaultReturnValue = defaultReturn;
		}

		/// <summary>
		/// The two arrays become the only strip as given, without sorting, so key must already
		/// ascend and val must match it in length; the forced rebalance then splits it.
		/// </summary>
		public RapidDictionary(U defaultReturn, T[] key, U[] val) {
			defaultReturnValue = defaultReturn;
			keys = new T[1][];
			keys[0] = key;
			values = new U[1][];
			values[0] = val;
			InternalRebalance(true);
		}

		public void Set(T key, U val) {
			lock (LockObject) {
				// An empty store, meaning no strips or one empty strip, gets a fresh one-entry
				// strip, since SeekKeyLogic returns -1 there.
				if (keys.Length < 1 || (keys.Length == 1 && keys[0].Length < 1)) {
					keys = new T[1][];
					keys[0] = new T[1];
					keys[0][0] = key;
					
					values = new U[1][];
					values[0] = new U[1];
					values[0][0] = val;
					
					return;
				}
				long[] kl = SeekKeyLogic(key);
				// kl[1] equals the strip length when key is above every key in that strip, so the
				// length check guards the index before the equality test.
				if (keys[kl[0]].Length > kl[1] && keys[kl[0]][kl[1]].Equals(key)) {
					values[kl[0]][kl[1]] = val;
					return;
				}
				// Inserts at kl[1] through an array one longer: entries before the position, the
				// new entry, then the rest shifted by one. Example: strip [10,20,30] and key 25
				// give kl[1]=2 and [10,20,25,30].
				T[] newKeys = new T[values[kl[0]].Length + 1];
				Array.Copy(keys[kl[0]], 0, newKeys, 0, kl[1]);
				newKeys[kl[1]] = key;
				Array.Copy(keys[kl[0]], kl[1], newKeys, kl[1] + 1, keys[kl[0]].Length - kl[1]);
				keys[kl[0]] = newKeys;
				U[] newValues = new U[values[kl[0]].Length + 1];
				Array.Copy(values[kl[0]], 0, newValues, 0, kl[1]);
				newValues[kl[1]] = val;
				Array.Copy(values[kl[0]], kl[1], newValues, kl[1] + 1, values[kl[0]].Length - kl[1]);
				values[kl[0]] = newValues;
				InternalRebalance();
			}
		}

		/// <summary>
		/// Overwrites only an existing key and reports whether it did; it never inserts or
		/// rebalances.
		/// </summary>
		public bool SetWhereKeyExists(T key, U val) {
			lock (LockObject) {
				if (keys.Length < 1 || (keys.Length == 1 && keys[0].Length < 1)) {
					return false;
				}
				long[] kl = SeekKeyLogic(key);
				if (keys[kl[0]].Length > kl[1] && keys[kl[0]][kl[1]].Equals(key)) {
					values[kl[0]][kl[1]] = val;
					return true;
				}
				return false;
			}
		}

		public void SetManySorted(T[] SortedKeysToAdd, U[] CommensurateValuesToAdd) {
			lock (LockObject) {
				// Few keys into a large store go through Set one by one; otherwise everything is
				// flattened, appended, re-sorted as one array and re-split. Keys already stored are
				// updated in place on that path, and a values array shorter than the keys throws.
				if (SortedKeysToAdd.Length < 100 && Count() > 1000) {//small updates relative to entire size of data
					for (long z = 0; z < SortedKeysToAdd.Length; z++) {
						Set(SortedKeysToAdd[z], CommensurateValuesToAdd[z]);
					}
					return;
				}
				// Keys already stored are overwritten here and left out, so only new keys join the
				// merge.
				List<T> addKeys = new List<T>();
				List<U> addVals = new List<U>();
				for (long z = 0; z < SortedKeysToAdd.Length; z++) {
					if (!SetWhereKeyExists(SortedKeysToAdd[z], CommensurateValuesToAdd[z])) {
						addKeys.Add(SortedKeysToAdd[z]);
						addVals.Add(CommensurateValuesToAdd[z]);
					}
				}
				SortedKeysToAdd = addKeys.ToArray();
				CommensurateValuesToAdd = addVals.ToArray();
				T[] existingKeys = ListOfKeys();
				T[] allKeys = new T[existingKeys.Length + SortedKeysToAdd.Length];
				Array.Copy(existingKeys, allKeys, existingKeys.Length);
				Array.Copy(SortedKeysToAdd, 0, allKeys, existingKeys.Length, SortedKeysToAdd.Length);
				U[] existingVals = ListOfValues();
				U[] allVals = new U[existingVals.Length + CommensurateValuesToAdd.Length];
				Array.Copy(existingVals, allVals, existingVals.Length);
				Array.Copy(CommensurateValuesToAdd, 0, allVals, existingVals.Length, CommensurateValuesToAdd.Length);
				// Sorts the combined keys and moves the values with them, so this path does not
				// rely on the input order; the result becomes one strip that the forced rebalance
				// splits.
				Array.Sort(allKeys, allVals);
				keys = new T[1][];
				keys[0] = allKeys;
				values = new U[1][];
				values[0] = allVals;
				InternalRebalance(true);
			}
		}
		/// <summary>
		/// Example: with slice size 16, a 40-entry strip exceeds 32, and 40/16 gives 2 slices of 16
		/// and 24, the last taking the remainder. That remainder stays under twice the slice size,
		/// so the later pass over those slices leaves them alone.
		/// </summary>
		private void InternalRebalance(bool force = false) {//split any array longer than twice the rebalance size into slices of that size
			counterSinceRebalance++;
			if (!force && counterSinceRebalance < autoRebalanceAfterThisManyCounts) { return; }
			autoRebalanceAfterThisManyCounts = Math.Max(minimumRebalanceSize, (long)Math.Sqrt(Count()));
			long tooBig = autoRebalanceAfterThisManyCounts * 2;
			for (long h = 0; h < keys.Length; h++) {
				if (keys[h].Length > tooBig) {
					long newDivisions = keys[h].Length / autoRebalanceAfterThisManyCounts;
					List<T[]> newKeysStrip = new List<T[]>();
					List<U[]> newValueStrip = new List<U[]>();
					long traveller = 0;
					for (long y = 0; y < newDivisions; y++) {
						long newSliceLength = autoRebalanceAfterThisManyCounts;
						if (newDivisions - y == 1) {
							newSliceLength = keys[h].Length - traveller;
						}
						T[] newKeysStripSlice = new T[newSliceLength];
						Array.Copy(keys[h], traveller, newKeysStripSlice, 0, newSliceLength);
						newKeysStrip.Add(newKeysStripSlice);
						U[] newValueStripSlice = new U[newSliceLength];
						Array.Copy(values[h], traveller, newValueStripSlice, 0, newSliceLength);
						newValueStrip.Add(newValueStripSlice);
						traveller += newKeysStripSlice.Length;
					}
					// The outer arrays grow by the slice count minus one: strips before h stay,
					// the slices replace strip h, and later strips shift right.
					T[][] kz = new T[keys.Length + newKeysStrip.Count - 1][];
					Array.Copy(keys, 0, kz, 0, h);
					U[][] vz = new U[kz.Length][];
					Array.Copy(values, 0, vz, 0, h);
					for (int x = 0; x < newKeysStrip.Count; x++) {
						kz[h + x] = newKeysStrip[x];
						vz[h + x] = newValueStrip[x];
					}
					Array.Copy(keys, h + 1, kz, h + newKeysStrip.Count, keys.Length - h - 1);
					keys = kz;
					Array.Copy(values, h + 1, vz, h + newKeysStrip.Count, values.Length - h - 1);
					values = vz;
				}
			}
			counterSinceRebalance = 0;
		}
		
		/// <summary>
		/// A missing key is ignored; removal never rebalances, so strips can shrink to one entry.
		/// </summary>
		public void RemoveByKey (T key) {
			lock (LockObject) {
				long[] kl = LocateKey(key);
				if (kl != null && kl[0] != -1 && kl[1] != -1) {
					// The last entry of a strip takes the whole strip with it, since an empty
					// strip has no first key for SeekKeyLogic to compare.
					if (keys[kl[0]].Length < 2) {
						T[][] kz = new T[keys.Length - 1][];
						Array.Copy(keys, kz, kl[0]);
						if (kl[0] < keys.GetUpperBound(0)) {
							Array.Copy(keys, kl[0] + 1, kz, kl[0], keys.Length - kl[0] - 1);
						}
						keys = kz;
						U[][] vz = new U[values.Length - 1][];
						Array.Copy(values, vz, kl[0]);
						if (kl[0] < values.GetUpperBound(0)) {
							Array.Copy(values, kl[0] + 1, vz, kl[0], values.Length - kl[0] - 1);
						}
						values = vz;
						return;
					}
					T[] newKeys = new T[keys[kl[0]].Length - 1];
					Array.Copy(keys[kl[0]], newKeys, kl[1]);
					Array.Copy(keys[kl[0]], kl[1] + 1, newKeys, kl[1], keys[kl[0]].Length - kl[1] - 1);
					keys[kl[0]] = newKeys;
					U[] newValues = new U[values[kl[0]].Length - 1];
					Array.Copy(values[kl[0]], newValues, kl[1]);
					Array.Copy(values[kl[0]], kl[1] + 1, newValues, kl[1], values[kl[0]].Length - kl[1] - 1);
					values[kl[0]] = newValues;
				}
			}
		}

		/// <summary>
		/// Returns the value given to the constructor when the key is absent.
		/// </summary>
		public U Get(T key) {
			lock (LockObject) {
				long[] kl = LocateKey(key);
				if (kl == null || kl[0] < 0 || kl[1] < 0) {
					return defaultReturnValue;	
				}
				return values[kl[0]][kl[1]];
			}
		}
		
		public bool Exists(T key) {
			lock (LockObject) {
				long[] kl = LocateKey(key);
				if (kl == null || kl[0] == -1 || kl[1] == -1) {
					return false;	
				}
				return true;
			}
		}
		public long Count() {
			lock (LockObject) {
				long r1 = keys.Sum(o => o.Length);
				return r1;
			}
		}

		/// <summary>
		/// Returns {strip, index} only on an exact match, otherwise null.
		/// </summary>
		public long[] LocateKey(T key) {
			lock (LockObject) {
				long[] kl = SeekKeyLogic(key);
				if (kl[0] == -1) { return null; }
				if (keys[kl[0]].Length > kl[1] && keys[kl[0]][kl[1]].Equals(key)) {
					return kl;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the insertion point {strip, index} without testing equality: the last strip
		/// whose first key is not above key (strip 0 if key is below all), then the first index
		/// whose key is not below key. Example: strips [1,5] and [9,12] with key 7 give {0,2}.
		/// </summary>
		private long[] SeekKeyLogic(T key) {
			long[] loc = { -1, -1 };
			if (keys.Length <= 0 || keys[0].Length < 1) { return loc; }
			long upper = keys.Length;
			long lower = -1;
			long i = (upper + lower) / 2;
			while (lower + 1 != upper) {
				if (keys[i][0].CompareTo(key) > 0) {
					upper = i;
				} else {
					lower = i;
				}
				i = (upper + lower) / 2;
			}
			if (lower == -1) { lower = 0; }
			loc[0] = lower;
			upper = keys[loc[0]].Length;
			lower = -1;
			i = (upper + lower) / 2;
			while (lower + 1 != upper) {
				if (keys[loc[0]][i].CompareTo(key) < 0) {
					lower = i;
				} else {
					upper = i;
				}
				i = (upper + lower) / 2;
			}
			loc[1] = upper;
			return loc;
		}

		/// <summary>
		/// Concatenating the strips in order yields every key ascending; ListOfValues yields the
		/// matching values in the same order.
		/// </summary>
		public T[] ListOfKeys() {
			lock (LockObject) {
				T[] r = new T[Count()];
				long rInc = 0;
				for (long i = 0; i < keys.Length; i++) {
					Array.Copy(keys[i], 0, r, rInc, keys[i].Length);
					rInc += keys[i].Length;
				}
				return r;
			}
		}
		public U[] ListOfValues() {
			lock (LockObject) {
				U[] r = new U[Count()];
				long rInc = 0;
				for (long i = 0; i < values.Length; i++) {
					Array.Copy(values[i], 0, r, rInc, values[i].Length);
					rInc += values[i].Length;
				}
				return r;
			}
		}
		
		/// <summary>
		/// Treats the strips as one sequence by subtracting each strip's length until idx falls
		/// inside one. Example: strips of 16 and 24 with idx 20 give keys[1][4].
		/// </summary>
		public T KeyAt(long idx) {
			lock (LockObject) {
				long LitIndex = 0; //locate within whose lists
				for (long i = 0; i < keys.Length; i++) {
					LitIndex = keys[i].Length;
					if (idx < LitIndex) {
						return keys[i][idx];
					}
					idx -= LitIndex;
				}
				throw new Exception("Index outside bounds of list.");
			}
		}
		public U ValueAt(long idx) {
			lock (LockObject) {
				long LitIndex = 0;
				for (long i = 0; i < values.Length; i++) {
					LitIndex = values[i].Length;
					if (idx < LitIndex) {
						return values[i][idx];
					}
					idx -= LitIndex;
				}
				throw new Exception("Index outside bounds of list.");
			}
		}

		/// <summary>
		/// Writes Count as a long, then each key followed by its value in ascending key order
		/// through the supplied writers, without taking LockObject.
		/// </summary>
		public void Save(BinaryWriter bw, ObjectWriter writeKey, ObjectWriter writeVal) {
			bw.Write(this.Count());
			for (long z= 0; z < keys.Length; z++) {
				for (long i = 0; i < keys[z].Length; i++) {
					writeKey(keys[z][i], bw);
					writeVal(values[z][i], bw);
				}
			}
		}
	}
}
