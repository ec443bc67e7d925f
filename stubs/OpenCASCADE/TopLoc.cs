// Stand-in for OpenCASCADE's TopLoc package (.NET binding): a location is a held gp_Trsf
// (none = identity), composed by real matrix multiplication.
using gp;
using Standard;

namespace TopLoc
{
    public partial class TopLoc_Location : Standard_Transient
    {
        internal readonly gp_Trsf Trsf; // null = identity

        public TopLoc_Location() { }
        public TopLoc_Location(gp_Trsf t) { Trsf = t == null || t.Form() == gp_TrsfForm.gp_Identity ? null : t.Copy(); }

        public bool IsIdentity() => Trsf == null;
        public gp_Trsf Transformation() => Trsf ?? new gp_Trsf();
        public TopLoc_Location Multiplied(TopLoc_Location other) =>
            other == null || other.IsIdentity() ? this : IsIdentity() ? other : new TopLoc_Location(Trsf.Multiplied(other.Trsf));
        public TopLoc_Location Inverted() => IsIdentity() ? this : new TopLoc_Location(Trsf.Inverted());
        public bool IsEqual(TopLoc_Location other) => other != null && (ReferenceEquals(Trsf, other.Trsf) || IsIdentity() && other.IsIdentity());
        public bool IsDifferent(TopLoc_Location other) => !IsEqual(other);
    }
}
