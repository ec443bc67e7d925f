// Stand-in for OpenCASCADE's TCollection package (.NET binding): strings. Real: they hold the
// given text.
using Standard;

namespace TCollection
{
    public partial class TCollection_AsciiString : Standard_Transient
    {
        /// <summary>
        /// The text is fixed once made; OCCT's TCollection_AsciiString can also be changed in
        /// place, for example by AssignCat.
        /// </summary>
        readonly string s;
        public TCollection_AsciiString() : this("") { }
        public TCollection_AsciiString(string s) { this.s = s ?? ""; }
        public string ToCString() => s;
        public int Length() => s.Length;
        public bool IsEmpty() => s.Length == 0;
        public bool IsEqual(string o) => s == o;
        public override string ToString() => s;
    }

    public partial class TCollection_ExtendedString : Standard_Transient
    {
        readonly string s;
        public TCollection_ExtendedString() : this("") { }
        public TCollection_ExtendedString(string s) { this.s = s ?? ""; }
        public string ToExtString() => s;
        public int Length() => s.Length;
        public bool IsEmpty() => s.Length == 0;
        public override string ToString() => s;
    }

    public partial class TCollection_HAsciiString : Standard_Transient
    {
        readonly TCollection_AsciiString s;
        public TCollection_HAsciiString(string s) { this.s = new TCollection_AsciiString(s); }
        public TCollection_HAsciiString(TCollection_AsciiString s) : this(s.ToCString()) { }
        public TCollection_AsciiString String() => s;
        public string ToCString() => s.ToCString();
        public int Length() => s.Length();
        public override string ToString() => s.ToCString();
    }
}
