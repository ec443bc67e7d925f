// Stand-in for OpenCASCADE's TColStd package (.NET binding): arrays of integers and reals with
// their own lower/upper bounds, and a packed integer set. Real. Also holds the generic array and
// sequence bases the TColgp/TopTools collections share.
using System;
using System.Collections.Generic;
using Standard;

namespace TColStd
{
    /// <summary>NCollection_Array1: items indexed Lower()..Upper(); an empty array is 1..0.</summary>
    public abstract partial class StandIn_Array1<T> : Standard_Transient
    {
        int lower = 1; T[] items = new T[0];
        protected StandIn_Array1() { }
        protected StandIn_Array1(int lower, int upper)
        {
            if (upper < lower - 1) throw new ArgumentOutOfRangeException(nameof(upper));
            this.lower = lower; items = new T[upper - lower + 1];
        }
        protected StandIn_Array1(StandIn_Array1<T> other) { lower = other.lower; items = (T[])other.items.Clone(); }
        public int Lower() => lower;
        public int Upper() => lower + items.Length - 1;
        public int Length() => items.Length;
        public int Size() => items.Length;
        public bool IsEmpty() => items.Length == 0;
        public T Value(int i) => items[Index(i)];
        public T First() => items[0];
        public T Last() => items[items.Length - 1];
        public void SetValue(int i, T v) => items[Index(i)] = v;
        public void Init(T v) { for (int i = 0; i < items.Length; i++) items[i] = v; }
        /// <summary>New bounds; with copy the overlapping leading items are kept.</summary>
        public void Resize(int newLower, int newUpper, bool copy)
        {
            var n = new T[Math.Max(0, newUpper - newLower + 1)];
            if (copy) Array.Copy(items, n, Math.Min(n.Length, items.Length));
            lower = newLower; items = n;
        }
        int Index(int i)
        {
            if (i < lower || i > Upper()) throw new IndexOutOfRangeException($"index {i} outside {lower}..{Upper()}");
            return i - lower;
        }
        internal IEnumerable<T> StandIn_Items => items;
    }

    /// <summary>NCollection_Array2: items indexed (row, col) over their own row and column bounds.</summary>
    public abstract partial class StandIn_Array2<T> : Standard_Transient
    {
        int rlo, clo; T[,] items;
        protected StandIn_Array2(int rowLower, int rowUpper, int colLower, int colUpper)
        {
            rlo = rowLower; clo = colLower; items = new T[Math.Max(0, rowUpper - rowLower + 1), Math.Max(0, colUpper - colLower + 1)];
        }
        protected StandIn_Array2(StandIn_Array2<T> other) { rlo = other.rlo; clo = other.clo; items = (T[,])other.items.Clone(); }
        public int LowerRow() => rlo;
        public int UpperRow() => rlo + items.GetLength(0) - 1;
        public int LowerCol() => clo;
        public int UpperCol() => clo + items.GetLength(1) - 1;
        public int ColLength() => items.GetLength(0);
        public int RowLength() => items.GetLength(1);
        public int NbRows() => items.GetLength(0);
        public int NbColumns() => items.GetLength(1);
        public int Size() => items.Length;
        public int Length() => items.Length;
        public T Value(int row, int col) { Check(row, col); return items[row - rlo, col - clo]; }
        public void SetValue(int row, int col, T v) { Check(row, col); items[row - rlo, col - clo] = v; }
        /// <summary>New bounds; with copy the items of the overlapping leading rows and columns are kept.</summary>
        public void Resize(int rowLower, int rowUpper, int colLower, int colUpper, bool copy)
        {
            var n = new T[Math.Max(0, rowUpper - rowLower + 1), Math.Max(0, colUpper - colLower + 1)];
            if (copy)
                for (int i = 0; i < Math.Min(n.GetLength(0), items.GetLength(0)); i++)
                    for (int j = 0; j < Math.Min(n.GetLength(1), items.GetLength(1)); j++) n[i, j] = items[i, j];
            rlo = rowLower; clo = colLower; items = n;
        }
        void Check(int row, int col)
        {
            if (row < rlo || row > UpperRow() || col < clo || col > UpperCol())
                throw new IndexOutOfRangeException($"index ({row}, {col}) outside ({rlo}..{UpperRow()}, {clo}..{UpperCol()})");
        }
    }

