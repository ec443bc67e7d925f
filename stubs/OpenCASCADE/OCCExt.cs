// Stand-in for the OCCExt layer over OpenCASCADE's .NET binding: casts are real, curve lengths are
// measured by sampling the curve, meshing fans each planar face's outer boundary into triangles and
// samples each face on a curved surface with a bounded range as a grid, the Netgen mesher reports done
// with those triangles, the face intersection check sections planar faces, and the rest keeps what it is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BRep;
using BRepTools;
using Geom;
using GeomAbs;
using gp;
using Image;
using IMeshTools;
using Poly;
using Standard;
using STEPControl;
using TColStd;
using TopAbs;
using TopExp;
using TopLoc;
using TopoDS;
using TopTools;

namespace OCCExt
{
    /// <summary>Real casts: the same node and view, typed as the subclass.</summary>
    public static partial class OCCExt_TopoDSCast
    {
        public static TopoDS_Vertex ToVertex(this TopoDS_Shape s) => TopoDS.TopoDS.Vertex(s);
        public static TopoDS_Edge ToEdge(this TopoDS_Shape s) => TopoDS.TopoDS.Edge(s);
        public static TopoDS_Wire ToWire(this TopoDS_Shape s) => TopoDS.TopoDS.Wire(s);
        public static TopoDS_Face ToFace(this TopoDS_Shape s) => TopoDS.TopoDS.Face(s);
        public static TopoDS_Shell ToShell(this TopoDS_Shape s) => TopoDS.TopoDS.Shell(s);
        public static TopoDS_Solid ToSolid(this TopoDS_Shape s) => TopoDS.TopoDS.Solid(s);
    }

    /// <summary>Lengths and abscissae measured along the curve by sampling Geom_Curve.Value.</summary>
    public static partial class OCCExt_GCPnts
    {
        const int Samples = 1000;

        static double Clamp(double u) => Math.Max(-1e6, Math.Min(1e6, u)); // infinite curves (lines)

        // Parameters and cumulative chord lengths from a to b.
        static void Sample(Geom_Curve c, double a, double b, int n, out double[] t, out double[] len)
        {
            t = new double[n + 1]; len = new double[n + 1];
            gp_Pnt prev = null;
            for (int i = 0; i <= n; i++)
            {
                t[i] = a + (b - a) * i / n;
                var p = c.Value(t[i]);
                len[i] = prev == null ? 0 : len[i - 1] + prev.Distance(p);
                prev = p;
            }
        }

        static double ParamAt(double[] t, double[] len, double d)
        {
            for (int i = 1; i < t.Length; i++)
                if (len[i] >= d)
                {
                    double seg = len[i] - len[i - 1];
                    return seg <= 0 ? t[i] : t[i - 1] + (t[i] - t[i - 1]) * (d - len[i - 1]) / seg;
                }
            return t[t.Length - 1];
        }

        public static double GetCurveLength(Geom_Curve curve, double u1, double u2)
        {
            if (curve == null) return 0;
            // The length is a sum of 1000 chords, which is never longer than the arc, so a circle
            // of radius 1 over its full range comes out slightly under 2π (about 2π·(1 − 1.6e-6)).
            Sample(curve, Clamp(u1), Clamp(u2), Samples, out _, out var len);
            return len[Samples];
        }

        public static bool GetCurveParamAtDistance(Geom_Curve curve, double u0, double distance, ref double param)
        {
            if (curve == null) return false;
            if (distance == 0) { param = u0; return true; }
            double end = distance > 0 ? curve.LastParameter() : curve.FirstParameter();
            if (Math.Abs(end) > 1e50) end = u0 + 2 * distance;
            Sample(curve, u0, end, Samples, out var t, out var len);
            double d = Math.Abs(distance);
            if (len[Samples] < d - 1e-9) return false;
            param = ParamAt(t, len, d);
            return true;
        }

