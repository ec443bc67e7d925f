// Stand-in file format shared by the STEP, IGES, BRep and Parasolid writers and readers: a plain
// text file with one line per distinct sub-shape (id, type, child ids, vertex coordinates), then
// one line per name given to a shape's entities ("NAME id KIND text").
// Reading rebuilds vertices, straight edges, wires, planar faces, shells, solids and compounds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BRep;
using BRepBuilderAPI;
using gp;
using OCCExt;
using TopAbs;
using TopExp;
using TopoDS;

namespace Standard
{
    internal static class ShapeTextFile
    {
        const string Header = "# TelneVex stand-in shape text file: id TYPE child-ids | x y z ...";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Writes the shape and the names given to its sub-shapes (those of other shapes are left out).</summary>
        internal static bool Write(TopoDS_Shape shape, string path, IEnumerable<Tuple<TopoDS_Shape, string>> names = null)
        {
            if (shape == null || shape.IsNull() || string.IsNullOrEmpty(path)) return false;
            var w = new Writer();
            w.Visit(shape);
            var nameLines = (from n in names ?? Enumerable.Empty<Tuple<TopoDS_Shape, string>>() let id = w.Id(n.Item1) where id > 0 select "NAME " + id + " " + n.Item2).ToList();
            try { File.WriteAllLines(path, new[] { Header }.Concat(w.Lines).Concat(nameLines)); return true; }
            catch (Exception) { return false; }
        }

        internal static bool Write(IEnumerable<TopoDS_Shape> shapes, string path, IEnumerable<Tuple<TopoDS_Shape, string>> names = null)
        {
            var list = shapes.Where(s => s != null && !s.IsNull()).ToList();
            if (list.Count == 1) return Write(list[0], path, names);
            var comp = new TopoDS_Compound();
            var b = new BRep_Builder();
            b.MakeCompound(ref comp);
            TopoDS_Shape c = comp;
            foreach (var s in list) b.Add(ref c, s);
            return Write(c, path, names);
        }

        sealed class Writer
        {
            internal readonly List<string> Lines = new List<string>();
            readonly Dictionary<string, List<Tuple<TopoDS_Shape, int>>> seen = new Dictionary<string, List<Tuple<TopoDS_Shape, int>>>();
            readonly Dictionary<int, List<int>> vertsOf = new Dictionary<int, List<int>>();
            readonly Dictionary<int, string> coordOf = new Dictionary<int, string>();

            int Find(string key, TopoDS_Shape s)
            {
                if (seen.TryGetValue(key, out var l)) foreach (var t in l) if (t.Item1.IsSame(s)) return t.Item2;
                return 0;
            }

            /// <summary>The id of a shape already written, 0 if it was not.</summary>
            internal int Id(TopoDS_Shape s) => seen.Values.SelectMany(l => l).FirstOrDefault(t => t.Item1.IsSame(s))?.Item2 ?? 0;

            int Add(string key, TopoDS_Shape s)
            {
                int id = Lines.Count + 1;
                if (!seen.TryGetValue(key, out var l)) seen[key] = l = new List<Tuple<TopoDS_Shape, int>>();
                l.Add(Tuple.Create(s, id));
                return id;
            }

            internal int Visit(TopoDS_Shape s)
            {
                var type = s.ShapeType();
                if (type == TopAbs_ShapeEnum.TopAbs_VERTEX)
                {
                    var p = BRep_Tool.Pnt(s.ToVertex());
                    string xyz = string.Format(Inv, "{0:R} {1:R} {2:R}", p.X(), p.Y(), p.Z());
                    int found = Find("V|" + xyz, s);
                    if (found > 0) return found;
                    int vid = Add("V|" + xyz, s);
                    coordOf[vid] = xyz;
                    vertsOf[vid] = new List<int> { vid };
                    Lines.Add(vid + " VERTEX - | " + xyz);
                    return vid;
                }
                var kids = new List<int>();
                // No orientation, location or tolerance is written, only the child structure and
                // the vertex coordinates, so reversed edges and faces are rebuilt in their default
                // orientation, unlike a real BRep file.
                for (var it = new TopoDS_Iterator(s); it.More(); it.Next()) kids.Add(Visit(it.Value()));
                string key = TypeName(type) + "|" + string.Join(",", kids);
                int f = Find(key, s);
                if (f > 0) return f;
                int id = Add(key, s);
                var verts = new List<int>();
                var vset = new HashSet<int>();
                foreach (int k in kids) foreach (int v in vertsOf[k]) if (vset.Add(v)) verts.Add(v);
                vertsOf[id] = verts;
                Lines.Add(id + " " + TypeName(type) + " " + (kids.Count == 0 ? "-" : string.Join(",", kids)) +
                          " | " + string.Join(" ", verts.Select(v => coordOf[v])));
                return id;
            }
        }

