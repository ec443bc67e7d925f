// Stand-in for OpenCASCADE's gp package (.NET binding): points, vectors, axes, elementary
// surfaces and transformations. Real: every member computes what its name says.
using System;
using Standard;

namespace gp
{
    public static partial class gp
    {
        public static double Resolution() => 2.2250738585072014e-308; // RealSmall()
        public static gp_Ax1 OX() => new gp_Ax1(new gp_Pnt(), new gp_Dir(1, 0, 0));
        public static gp_Ax1 OY() => new gp_Ax1(new gp_Pnt(), new gp_Dir(0, 1, 0));
        public static gp_Ax1 OZ() => new gp_Ax1(new gp_Pnt(), new gp_Dir(0, 0, 1));
    }

    public enum gp_TrsfForm { gp_Identity, gp_Rotation, gp_Translation, gp_PntMirror, gp_Ax1Mirror, gp_Ax2Mirror, gp_Scale, gp_CompoundTrsf, gp_Other }

    public partial class gp_XYZ : Standard_Transient
    {
        double x, y, z;
        public gp_XYZ() { }
        public gp_XYZ(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public double X() => x;
        public double Y() => y;
        public double Z() => z;
        public double Coord(int i) => i == 1 ? x : i == 2 ? y : i == 3 ? z : throw new ArgumentOutOfRangeException(nameof(i));
        public void SetCoord(int i, double v) { if (i == 1) x = v; else if (i == 2) y = v; else if (i == 3) z = v; else throw new ArgumentOutOfRangeException(nameof(i)); }
        public void SetCoord(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public double Modulus() => Math.Sqrt(SquareModulus());
        public double SquareModulus() => x * x + y * y + z * z;
        public double Dot(gp_XYZ o) => x * o.x + y * o.y + z * o.z;
        public gp_XYZ Crossed(gp_XYZ o) => new gp_XYZ(y * o.z - z * o.y, z * o.x - x * o.z, x * o.y - y * o.x);
        public gp_XYZ Added(gp_XYZ o) => new gp_XYZ(x + o.x, y + o.y, z + o.z);
        public gp_XYZ Subtracted(gp_XYZ o) => new gp_XYZ(x - o.x, y - o.y, z - o.z);
        public gp_XYZ Multiplied(double s) => new gp_XYZ(x * s, y * s, z * s);
        public gp_XYZ Divided(double s) => new gp_XYZ(x / s, y / s, z / s);
        public gp_XYZ Normalized() { double m = Modulus(); if (m <= gp.Resolution()) throw new InvalidOperationException("gp_XYZ::Normalized: null vector"); return Divided(m); }
        public static gp_XYZ operator +(gp_XYZ a, gp_XYZ b) => a.Added(b);
        public static gp_XYZ operator -(gp_XYZ a, gp_XYZ b) => a.Subtracted(b);
        public static gp_XYZ operator *(gp_XYZ a, double s) => a.Multiplied(s);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public partial class gp_XY : Standard_Transient
    {
        double x, y;
        public gp_XY() { }
        public gp_XY(double x, double y) { this.x = x; this.y = y; }
        public double X() => x;
        public double Y() => y;
        public void SetCoord(double x, double y) { this.x = x; this.y = y; }
        public double Modulus() => Math.Sqrt(x * x + y * y);
        public gp_XY Added(gp_XY o) => new gp_XY(x + o.x, y + o.y);
        public gp_XY Subtracted(gp_XY o) => new gp_XY(x - o.x, y - o.y);
        public gp_XY Multiplied(double s) => new gp_XY(x * s, y * s);
        public override string ToString() => $"({x}, {y})";
    }

    public partial class gp_Pnt : Standard_Transient
    {
        readonly gp_XYZ c;
        public gp_Pnt() { c = new gp_XYZ(); }
        public gp_Pnt(double x, double y, double z) { c = new gp_XYZ(x, y, z); }
        public gp_Pnt(gp_XYZ xyz) { c = new gp_XYZ(xyz.X(), xyz.Y(), xyz.Z()); }
        public double X() => c.X();
        public double Y() => c.Y();
        public double Z() => c.Z();
        public gp_XYZ XYZ() => new gp_XYZ(c.X(), c.Y(), c.Z());
        public void SetCoord(double x, double y, double z) => c.SetCoord(x, y, z);
        public void SetXYZ(gp_XYZ xyz) => c.SetCoord(xyz.X(), xyz.Y(), xyz.Z());
        public double SquareDistance(gp_Pnt o) => c.Subtracted(o.c).SquareModulus();
        public double Distance(gp_Pnt o) => Math.Sqrt(SquareDistance(o));
        public bool IsEqual(gp_Pnt o, double tol) => Distance(o) <= tol;
        public gp_Pnt Translated(gp_Vec v) => new gp_Pnt(c.Added(v.XYZ()));
        public gp_Pnt Transformed(gp_Trsf t) => new gp_Pnt(t.Apply(c));
        public void Transform(gp_Trsf t) => SetXYZ(t.Apply(c));
        public override string ToString() => c.ToString();
    }

    public partial class gp_Vec : Standard_Transient
    {
        readonly gp_XYZ c;
        public gp_Vec() { c = new gp_XYZ(); }
        public gp_Vec(double x, double y, double z) { c = new gp_XYZ(x, y, z); }
        public gp_Vec(gp_XYZ xyz) { c = new gp_XYZ(xyz.X(), xyz.Y(), xyz.Z()); }
        public gp_Vec(gp_Dir d) : this(d.XYZ()) { }
        public gp_Vec(gp_Pnt p1, gp_Pnt p2) { c = p2.XYZ().Subtracted(p1.XYZ()); }
        public double X() => c.X();
        public double Y() => c.Y();
        public double Z() => c.Z();
        public gp_XYZ XYZ() => new gp_XYZ(c.X(), c.Y(), c.Z());
        public void SetCoord(double x, double y, double z) => c.SetCoord(x, y, z);
        public double Magnitude() => c.Modulus();
        public double SquareMagnitude() => c.SquareModulus();
        public double Dot(gp_Vec o) => c.Dot(o.c);
        public gp_Vec Crossed(gp_Vec o) => new gp_Vec(c.Crossed(o.c));
        public gp_Vec Added(gp_Vec o) => new gp_Vec(c.Added(o.c));
        public gp_Vec Multiplied(double s) => new gp_Vec(c.Multiplied(s));
        public gp_Vec Reversed() => new gp_Vec(c.Multiplied(-1));
        public void Normalize() { var n = c.Normalized(); c.SetCoord(n.X(), n.Y(), n.Z()); }
        public gp_Vec Normalized() => new gp_Vec(c.Normalized());
        public double Angle(gp_Vec o)
        {
            double m = Magnitude() * o.Magnitude();
            if (m <= gp.Resolution()) throw new InvalidOperationException("gp_Vec::Angle: null vector");
            return Math.Atan2(c.Crossed(o.c).Modulus(), c.Dot(o.c));
        }
        public gp_Vec Rotated(gp_Ax1 axis, double angle)
        {
            var t = new gp_Trsf(); t.SetRotation(axis, angle);
            return new gp_Vec(t.ApplyVector(c));
        }
        public gp_Vec Transformed(gp_Trsf t) => new gp_Vec(t.ApplyVector(c));
        public override string ToString() => c.ToString();
    }

    public partial class gp_Dir : Standard_Transient
    {
        readonly gp_XYZ c;
        public gp_Dir() { c = new gp_XYZ(1, 0, 0); }
        public gp_Dir(double x, double y, double z) : this(new gp_XYZ(x, y, z)) { }
        public gp_Dir(gp_Vec v) : this(v.XYZ()) { }
        public gp_Dir(gp_XYZ xyz)
        {
            if (xyz.Modulus() <= gp.Resolution()) throw new InvalidOperationException("gp_Dir: null vector");
            c = xyz.Normalized();
        }
        public double X() => c.X();
        public double Y() => c.Y();
        public double Z() => c.Z();
        public gp_XYZ XYZ() => new gp_XYZ(c.X(), c.Y(), c.Z());
        public void Reverse() => c.SetCoord(-c.X(), -c.Y(), -c.Z());
        public gp_Dir Reversed() => new gp_Dir(c.Multiplied(-1));
        public double Dot(gp_Dir o) => c.Dot(o.c);
        public gp_Dir Crossed(gp_Dir o) => new gp_Dir(c.Crossed(o.c));
        public gp_Dir Transformed(gp_Trsf t) => new gp_Dir(t.ApplyVector(c));
        /// <summary>
        /// Unlike OCCT, where IsParallel compares the angle between the directions with angTol,
        /// this stub compares the cross product with sin(angTol). The two agree for small
        /// tolerances but not large ones. With angTol = 2, perpendicular directions give a cross
        /// modulus of 1, which is more than sin(2) ≈ 0.909, so the stub returns false. OCCT returns
        /// true for any pair once angTol is at least pi/2.
        /// </summary>
        public bool IsParallel(gp_Dir o, double angTol) => c.Crossed(o.c).Modulus() <= Math.Sin(angTol);
        public override string ToString() => c.ToString();
    }

    public partial class gp_Pnt2d : Standard_Transient
    {
        readonly gp_XY c;
        public gp_Pnt2d() { c = new gp_XY(); }
        public gp_Pnt2d(double x, double y) { c = new gp_XY(x, y); }
        public gp_Pnt2d(gp_XY xy) { c = new gp_XY(xy.X(), xy.Y()); }
        public double X() => c.X();
        public double Y() => c.Y();
        public gp_XY XY() => new gp_XY(c.X(), c.Y());
        public void SetCoord(double x, double y) => c.SetCoord(x, y);
        public double SquareDistance(gp_Pnt2d o) { double dx = X() - o.X(), dy = Y() - o.Y(); return dx * dx + dy * dy; }
        public double Distance(gp_Pnt2d o) => Math.Sqrt(SquareDistance(o));
        public override string ToString() => c.ToString();
    }

    public partial class gp_Vec2d : Standard_Transient
    {
        readonly gp_XY c;
        public gp_Vec2d() { c = new gp_XY(); }
        public gp_Vec2d(double x, double y) { c = new gp_XY(x, y); }
        public gp_Vec2d(gp_XY xy) { c = new gp_XY(xy.X(), xy.Y()); }
        public gp_Vec2d(gp_Pnt2d p1, gp_Pnt2d p2) { c = p2.XY().Subtracted(p1.XY()); }
        public double X() => c.X();
        public double Y() => c.Y();
        public gp_XY XY() => new gp_XY(c.X(), c.Y());
        public double Magnitude() => c.Modulus();
        public override string ToString() => c.ToString();
    }

    public partial class gp_Ax1 : Standard_Transient
    {
        readonly gp_Pnt loc; readonly gp_Dir dir;
        public gp_Ax1() : this(new gp_Pnt(), new gp_Dir(0, 0, 1)) { }
        public gp_Ax1(gp_Pnt p, gp_Dir d) { loc = new gp_Pnt(p.XYZ()); dir = new gp_Dir(d.XYZ()); }
        public gp_Pnt Location() => new gp_Pnt(loc.XYZ());
        public gp_Dir Direction() => new gp_Dir(dir.XYZ());
        public gp_Ax1 Reversed() => new gp_Ax1(loc, dir.Reversed());
    }

    /// <summary>Right-handed coordinate system (gp_Ax2); gp_Ax3 may be left-handed.</summary>
    public partial class gp_Ax2 : Standard_Transient
    {
        protected gp_Pnt loc; protected gp_Dir dir, xdir, ydir;
        public gp_Ax2() : this(new gp_Pnt(), new gp_Dir(0, 0, 1), new gp_Dir(1, 0, 0)) { }
        public gp_Ax2(gp_Pnt p, gp_Dir n) : this(p, n, DefaultXDirection(n)) { }
        public gp_Ax2(gp_Pnt p, gp_Dir n, gp_Dir vx)
        {
            loc = new gp_Pnt(p.XYZ()); dir = new gp_Dir(n.XYZ());
            ydir = dir.Crossed(vx); xdir = ydir.Crossed(dir);
        }
        /// <summary>OCCT's choice of X direction for a main direction alone: perpendicular, one coordinate zero.</summary>
        internal static gp_Dir DefaultXDirection(gp_Dir n)
        {
            double a = n.X(), b = n.Y(), c = n.Z(), aa = Math.Abs(a), ba = Math.Abs(b), ca = Math.Abs(c);
            if (ba <= aa && ba <= ca) return aa > ca ? new gp_Dir(-c, 0, a) : new gp_Dir(c, 0, -a);
            if (aa <= ba && aa <= ca) return ba > ca ? new gp_Dir(0, -c, b) : new gp_Dir(0, c, -b);
            return aa > ba ? new gp_Dir(-b, a, 0) : new gp_Dir(b, -a, 0);
        }
        public gp_Pnt Location() => new gp_Pnt(loc.XYZ());
        public gp_Dir Direction() => new gp_Dir(dir.XYZ());
        public gp_Dir XDirection() => new gp_Dir(xdir.XYZ());
        public gp_Dir YDirection() => new gp_Dir(ydir.XYZ());
        public gp_Ax1 Axis() => new gp_Ax1(loc, dir);
    }

    public partial class gp_Ax3 : gp_Ax2
    {
        public gp_Ax3() { }
        public gp_Ax3(gp_Pnt p, gp_Dir n) : base(p, n) { }
        public gp_Ax3(gp_Pnt p, gp_Dir n, gp_Dir vx) : base(p, n, vx) { }
        public gp_Ax3(gp_Ax2 a) : base(a.Location(), a.Direction(), a.XDirection()) { }
        /// <summary>
        /// In this stub ydir is always computed as dir × x-direction, so every gp_Ax3 here is
        /// right-handed and Direct() is always true. In OCCT a gp_Ax3 can be left-handed.
        /// </summary>
        public bool Direct() => xdir.Crossed(ydir).Dot(dir) > 0;
        public gp_Ax2 Ax2() => new gp_Ax2(loc, dir, xdir);
    }

    public partial class gp_Pln : Standard_Transient
    {
        readonly gp_Ax3 pos;
        public gp_Pln() : this(new gp_Ax3()) { }
        public gp_Pln(gp_Ax3 a) { pos = new gp_Ax3(a.Location(), a.Direction(), a.XDirection()); }
        public gp_Pln(gp_Pnt p, gp_Dir n) : this(new gp_Ax3(p, n)) { }
        /// <summary>Plane a*x + b*y + c*z + d = 0, located on the axis of the largest coefficient, as in OCCT.</summary>
        public gp_Pln(double a, double b, double c, double d)
        {
            double aa = Math.Abs(a), ba = Math.Abs(b), ca = Math.Abs(c);
            var p = ca >= aa && ca >= ba ? new gp_Pnt(0, 0, -d / c) : ba >= aa ? new gp_Pnt(0, -d / b, 0) : new gp_Pnt(-d / a, 0, 0);
            pos = new gp_Ax3(p, new gp_Dir(a, b, c));
        }
        public gp_Ax3 Position() => new gp_Ax3(pos);
        public gp_Pnt Location() => pos.Location();
        public gp_Ax1 Axis() => pos.Axis();
        public void Coefficients(out double a, out double b, out double c, out double d)
        {
            var n = pos.Direction(); a = n.X(); b = n.Y(); c = n.Z(); d = -n.XYZ().Dot(pos.Location().XYZ());
        }
        public double Distance(gp_Pnt p) => Math.Abs(new gp_Vec(pos.Location(), p).Dot(new gp_Vec(pos.Direction())));
    }

    public partial class gp_Circ : Standard_Transient
    {
        readonly gp_Ax2 pos; readonly double r;
        /// <summary>
        /// This default circle has radius 0. OCCT's default gp_Circ has radius RealLast().
        /// </summary>
        public gp_Circ() : this(new gp_Ax2(), 0) { }
        /// <summary>
        /// No check on the radius here. OCCT's gp_Circ throws Standard_ConstructionError for a
        /// negative radius.
        /// </summary>
        public gp_Circ(gp_Ax2 a, double radius) { pos = new gp_Ax2(a.Location(), a.Direction(), a.XDirection()); r = radius; }
        public gp_Ax2 Position() => new gp_Ax2(pos.Location(), pos.Direction(), pos.XDirection());
        public gp_Pnt Location() => pos.Location();
        public gp_Ax1 Axis() => pos.Axis();
        public double Radius() => r;
        public double Length() => 2 * Math.PI * r;
    }

    /// <summary>Common part of the elementary surfaces: a placement and its main axis.</summary>
    public abstract partial class StandIn_gp_Elementary : Standard_Transient
    {
        protected readonly gp_Ax3 pos;
        protected StandIn_gp_Elementary(gp_Ax3 a) { pos = new gp_Ax3(a.Location(), a.Direction(), a.XDirection()); }
        public gp_Ax3 Position() => new gp_Ax3(pos);
        public gp_Pnt Location() => pos.Location();
        public gp_Ax1 Axis() => pos.Axis();
    }

    public partial class gp_Cylinder : StandIn_gp_Elementary
    {
        readonly double r;
        /// <summary>
        /// A negative radius is accepted here. OCCT's gp_Cylinder throws Standard_ConstructionError
        /// for it.
        /// </summary>
        public gp_Cylinder(gp_Ax3 a, double radius) : base(a) { r = radius; }
        public double Radius() => r;
    }

    public partial class gp_Cone : StandIn_gp_Elementary
    {
        readonly double ang, r;
        /// <summary>
        /// Any values are accepted here. OCCT's gp_Cone throws Standard_ConstructionError for a
        /// negative radius, or when |semiAngle| is within gp::Resolution() of 0 or of pi/2.
        /// </summary>
        public gp_Cone(gp_Ax3 a, double semiAngle, double refRadius) : base(a) { ang = semiAngle; r = refRadius; }
        public double SemiAngle() => ang;
        public double RefRadius() => r;
    }

    public partial class gp_Sphere : StandIn_gp_Elementary
    {
        readonly double r;
        /// <summary>
        /// A negative radius is accepted here. OCCT's gp_Sphere throws Standard_ConstructionError
        /// for it.
        /// </summary>
        public gp_Sphere(gp_Ax3 a, double radius) : base(a) { r = radius; }
        public double Radius() => r;
    }

    public partial class gp_Torus : StandIn_gp_Elementary
    {
        readonly double r1, r2;
        /// <summary>
        /// Negative radii are accepted here. OCCT's gp_Torus throws Standard_ConstructionError when
        /// either radius is negative.
        /// </summary>
        public gp_Torus(gp_Ax3 a, double majorRadius, double minorRadius) : base(a) { r1 = majorRadius; r2 = minorRadius; }
        public double MajorRadius() => r1;
        public double MinorRadius() => r2;
    }

    public partial class gp_Quaternion : Standard_Transient
    {
        double x, y, z, w = 1;
        public gp_Quaternion() { }
        public gp_Quaternion(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        /// <summary>Shortest-arc rotation taking the direction of 'from' onto the direction of 'to'.</summary>
        public gp_Quaternion(gp_Vec from, gp_Vec to)
        {
            var f = from.Normalized(); var t = to.Normalized();
            var cr = f.Crossed(t); double d = f.Dot(t);
            if (d < -1 + 1e-12)
            {   // opposite vectors: half turn about any perpendicular axis
                var p = new gp_Vec(gp_Ax2.DefaultXDirection(new gp_Dir(f)));
                x = p.X(); y = p.Y(); z = p.Z(); w = 0; return;
            }
            x = cr.X(); y = cr.Y(); z = cr.Z(); w = 1 + d;
            double n = Math.Sqrt(x * x + y * y + z * z + w * w); x /= n; y /= n; z /= n; w /= n;
        }
        public gp_Quaternion(gp_Vec axis, double angle)
        {
            var a = axis.Normalized(); double s = Math.Sin(angle / 2);
            x = a.X() * s; y = a.Y() * s; z = a.Z() * s; w = Math.Cos(angle / 2);
        }
        public double X() => x;
        public double Y() => y;
        public double Z() => z;
        public double W() => w;
        /// <summary>Rotation matrix of the (normalised) quaternion, row-major.</summary>
        internal double[,] Matrix()
        {
            double n = x * x + y * y + z * z + w * w, s = n > 0 ? 2 / n : 0;
            double xx = x * x * s, yy = y * y * s, zz = z * z * s, xy = x * y * s, xz = x * z * s, yz = y * z * s, wx = w * x * s, wy = w * y * s, wz = w * z * s;
            return new double[,] { { 1 - yy - zz, xy - wz, xz + wy }, { xy + wz, 1 - xx - zz, yz - wx }, { xz - wy, yz + wx, 1 - xx - yy } };
        }
    }

    /// <summary>
    /// Rigid transformation with uniform scale, kept as OCCT does: x' = scale * R * x + loc, with R a
    /// rotation (mirrors use a negative scale).
    /// </summary>
    public partial class gp_Trsf : Standard_Transient
    {
        double scale = 1; double[,] r = Ident(); gp_XYZ loc = new gp_XYZ(); gp_TrsfForm form = gp_TrsfForm.gp_Identity;
        public gp_Trsf() { }
        internal static double[,] Ident() => new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        internal static gp_XYZ Mul(double[,] m, gp_XYZ v) => new gp_XYZ(
            m[0, 0] * v.X() + m[0, 1] * v.Y() + m[0, 2] * v.Z(),
            m[1, 0] * v.X() + m[1, 1] * v.Y() + m[1, 2] * v.Z(),
            m[2, 0] * v.X() + m[2, 1] * v.Y() + m[2, 2] * v.Z());
        internal static double[,] Mul(double[,] a, double[,] b)
        {
            var m = new double[3, 3];
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) for (int k = 0; k < 3; k++) m[i, j] += a[i, k] * b[k, j];
            return m;
        }
        static double[,] Rot(gp_Dir d, double angle) => new gp_Quaternion(new gp_Vec(d), angle).Matrix();

        public gp_TrsfForm Form() => form;
        public double ScaleFactor() => scale;
        /// <summary>
        /// The Value method below throws for column 4, so in this stub the translation can only be
        /// read through TranslationPart. OCCT's gp_Trsf::Value accepts columns 1 to 4 and returns
        /// the translation coordinate for column 4.
        /// </summary>
        public gp_XYZ TranslationPart() => new gp_XYZ(loc.X(), loc.Y(), loc.Z());
        /// <summary>Entry (row, col), 1-based, of the 3x3 part scale * R.</summary>
        public double Value(int row, int col) => scale * r[row - 1, col - 1];
        internal gp_XYZ Apply(gp_XYZ p) => Mul(r, p).Multiplied(scale).Added(loc);
        internal gp_XYZ ApplyVector(gp_XYZ v) => Mul(r, v).Multiplied(scale);

        void Set(gp_TrsfForm f, double s, double[,] m, gp_XYZ l) { form = f; scale = s; r = m; loc = l; }
        public void SetTranslation(gp_Vec v) => Set(gp_TrsfForm.gp_Translation, 1, Ident(), v.XYZ());
        public void SetTranslation(gp_Pnt p1, gp_Pnt p2) => SetTranslation(new gp_Vec(p1, p2));
        public void SetRotation(gp_Ax1 a, double angle)
        {
            var m = Rot(a.Direction(), angle); var p = a.Location().XYZ();
            Set(gp_TrsfForm.gp_Rotation, 1, m, p.Subtracted(Mul(m, p)));
        }
        public void SetRotation(gp_Quaternion q) => Set(gp_TrsfForm.gp_Rotation, 1, q.Matrix(), new gp_XYZ());
        /// <summary>
        /// No check on s here, so s = 0 is stored and a later Inverted divides by zero. OCCT's
        /// SetScale throws Standard_ConstructionError when |s| &lt;= gp::Resolution().
        /// </summary>
        public void SetScale(gp_Pnt p, double s) => Set(gp_TrsfForm.gp_Scale, s, Ident(), p.XYZ().Multiplied(1 - s));
        public void SetMirror(gp_Pnt p) => Set(gp_TrsfForm.gp_PntMirror, -1, Ident(), p.XYZ().Multiplied(2));
        public void SetMirror(gp_Ax1 a)
        {   // half turn about the axis
            var m = Rot(a.Direction(), Math.PI); var p = a.Location().XYZ();
            Set(gp_TrsfForm.gp_Ax1Mirror, 1, m, p.Subtracted(Mul(m, p)));
        }
        public void SetMirror(gp_Ax2 a)
        {   // reflection in the plane = -1 times a half turn about its normal
            var m = Rot(a.Direction(), Math.PI); var p = a.Location().XYZ();
            Set(gp_TrsfForm.gp_Ax2Mirror, -1, m, p.Added(Mul(m, p)));
        }

        /// <summary>this = this * t (t is applied first).</summary>
        public void Multiply(gp_Trsf t)
        {
            var f = form == gp_TrsfForm.gp_Identity ? t.form : t.form == gp_TrsfForm.gp_Identity ? form
                : form == t.form && (form == gp_TrsfForm.gp_Translation || form == gp_TrsfForm.gp_Rotation || form == gp_TrsfForm.gp_Scale) ? form
                : gp_TrsfForm.gp_CompoundTrsf;
            Set(f, scale * t.scale, Mul(r, t.r), Apply(t.loc));
        }
        /// <summary>this = t * this (t is applied after).</summary>
        public void PreMultiply(gp_Trsf t) { var c = t.Multiplied(this); Set(c.form, c.scale, c.r, c.loc); }
        public gp_Trsf Multiplied(gp_Trsf t) { var c = Copy(); c.Multiply(t); return c; }
        public gp_Trsf Inverted()
        {
            var rt = new double[3, 3];
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) rt[i, j] = r[j, i];
            var c = new gp_Trsf(); c.Set(form, 1 / scale, rt, Mul(rt, loc).Multiplied(-1 / scale)); return c;
        }
        internal gp_Trsf Copy() { var c = new gp_Trsf(); c.Set(form, scale, (double[,])r.Clone(), TranslationPart()); return c; }

        public void Transforms(ref double x, ref double y, ref double z)
        {
            var p = Apply(new gp_XYZ(x, y, z)); x = p.X(); y = p.Y(); z = p.Z();
        }
        public void Transforms(gp_XYZ c) { var p = Apply(c); c.SetCoord(p.X(), p.Y(), p.Z()); }

        /// <summary>Axis and angle of the rotation part; as in OCCT, always true (axis Z, angle 0 when there is no rotation).</summary>
        public bool GetRotation(ref gp_XYZ axis, ref double angle)
        {
            double tr = r[0, 0] + r[1, 1] + r[2, 2];
            double w = Math.Sqrt(Math.Max(0, 1 + tr)) / 2, x, y, z;
            if (w > 1e-6) { x = (r[2, 1] - r[1, 2]) / (4 * w); y = (r[0, 2] - r[2, 0]) / (4 * w); z = (r[1, 0] - r[0, 1]) / (4 * w); }
            else
            {   // half turn: axis from the diagonal
                x = Math.Sqrt(Math.Max(0, (1 + r[0, 0]) / 2)); y = Math.Sqrt(Math.Max(0, (1 + r[1, 1]) / 2)); z = Math.Sqrt(Math.Max(0, (1 + r[2, 2]) / 2));
                if (r[0, 1] + r[1, 0] < 0) y = -y;
                if (r[0, 2] + r[2, 0] < 0) z = -z;
                if (x == 0 && r[1, 2] + r[2, 1] < 0) z = -z;
            }
            double vl = Math.Sqrt(x * x + y * y + z * z);
            if (vl > gp.Resolution()) { axis = new gp_XYZ(x / vl, y / vl, z / vl); angle = 2 * Math.Atan2(vl, w); }
            else { axis = new gp_XYZ(0, 0, 1); angle = 0; }
            return true;
        }
    }

    /// <summary>General affine transformation x' = M * x + loc.</summary>
    public partial class gp_GTrsf : Standard_Transient
    {
        double[,] m = gp_Trsf.Ident(); gp_XYZ loc = new gp_XYZ(); gp_TrsfForm form = gp_TrsfForm.gp_Identity;
        public gp_GTrsf() { }
        public gp_GTrsf(gp_Trsf t)
        {
            form = t.Form(); loc = t.TranslationPart();
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m[i, j] = t.Value(i + 1, j + 1);
        }
        public gp_TrsfForm Form() => form;
        public double Value(int row, int col) => col == 4 ? loc.Coord(row) : m[row - 1, col - 1];
        /// <summary>Scales distances from the axis by ratio, leaving positions along it unchanged.</summary>
        public void SetAffinity(gp_Ax1 a, double ratio)
        {
            var d = a.Direction().XYZ(); var c = new[] { d.X(), d.Y(), d.Z() };
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m[i, j] = (1 - ratio) * c[i] * c[j] + (i == j ? ratio : 0);
            var p = a.Location().XYZ(); loc = p.Subtracted(gp_Trsf.Mul(m, p)); form = gp_TrsfForm.gp_Other;
        }
        public void Transforms(gp_XYZ c) { var p = gp_Trsf.Mul(m, c).Added(loc); c.SetCoord(p.X(), p.Y(), p.Z()); }
        public void Transforms(ref double x, ref double y, ref double z)
        {
            var p = gp_Trsf.Mul(m, new gp_XYZ(x, y, z)).Added(loc); x = p.X(); y = p.Y(); z = p.Z();
        }
    }
}