        public static bool GetUniformCurveParams(Geom_Curve curve, double first, double last, int count, ref TColStd_Array1OfReal parameters)
        {
            if (curve == null || count < 1) return false;
            int n = Math.Max(Samples, 10 * count);
            Sample(curve, Clamp(first), Clamp(last), n, out var t, out var len);
            parameters = new TColStd_Array1OfReal(1, count);
            for (int i = 1; i <= count; i++)
                parameters.SetValue(i, count == 1 ? t[0] : ParamAt(t, len, len[n] * (i - 1) / (count - 1)));
            return true;
        }
    }

    /// <summary>Gives every face without a triangulation its grid (a curved face with a bounded range), else a fan over the
    /// vertices of its outer boundary, both of its forward view: the triangulation sits on the face's node, shared by
    /// its views, and winds along the surface's normal whichever orientation the face is seen in.</summary>
    public static partial class OCCExt_Meshing
    {
        const int GridCells = 64;
        /// <summary>
        /// The parameters are ignored here, so deflection, angle and minimum size change nothing,
        /// whereas a mesher driven by IMeshTools_Parameters sizes its triangles by them.
        /// </summary>
        public static void Mesh(TopoDS_Compound shape, IMeshTools_Parameters parameters) => MeshFaces(shape);

        // Returns the faces meshed or already carrying a triangulation, with their node and triangle counts.
        internal static void MeshFaces(TopoDS_Shape shape, List<Poly_Triangulation> result = null)
        {
            if (shape == null || shape.IsNull()) return;
            var builder = new BRep_Builder();
            var done = new List<TopoDS_Shape>();
            for (var ex = new TopExp_Explorer(shape, TopAbs_ShapeEnum.TopAbs_FACE); ex.More(); ex.Next())
            {
                var face = TopoDS.TopoDS.Face(ex.Current());
                if (done.Any(f => f.IsPartner(face))) continue;
                done.Add(face);
                var loc = new TopLoc_Location();
                var tri = BRep_Tool.Triangulation(face, ref loc);
                if (tri == null || tri.IsNull())
                {
                    var forward = TopoDS.TopoDS.Face(face.Oriented(TopAbs_Orientation.TopAbs_FORWARD));
                    tri = Grid(forward) ?? Fan(forward);
                    if (tri != null) builder.UpdateFace(face, tri);
                }
                if (tri != null && !tri.IsNull()) result?.Add(tri);
            }
        }

        /// <summary>A face on a surface other than a plane, with a bounded parameter range, sampled as a grid over that range:
        /// two triangles a cell, those of zero area (at poles and on an axis) dropped, wound in the face's orientation, in
        /// its local coordinates. Null for a face on a plane, with an unbounded range or without a surface.</summary>
        internal static Poly_Triangulation Grid(TopoDS_Face face)
        {
            var loc = new TopLoc_Location();
            var s = BRep_Tool.Surface(face, ref loc);
            double u1 = 0, u2 = 0, v1 = 0, v2 = 0;
            s?.Bounds(ref u1, ref u2, ref v1, ref v2);
            if (s == null || s is Geom_Plane || new[] { u1, u2, v1, v2 }.Any(Precision.Precision.IsInfinite)) return null;
            const int n = GridCells + 1;
            var nodes = new List<gp_Pnt>();
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++) nodes.Add(s.Value(u1 + (u2 - u1) * i / GridCells, v1 + (v2 - v1) * j / GridCells));
            bool reversed = face.Orientation() == TopAbs_Orientation.TopAbs_REVERSED;
            var triangles = new List<Poly_Triangle>();
            void Add(int a, int b, int c)
            {
                if (new gp_Vec(nodes[a], nodes[b]).Crossed(new gp_Vec(nodes[a], nodes[c])).Magnitude() > Precision.Precision.SquareConfusion())
                    triangles.Add(reversed ? new Poly_Triangle(a + 1, c + 1, b + 1) : new Poly_Triangle(a + 1, b + 1, c + 1));
            }
            for (int i = 0; i < GridCells; i++)
                for (int j = 0; j < GridCells; j++) { int a = i * n + j; Add(a, a + n, a + n + 1); Add(a, a + n + 1, a + 1); }
            var tri = new Poly_Triangulation(nodes.Count, triangles.Count, false);
            for (int i = 0; i < nodes.Count; i++) tri.SetNode(i + 1, nodes[i]);
            for (int i = 0; i < triangles.Count; i++) tri.SetTriangle(i + 1, triangles[i]);
            return tri;
        }