        static string TypeName(TopAbs_ShapeEnum t)
        {
            switch (t)
            {
                case TopAbs_ShapeEnum.TopAbs_SOLID: return "SOLID";
                case TopAbs_ShapeEnum.TopAbs_SHELL: return "SHELL";
                case TopAbs_ShapeEnum.TopAbs_FACE: return "FACE";
                case TopAbs_ShapeEnum.TopAbs_WIRE: return "WIRE";
                case TopAbs_ShapeEnum.TopAbs_EDGE: return "EDGE";
                case TopAbs_ShapeEnum.TopAbs_VERTEX: return "VERTEX";
                default: return "COMPOUND";
            }
        }

        /// <summary>Reads a file written by Write; null when the file is missing or not of this format.</summary>
        internal static TopoDS_Shape Read(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            string[] lines;
            try { lines = File.ReadAllLines(path); } catch (Exception) { return null; }
            if (lines.Length == 0 || lines[0] != Header) return null;
            var built = new Dictionary<int, TopoDS_Shape>();
            var b = new BRep_Builder();
            TopoDS_Shape last = null;
            foreach (var line in lines.Skip(1))
            {
                // NAME lines are skipped, so Read returns geometry only and the names written by
                // Write are not restored.
                if (line.Trim().Length == 0 || line.StartsWith("NAME ")) continue;
                int bar = line.IndexOf('|');
                if (bar < 0) return null;
                var head = line.Substring(0, bar).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (head.Length != 3) return null;
                int id = int.Parse(head[0], Inv);
                var kids = head[2] == "-" ? new List<TopoDS_Shape>()
                    : head[2].Split(',').Select(k => built.TryGetValue(int.Parse(k, Inv), out var c) ? c : null).Where(c => c != null).ToList();
                var nums = line.Substring(bar + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => double.Parse(x, Inv)).ToArray();
                var pts = new List<gp_Pnt>();
                for (int i = 0; i + 2 < nums.Length; i += 3) pts.Add(new gp_Pnt(nums[i], nums[i + 1], nums[i + 2]));
                TopoDS_Shape s = Build(head[1], kids, pts, b);
                if (s == null) continue;
                built[id] = s;
                last = s;
            }
            return last;
        }

        static TopoDS_Shape Build(string type, List<TopoDS_Shape> kids, List<gp_Pnt> pts, BRep_Builder b)
        {
            switch (type)
            {
                case "VERTEX":
                    return pts.Count > 0 ? new BRepBuilderAPI_MakeVertex(pts[0]).Vertex() : null;
                case "EDGE":
                    {
                        if (pts.Count < 2) return null;
                        // Each edge is rebuilt as a straight segment from its first to its last
                        // written vertex, so curved edges from real STEP, IGES or BRep data come
                        // back straight.
                        var mk = new BRepBuilderAPI_MakeEdge(pts[0], pts[pts.Count - 1]);
                        return mk.IsDone() ? mk.Edge() : null;
                    }
                case "WIRE":
                    {
                        var mk = new BRepBuilderAPI_MakeWire();
                        int n = 0;
                        foreach (var k in kids.Where(k => k.ShapeType() == TopAbs_ShapeEnum.TopAbs_EDGE)) { mk.Add(k.ToEdge()); n++; }
                        return n > 0 && mk.IsDone() ? mk.Wire() : null;
                    }
                case "FACE":
                    {
                        var wires = kids.Where(k => k.ShapeType() == TopAbs_ShapeEnum.TopAbs_WIRE).ToList();
                        if (wires.Count == 0) return null;
                        // The true flag asks BRepBuilderAPI_MakeFace for a plane only, so a face
                        // whose outer wire is not planar gives null and is left out; real exchange
                        // formats keep the face's surface.
                        var mk = new BRepBuilderAPI_MakeFace(wires[0].ToWire(), true);
                        if (!mk.IsDone()) return null;
                        TopoDS_Shape face = mk.Face();
                        foreach (var w in wires.Skip(1)) b.Add(ref face, w);
                        return face;
                    }
                case "SHELL":
                    {
                        var shell = new TopoDS_Shell();
                        b.MakeShell(ref shell);
                        TopoDS_Shape sh = shell;
                        foreach (var k in kids) b.Add(ref sh, k);
                        return sh;
                    }
                case "SOLID":
                    {
                        var mk = new BRepBuilderAPI_MakeSolid();
                        foreach (var k in kids.Where(k => k.ShapeType() == TopAbs_ShapeEnum.TopAbs_SHELL)) mk.Add(k.ToShell());
                        return mk.Solid();
                    }
                case "COMPOUND":
                    {
                        var comp = new TopoDS_Compound();
                        b.MakeCompound(ref comp);
                        TopoDS_Shape c = comp;
                        foreach (var k in kids) b.Add(ref c, k);
                        return c;
                    }
                default:
                    return null;
            }
        }
    }
}
