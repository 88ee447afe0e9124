/*
 * Keeps keys, their offsets, a marked flag and any number of sub-index value columns in parallel
 * arrays that share one position per key. Every key lookup is a linear Array.IndexOf scan that
 * finds the first matching key. Add grows all arrays by one slot and RemoveKey shrinks them all,
 * which keeps the positions aligned. Save and Load write and read two upper bounds, then the
 * key/offset pairs, then each sub-index column in full. Marked flags are not saved, so Load clears
 * them.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;

public class KeyOffsetIndex
{
    private Microsoft.VisualBasic.Collection Items;

    // Pubblici e modificabili
    public long[] Keys = {};
    public long[] Offsets = {};
    public bool[] Marked = {};

    /// <summary>
    /// Largest key seen by Add or Load. It starts at 0, so with only negative keys it stays 0, and
    /// removing a key does not lower it.
    /// </summary>
    public long MaxKey;
    public long ExtraValue;

    /// <summary>
    /// One column per sub-index, each indexed by the same position as Keys. Public methods take a
    /// 1-based sub-index number and map it to column number minus one.
    /// </summary>
    private long[][] SubIndexValues = {};

    // =========================
    // Aggiunge una chiave, i valori dei sotto-indici e mantiene l'allineamento
    // =========================
    public void Add(long key, long offset, long[] subIndexValues)
    {
        // The current key count. It becomes the position of the new key, and n + 1 is the new
        // length of every array.
        long n = Keys.GetUpperBound(0) + 1L;

        // Ridimensiona gli array
        Keys = (long[])Utils.CopyArray(Keys, new long[n + 1L]);
        Offsets  = (long[])Utils.CopyArray(Offsets,  new long[n + 1L]);
        Marked  = (bool[])Utils.CopyArray(Marked,  new bool[n + 1L]);

        Keys[(int)n] = key;
        Offsets [(int)n] = offset;
        Marked [(int)n] = false;

        MaxKey = Math.Max(MaxKey, key);

        // Aggiorna gli array dei sotto-indici se presenti
        if (SubIndexValues.GetUpperBound(0) >= 0)
        {
            // Only existing columns are extended. The caller must pass at least SubIndexCount
            // values, and the values are ignored when there are no columns.
            for (int j = SubIndexValues.GetUpperBound(0); j >= 0; j--)
            {
                SubIndexValues[j] = (long[])Utils.CopyArray(SubIndexValues[j], new long[n + 1L]);
                // Metti il valore del sotto-indice j per la nuova chiave
                SubIndexValues[j][(int)n] = subIndexValues[j];
            }
        }
    }

    // =========================
    // Indicizzatore (default property)
    // =========================
    [System.Runtime.CompilerServices.IndexerName("GetOffset")]
    public long this[long key]
    {
        get
        {
            // An absent key yields -1 rather than an exception.
            int idx = Array.IndexOf(Keys, key);
            return idx >= 0 ? Offsets[idx] : -1L;
        }
    }

    public bool GetMarked(long key)
    {
        int idx = Array.IndexOf(Keys, key);
        return idx >= 0 && Marked[idx];
    }

    public void SetMarked(long key, bool value)
    {
        int idx = Array.IndexOf(Keys, key);
        if (idx >= 0)
            Marked[idx] = value;
    }

    // =========================
    // Metodi di salvataggio/caricamento
    // =========================
    public void Save(System.IO.BinaryWriter writer)
    {
        // Upper bounds are written as 4-byte ints, and -1 means empty. Load reads these two values
        // back with ReadInt32.
        writer.Write(Keys.GetUpperBound(0));
        writer.Write(SubIndexValues.GetUpperBound(0));

        for (int i = 0; i <= Keys.GetUpperBound(0); i++)
        {
            writer.Write(Keys[i]);
            writer.Write(Offsets [i]);
        }

        for (int i = 0; i <= SubIndexValues.GetUpperBound(0); i++)
            for (int j = 0; j <= Keys.GetUpperBound(0); j++)
                writer.Write(SubIndexValues[i][j]);
    }

    public void Load(System.IO.BinaryReader reader)
    {
        int keyUpperBound = reader.ReadInt32();
        int subIndexUpperBound = reader.ReadInt32();

        if (keyUpperBound < -1 || subIndexUpperBound < -1)
            throw new System.IO.InvalidDataException("Index data is invalid.");

        if (reader.BaseStream.CanSeek)
        {
            // Each key record takes 16 bytes (two longs), and each column takes keyCount × 8
            // bytes. For example, with 3 keys and 100 bytes left, 48 bytes go to keys and 52
            // remain, so at most 2 columns of 24 bytes fit.
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            long keyCount = keyUpperBound + 1L;
            if (keyCount > remaining / 16L)
                throw new System.IO.InvalidDataException("Index data is truncated or invalid.");
            if (keyCount > 0L && subIndexUpperBound + 1L > (remaining - keyCount * 16L) / (keyCount * 8L))
                throw new System.IO.InvalidDataException("Index data is truncated or invalid.");
        }

        Keys = (long[])Utils.CopyArray(Keys, new long[keyUpperBound + 1]);
        Offsets  = (long[])Utils.CopyArray(Offsets,  new long[keyUpperBound + 1]);
        Marked  = (bool[])Utils.CopyArray(Marked,  new bool[keyUpperBound + 1]);

        for (int i = 0; i <= keyUpperBound; i++)
        {
            Keys[i] = reader.ReadInt64();
            Offsets [i] = reader.ReadInt64();
            Marked [i] = false;
            // MaxKey takes the larger of its current value and each loaded key.
            MaxKey = Math.Max(MaxKey, Keys[i]);
        }

        SubIndexValues = new long[subIndexUpperBound + 1][];
        for (int j = 0; j <= subIndexUpperBound; j++)
        {
            SubIndexValues[j] = new long[keyUpperBound + 1];
            for (int i = 0; i <= keyUpperBound; i++)
                SubIndexValues[j][i] = reader.ReadInt64();
        }
    }

    // =========================
    // Altre funzioni di accesso
    // =========================
    public long GetUpperBound => Microsoft.VisualBasic.Information.UBound(Keys);

    /// <summary>
    /// This is positional, not keyed. An index outside 0..GetUpperBound throws.
    /// </summary>
    public long GetOffsetAt(long index) => Offsets [(int)index];

    public long GetSubIndex(int subIndex, long key)
    {
        int idx = Array.IndexOf(Keys, key);
        // A missing key returns 0, so 0 is also what an absent key reports.
        return idx >= 0 ? SubIndexValues[subIndex - 1][idx] : 0;
    }

    public void SetSubIndex(int subIndex, long key, long value)
    {
        int idx = Array.IndexOf(Keys, key);
        if (idx >= 0)
            SubIndexValues[subIndex - 1][idx] = value;
    }

    /// <summary>
    /// Row 0 holds the matching keys and row 1 their offsets, with one column per match in position
    /// order. With no matches the result has shape [2, 0].
    /// </summary>
    public long[,] GetKeysWithSubIndexValue(int subIndex, long value)
    {
        long[,] result = new long[2, 0];
        for (int i = 0; i <= SubIndexValues[subIndex - 1].GetUpperBound(0); i++)
        {
            if (SubIndexValues[subIndex - 1][i] == value)
            {
                // Only the last dimension grows, so CopyArray keeps the earlier matches.
                result = (long[,])Utils.CopyArray(result, new long[2, result.GetUpperBound(1) + 2]);
                result[0, result.GetUpperBound(1)] = Keys[i];
                result[1, result.GetUpperBound(1)] = Offsets [i];
            }
        }
        return result;
    }

    public int SubIndexCount
    {
        get => SubIndexValues.GetUpperBound(0) + 1;
        set
        {
            // Every column is replaced by an empty array, so any stored sub-index values are
            // dropped.
            SubIndexValues = new long[value - 1 + 1][];
            for (int i = value - 1; i >= 0; i--)
                SubIndexValues[i] = new long[0];
        }
    }

    public void RemoveKey(long key)
    {
        int idx = Array.IndexOf(Keys, key);
        if (idx < 0)
            return;
        RemoveArrayElement(ref Offsets, idx);
        RemoveArrayElement(ref Marked, idx);
        for (int i = SubIndexValues.GetUpperBound(0); i >= 0; i--)
            RemoveArrayElement(ref SubIndexValues[i], idx);
        // Keys shrinks last because RemoveArrayElement takes its new length from Keys. Each array
        // is sized while Keys still holds the old count.
        RemoveArrayElement(ref Keys, idx);
    }

    private void RemoveArrayElement(ref long[] target, int index)
    {
        // n is old count minus one, which is the new length. For example, with 5 keys and index 2,
        // n is 4: the first 2 elements are copied, then 2 more from position 3 onto position 2.
        int n = Keys.GetUpperBound(0);
        long[] tmp = new long[n];
        Array.Copy(target, tmp, index);
        Array.Copy(target, index + 1, tmp, index, n - index);
        target = tmp;
    }

    private void RemoveArrayElement(ref bool[] target, int index)
    {
        int n = Keys.GetUpperBound(0);
        bool[] tmp = new bool[n];
        Array.Copy(target, tmp, index);
        Array.Copy(target, index + 1, tmp, index, n - index);
        target = tmp;
    }

    public void ClearAllMarked()
    {
        int n = Marked.Length - 1;
        for (int i = 0; i <= n; i++)
            Marked[i] = false;
    }
}