        static Poly_Triangulation Fan(TopoDS_Face face)
        {
            var ex = new TopExp_Explorer(face, TopAbs_ShapeEnum.TopAbs_WIRE);
            if (!ex.More()) return null;
            var wire = TopoDS.TopoDS.Wire(ex.Current());
            var pts = new List<gp_Pnt>();
            for (var we = new BRepTools_WireExplorer(wire); we.More(); we.Next())
                pts.Add(BRep_Tool.Pnt(we.CurrentVertex()));
            if (pts.Count < 3)
            {   // a boundary of one or two edges (e.g. a circle): sample its edges instead
                pts.Clear();
                for (var we = new BRepTools_WireExplorer(wire); we.More(); we.Next())
                {
                    var e = we.Current();
                    double f = 0, l = 0;
                    var c = BRep_Tool.Curve(e, ref f, ref l);
                    if (c == null) continue;
                    bool rev = e.Orientation() == TopAbs_Orientation.TopAbs_REVERSED;
                    for (int i = 0; i < 16; i++) pts.Add(c.Value(rev ? l + (f - l) * i / 16.0 : f + (l - f) * i / 16.0));
                }
            }
            if (pts.Count < 3) return null;
            if (!face.Location().IsIdentity())
            {
                var inv = face.Location().Inverted().Transformation();
                pts = pts.Select(p => p.Transformed(inv)).ToList();
            }
            var tri = new Poly_Triangulation(pts.Count, pts.Count - 2, false);
            for (int i = 0; i < pts.Count; i++) tri.SetNode(i + 1, pts[i]);
            for (int i = 1; i <= pts.Count - 2; i++) tri.SetTriangle(i, new Poly_Triangle(1, i + 1, i + 2));
            return tri;
        }
    }

    public enum OCCExt_ExportFormatVol { Abaqus = 0, Fluent = 1, Netgen = 2, OpenFOAM = 3, OpenFOAM_Compressed = 4 }
    public enum OCCExt_Grading { Coarse = 0, Moderate = 1, Fine = 2 }
    public enum OCCExt_Granularity { VeryCoarse = 0, Coarse = 1, Moderate = 2, Fine = 3, VeryFine = 4, Custom = 5 }
    public enum OCCExt_Optimization { None = 0, Low = 1, Moderate = 2, High = 3 }

    public partial class OCCExt_NetgenParameters : Standard_Transient
    {
        internal readonly double MinSize, MaxSize;
        internal readonly OCCExt_Grading Grading;
        internal readonly OCCExt_Granularity Granularity;
        internal readonly OCCExt_Optimization Optimization;
        internal readonly bool IsVolumeMesh;

        public OCCExt_NetgenParameters(double minSize, double maxSize, OCCExt_Grading grading, OCCExt_Granularity granularity,
            OCCExt_Optimization optimization, bool isVolumeMesh)
        {
            MinSize = minSize; MaxSize = maxSize; Grading = grading; Granularity = granularity;
            Optimization = optimization; IsVolumeMesh = isVolumeMesh;
        }
    }

    /// <summary>Netgen is not run: meshing gives each face the grid or boundary fan and reports done with those triangles.</summary>
    public partial class OCCExt_NetgenMesher : Standard_Transient
    {
        bool canceled;
        readonly List<Tuple<TopoDS_Shape, TopoDS_Shape, gp_Trsf>> periodics = new List<Tuple<TopoDS_Shape, TopoDS_Shape, gp_Trsf>>();
        List<Poly_Triangulation> mesh = new List<Poly_Triangulation>();

        public OCCExt_NetgenMesher() { }

        /// <summary>
        /// The parameters are not used, so sizes, grading, granularity, optimization and the volume
        /// flag leave the result unchanged; invalidFaces is never filled, and
        /// NumberOfMeshVolumeElements stays zero even when a volume mesh is asked for.
        /// </summary>
        public bool Mesh(ref TopoDS_Shape shape, OCCExt_NetgenParameters parameters, ref TopTools_ListOfShape invalidFaces)
        {
            mesh = new List<Poly_Triangulation>();
            if (canceled || shape == null || shape.IsNull()) return false;
            OCCExt_Meshing.MeshFaces(shape, mesh);
            return true;
        }

        public bool IsCanceled() => canceled;
        public void CancelMeshing() => canceled = true;
        public void ResetCancel() => canceled = false;
        /// <summary>
        /// Periodic pairs are only stored. Mesh does not read them, so nodes are not matched across
        /// periodic faces.
        /// </summary>
        public void AddPeriodic(TopoDS_Shape periodic, TopoDS_Shape master, gp_Trsf trsf) => periodics.Add(Tuple.Create(periodic, master, trsf));
        public void ClearPeriodics() => periodics.Clear();
        public uint NumberOfMeshPoints() => (uint)mesh.Sum(t => t.NbNodes());
        public uint NumberOfMeshSurfaceElements() => (uint)mesh.Sum(t => t.NbTriangles());
        public uint NumberOfMeshVolumeElements() => 0;

        /// <summary>Writes the last mesh's points and surface triangles (no volume elements are made) as plain text.</summary>
        public bool ExportVolumeMesh(OCCExt_ExportFormatVol format, string path)
        {
            if (mesh.Count == 0 || string.IsNullOrEmpty(path)) return false;
            var inv = CultureInfo.InvariantCulture;
            var sb = new StringBuilder().AppendLine("# stand-in mesh export, format " + format + ": points, then surface triangles (1-based)");
            var offsets = new List<int>();
            int total = 0;
            foreach (var t in mesh)
            {
                offsets.Add(total);
                for (int i = 1; i <= t.NbNodes(); i++)
                {
                    var p = t.Node(i);
                    sb.AppendLine(string.Format(inv, "{0:R} {1:R} {2:R}", p.X(), p.Y(), p.Z()));
                }
                total += t.NbNodes();
            }
            for (int k = 0; k < mesh.Count; k++)
                for (int i = 1; i <= mesh[k].NbTriangles(); i++)
                {
                    int a = 0, b = 0, c = 0;
                    mesh[k].Triangle(i).Get(ref a, ref b, ref c);
                    sb.AppendLine((a + offsets[k]) + " " + (b + offsets[k]) + " " + (c + offsets[k]));
                }
            try { File.WriteAllText(path, sb.ToString()); return true; } catch (Exception) { return false; }
        }
    }

    /// <summary>Keeps the groups and geometry given and saves them as a small PDF page listing them.</summary>
    public partial class OCCExt_Pdf3d : Standard_Transient
    {
        readonly List<string> items = new List<string>();
        int depth;

        public OCCExt_Pdf3d() { }
        public void BeginGroup(string name) { items.Add(new string(' ', 2 * depth) + "Group " + name); depth++; }
        public void EndGroup() { if (depth > 0) depth--; }

        public void SetGeometry(TopoDS_Shape shape, string name, int argb, double opacity)
        {
            int faces = 0;
            if (shape != null && !shape.IsNull())
                for (var ex = new TopExp_Explorer(shape, TopAbs_ShapeEnum.TopAbs_FACE); ex.More(); ex.Next()) faces++;
            items.Add(new string(' ', 2 * depth) + string.Format(CultureInfo.InvariantCulture,
                "Geometry {0} colour #{1:X6} opacity {2} faces {3}", name, argb & 0xFFFFFF, opacity, faces));
        }

        public bool Save(string path, Image_PixMap preview)
        {
            if (string.IsNullOrEmpty(path)) return false;
            var lines = new List<string> { preview == null ? "Preview: none" : "Preview: " + preview.Width() + " x " + preview.Height() };
            lines.AddRange(items);
            var content = new StringBuilder("BT /F1 10 Tf 40 800 Td 12 TL\n");
            foreach (var l in lines) content.Append('(').Append(l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            content.Append("ET\n");
            var objs = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + Encoding.ASCII.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "endstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offs = new List<int>();
            for (int i = 0; i < objs.Length; i++) { offs.Add(Encoding.ASCII.GetByteCount(pdf.ToString())); pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n"); }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objs.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var o in offs) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            try { File.WriteAllText(path, pdf.ToString(), Encoding.ASCII); return true; } catch (Exception) { return false; }
        }
    }

    public partial class OCCExt_Starter : Standard_Transient
    {
        internal string ErrorStreamPath;
        public OCCExt_Starter() { }
        public void RedirectErrorStream(string path) => ErrorStreamPath = path;
    }

    /// <summary>Pairs of the compound's sub-shapes whose planar faces of straight edges cross (their section is not
    /// empty); reports the check done.</summary>
    public static partial class OCCExt_BOPCheck
    {
        public static bool CheckFaceIntersection(TopoDS_Compound shape, ref TopTools_ListOfShape faces1, ref TopTools_ListOfShape faces2)
        {
            var parts = new List<TopoDS_Shape>();
            for (var it = new TopoDS_Iterator(shape); it.More(); it.Next()) parts.Add(it.Value());
            var faces = parts.Select(s => BRepBuilderAPI.StandIn_Planar.Faces(new[] { s })).ToList();
            for (int i = 0; i < parts.Count; i++)
                for (int j = i + 1; j < parts.Count; j++)
                    if (faces[i].Any(p => faces[j].Any(q => BRepBuilderAPI.StandIn_Planar.Meet(p, q).Count > 0)))
                    { faces1.Append(parts[i]); faces2.Append(parts[j]); }
            return true;
        }
    }

    /// <summary>No B-spline restriction is run: hands back the shape.</summary>
    public static partial class OCCExt_BSplineRestriction
    {
        public static TopoDS_Shape Perform(TopoDS_Shape shape, double tol3d, double tol2d, int maxDegree, int maxSegments,
            GeomAbs_Shape continuity3d, GeomAbs_Shape continuity2d, bool preferDegree, bool convertOffset) => shape;
    }

    public static partial class OCCExt_ShapeMapping
    {
        public static bool MappedAsSame(TopoDS_Shape pre, TopoDS_Shape post, BRepTools_History history) =>
            pre != null && post != null && pre.IsSame(post);

        public static bool MappedByOperation(TopoDS_Shape pre, TopoDS_Shape post, TopTools_ListOfShape modified, BRepTools_History history)
        {
            if (MappedAsSame(pre, post, history)) return true;
            if (modified == null || post == null) return false;
            for (var it = new TopTools_ListOfShape_Iterator(modified); it.More(); it.Next())
                if (it.Value().IsSame(post)) return true;
            return false;
        }
    }

    /// <summary>Parasolid files are the stand-in shape text file, with the names of the STEP writer's entities.</summary>
    public static partial class OCCExt_IOParasolid
    {
        public static bool Export(ref STEPControl_Writer writer, string path, int version) =>
            writer != null && writer.StandIn_Write(path);

        public static bool Import(ref TopoDS_Shape shape, string path)
        {
            var s = ShapeTextFile.Read(path);
            if (s == null) return false;
            shape = s;
            return true;
        }
    }
}