    /// <summary>NCollection_Sequence: a 1-based growable list.</summary>
    public abstract partial class StandIn_Sequence<T> : Standard_Transient, IEnumerable<T>
    {
        internal readonly List<T> Items = new List<T>();
        public int Lower() => 1;
        public int Upper() => Items.Count;
        public int Length() => Items.Count;
        public int Size() => Items.Count;
        public bool IsEmpty() => Items.Count == 0;
        public void Clear() => Items.Clear();
        public void Append(T v) => Items.Add(v);
        public void Prepend(T v) => Items.Insert(0, v);
        public T Value(int i) => Items[i - 1];
        public T First() => Items[0];
        public T Last() => Items[Items.Count - 1];
        public void SetValue(int i, T v) => Items[i - 1] = v;
        public void Remove(int i) => Items.RemoveAt(i - 1);
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class TColStd_Array1OfInteger : StandIn_Array1<int>
    {
        public TColStd_Array1OfInteger() { }
        public TColStd_Array1OfInteger(int lower, int upper) : base(lower, upper) { }
        public TColStd_Array1OfInteger(TColStd_Array1OfInteger other) : base(other) { }
    }

    public partial class TColStd_Array1OfReal : StandIn_Array1<double>
    {
        public TColStd_Array1OfReal() { }
        public TColStd_Array1OfReal(int lower, int upper) : base(lower, upper) { }
        public TColStd_Array1OfReal(TColStd_Array1OfReal other) : base(other) { }
    }

    public partial class TColStd_Array2OfReal : StandIn_Array2<double>
    {
        public TColStd_Array2OfReal(int rowLower, int rowUpper, int colLower, int colUpper) : base(rowLower, rowUpper, colLower, colUpper) { }
        public TColStd_Array2OfReal(TColStd_Array2OfReal other) : base(other) { }
    }

    /// <summary>Handle to an array; Array1() is the array itself, not a copy.</summary>
    public partial class TColStd_HArray1OfInteger : Standard_Transient
    {
        readonly TColStd_Array1OfInteger a;
        public TColStd_HArray1OfInteger(int lower, int upper) { a = new TColStd_Array1OfInteger(lower, upper); }
        public TColStd_HArray1OfInteger(TColStd_Array1OfInteger other) { a = new TColStd_Array1OfInteger(other); }
        public TColStd_Array1OfInteger Array1() => a;
        public TColStd_Array1OfInteger ChangeArray1() => a;
        public int Lower() => a.Lower();
        public int Upper() => a.Upper();
        public int Length() => a.Length();
        public int Value(int i) => a.Value(i);
        public void SetValue(int i, int v) => a.SetValue(i, v);
    }

    public partial class TColStd_HArray1OfReal : Standard_Transient
    {
        readonly TColStd_Array1OfReal a;
        public TColStd_HArray1OfReal(int lower, int upper) { a = new TColStd_Array1OfReal(lower, upper); }
        public TColStd_HArray1OfReal(TColStd_Array1OfReal other) { a = new TColStd_Array1OfReal(other); }
        public TColStd_Array1OfReal Array1() => a;
        public TColStd_Array1OfReal ChangeArray1() => a;
        public int Lower() => a.Lower();
        public int Upper() => a.Upper();
        public int Length() => a.Length();
        public double Value(int i) => a.Value(i);
        public void SetValue(int i, double v) => a.SetValue(i, v);
    }

    /// <summary>Set of integers; the minimal/maximal mapped of an empty map are 0.</summary>
    public partial class TColStd_PackedMapOfInteger : Standard_Transient
    {
        readonly SortedSet<int> set = new SortedSet<int>();
        public TColStd_PackedMapOfInteger() { }
        public bool Add(int k) => set.Add(k);
        public bool Contains(int k) => set.Contains(k);
        public bool Remove(int k) => set.Remove(k);
        public void Clear() => set.Clear();
        public int Extent() => set.Count;
        public int Size() => set.Count;
        public bool IsEmpty() => set.Count == 0;
        public int GetMinimalMapped() => set.Count == 0 ? 0 : set.Min;
        public int GetMaximalMapped() => set.Count == 0 ? 0 : set.Max;
        internal IEnumerable<int> StandIn_Keys => set;
    }
}
