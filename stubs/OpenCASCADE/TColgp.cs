// Stand-in for OpenCASCADE's TColgp package (.NET binding): arrays and sequences of points with
// their own lower/upper bounds. Real; items are held by reference.
using gp;
using Standard;
using TColStd;

namespace TColgp
{
    public partial class TColgp_Array1OfPnt : StandIn_Array1<gp_Pnt>
    {
        public TColgp_Array1OfPnt() { }
        public TColgp_Array1OfPnt(int lower, int upper) : base(lower, upper) { }
        /// <summary>Array over lower..upper with every item set to p (OCCT's form wraps storage starting at p).</summary>
        public TColgp_Array1OfPnt(gp_Pnt p, int lower, int upper) : base(lower, upper) { Init(p); }
        public TColgp_Array1OfPnt(TColgp_Array1OfPnt other) : base(other) { }
    }

    public partial class TColgp_Array1OfPnt2d : StandIn_Array1<gp_Pnt2d>
    {
        public TColgp_Array1OfPnt2d() { }
        public TColgp_Array1OfPnt2d(int lower, int upper) : base(lower, upper) { }
        public TColgp_Array1OfPnt2d(TColgp_Array1OfPnt2d other) : base(other) { }
    }

    public partial class TColgp_Array2OfPnt : StandIn_Array2<gp_Pnt>
    {
        public TColgp_Array2OfPnt(int rowLower, int rowUpper, int colLower, int colUpper) : base(rowLower, rowUpper, colLower, colUpper) { }
        public TColgp_Array2OfPnt(TColgp_Array2OfPnt other) : base(other) { }
    }

    /// <summary>Handle to an array; Array1() is the array itself, not a copy.</summary>
    public partial class TColgp_HArray1OfPnt : Standard_Transient
    {
        readonly TColgp_Array1OfPnt a;
        public TColgp_HArray1OfPnt(int lower, int upper) { a = new TColgp_Array1OfPnt(lower, upper); }
        public TColgp_HArray1OfPnt(TColgp_Array1OfPnt other) { a = new TColgp_Array1OfPnt(other); }
        /// <summary>
        /// Array1 and ChangeArray1 both return the same writable array that the handle holds, so
        /// edits made through either one show up in Value. In OCCT, Array1 gives a read-only view,
        /// and only ChangeArray1 allows edits.
        /// </summary>
        public TColgp_Array1OfPnt Array1() => a;
        public TColgp_Array1OfPnt ChangeArray1() => a;
        public int Lower() => a.Lower();
        public int Upper() => a.Upper();
        public int Length() => a.Length();
        public gp_Pnt Value(int i) => a.Value(i);
        public void SetValue(int i, gp_Pnt p) => a.SetValue(i, p);
    }

    public partial class TColgp_HArray1OfPnt2d : Standard_Transient
    {
        readonly TColgp_Array1OfPnt2d a;
        public TColgp_HArray1OfPnt2d(int lower, int upper) { a = new TColgp_Array1OfPnt2d(lower, upper); }
        public TColgp_HArray1OfPnt2d(TColgp_Array1OfPnt2d other) { a = new TColgp_Array1OfPnt2d(other); }
        public TColgp_Array1OfPnt2d Array1() => a;
        public TColgp_Array1OfPnt2d ChangeArray1() => a;
        public int Lower() => a.Lower();
        public int Upper() => a.Upper();
        public int Length() => a.Length();
        public gp_Pnt2d Value(int i) => a.Value(i);
        public void SetValue(int i, gp_Pnt2d p) => a.SetValue(i, p);
    }

    public partial class TColgp_SequenceOfPnt : StandIn_Sequence<gp_Pnt>
    {
        public TColgp_SequenceOfPnt() { }
    }
}
