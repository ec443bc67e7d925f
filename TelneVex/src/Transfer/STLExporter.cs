/*
 * Writes the exporter's objects as an STL file, binary by default or ASCII when AsciiMode is set.
 * DoExport prepares Obj3D_Mesh2D objects, drops objects with nothing to triangulate, and
 * afterwards clears the prepared meshes. DoExportCustom groups each remaining object's face
 * triangulations by the attribute set through SetAttribute, scaling nodes by the length unit
 * transform. The writers then emit one run of triangles per group. In binary form the attribute
 * becomes each triangle's two-byte field, and in ASCII form each group is its own named solid.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using gp;
using Geom;
using Poly;
using TopoDS;

using TelneVex.Operations;
using OSD;

namespace TelneVex.Transfer
{
    public class STLExporter : ListBasedExporter
    {
        private struct Triangle
        {
            public gp_XYZ Normal { get; private set; }
            public gp_XYZ[] Corners { get; private set; }
            public Triangle(gp_Vec normal, gp_Pnt p1, gp_Pnt p2, gp_Pnt p3)
            {
                Normal = normal.XYZ();
                Corners = new gp_XYZ[] { p1.XYZ(), p2.XYZ(), p3.XYZ() };
            }
        }

        /// <summary>
        /// Holds every triangle that shares one attribute value: a string, a ushort, or
        /// string.Empty for objects that have none.
        /// </summary>
        private struct AttrTriangulation
        {
            public object Attribute { get; private set; }
            public List<Triangle> Triangles { get; private set; }
            public AttrTriangulation(object attribute)
            {
                Attribute = attribute;
                Triangles = new List<Triangle>();
            }

            public void AddFaceTriangulation(TopoDS_Face face, gp_Trsf lengthUnitTrsf)
            {
                var tri = Topology.GetTriangulation(face);
                if (tri != null)
                {
                    // Grows the capacity once per face instead of once per added triangle.
                    Triangles.Capacity += tri.NbTriangles();
                    var nodes = new List<gp_Pnt>(tri.NbNodes());
                    for (int i = 1; i <= tri.NbNodes(); i++)
                        nodes.Add(tri.Node(i).Transformed(lengthUnitTrsf));

                    // Node and triangle indices in Poly_Triangulation start at 1, hence the minus
                    // one when reading nodes.
                    int index = -1, index1 = -1, index2 = -1;
                    // The triangulation winds along the surface's normal; a reversed face faces
                    // the other way, so its corners are read in reverse winding.
                    bool reversed = face.Orientation() == TopAbs.TopAbs_Orientation.TopAbs_REVERSED;
                    for (int i = 1; i <= tri.NbTriangles(); i++)
                    {
                        var t = tri.Triangle(i);
                        if (reversed)
                            t.Get(ref index, ref index2, ref index1);
                        else
                            t.Get(ref index, ref index1, ref index2);

                        var p = nodes[index - 1];
                        var p1 = nodes[index1 - 1];
                        var p2 = nodes[index2 - 1];

                        var v1 = new gp_Vec(p, p1);
                        var v2 = new gp_Vec(p, p2);

                        // The normal is the cross product of the two edges leaving the first
                        // corner. A degenerate triangle whose squared length is at or below
                        // gp::Resolution gets a zero normal instead of being divided by a
                        // near-zero length.
                        var n = v1.Crossed(v2);
                        if (n.SquareMagnitude() > gp.gp.Resolution())
                            n.Normalize();
                        else
                            n.SetCoord(0, 0, 0);

                        Triangles.Add(new Triangle(n, p, p1, p2));
                    }
                }
            }
        }

        /// <summary>
        /// Maps an object to its attribute. A later SetAttribute on the same object replaces the
        /// earlier value.
        /// </summary>
        private Dictionary<Obj3D, object> _obj3DToAttribute;
        private gp_Trsf _lengthUnitTransformation;

        public bool AsciiMode { get; set; }

        public STLExporter() : base()
        {
            _obj3DToAttribute = new Dictionary<Obj3D, object>();
            SetLengthUnit(LengthUnit.Millimeter);
        }

        public void SetAttribute(Obj3D obj, ushort value, bool recursive)
        {
            DoSetAttribute(obj, value, recursive);
        }

        public void SetAttribute(Obj3D obj, string value, bool recursive)
        {
            DoSetAttribute(obj, value, recursive);
        }

        private void DoSetAttribute(Obj3D obj, object attribute, bool recursive)
        {
            var objects = new List<Obj3D>() { obj };
            if (recursive)
                objects.AddRange(obj.ComponentsRecursive);

            // Only objects with a shape are recorded, since only those are exported.
            objects = objects.Where(o => o.HasShape).ToList();
            foreach (var o in objects)
            {
                if (_obj3DToAttribute.ContainsKey(o))
                    _obj3DToAttribute[o] = attribute;
                else
                    _obj3DToAttribute.Add(o, attribute);
            }
        }

        public void SetLengthUnit(LengthUnit aLengthUnit)
        {
            double factor = 1.0d;
            switch (aLengthUnit)
            {
                case LengthUnit.Meter:
                    // Meter scales every coordinate by 1/1000, so a coordinate of 25 is written as
                    // 0.025. Any unit not listed keeps the factor 1.
                    factor = 1.0d / 1000.0d;
                    break;
                case LengthUnit.Millimeter:
                    factor = 1.0d;
                    break;
            }

            Geom_Transformation aTrsf = new Geom_Transformation();
            // The scaling is about the origin, so it multiplies every coordinate uniformly.
            aTrsf.SetScale(new gp_Pnt(), factor);

            _lengthUnitTransformation = aTrsf.Trsf();
        }

        protected override bool DoExport()
        {
            var meshesToRemove = new List<Obj3D>();
            foreach (var obj in objects)
            {
                var mesh = obj as Obj3D_Mesh2D;
                // A mesh whose preparation fails is dropped and is not cleared afterwards.
                if (mesh != null && !mesh.PrepareForExport())
                    meshesToRemove.Add(obj);
            }

            // This removes items from the exporter's own list. The || chain short-circuits, so
            // GetNbTriangles is only called on objects that passed the earlier tests.
            objects.RemoveAll(o => o is Obj3D_Point || o is Obj3D_PointArray || o is Obj3D_Curve || !o.HasShape || meshesToRemove.Contains(o) || o.GetNbTriangles() == 0);

            // Having nothing left to write counts as failure, and no file is created.
            if (objects.Count == 0)
                return false;

            bool success = DoExportCustom();

            foreach (var obj in objects)
            {
                var mesh = obj as Obj3D_Mesh2D;
                if (mesh != null)
                    mesh.ClearAfterExport();
            }

            return success;
        }

        private bool DoExportCustom()
        {
            var triangles = new List<AttrTriangulation>(objects.Count);

            foreach (var obj in objects)
            {
                var attribute = _obj3DToAttribute.ContainsKey(obj) ? _obj3DToAttribute[obj] : string.Empty;
                var index = -1;
                for (int i = 0; i < triangles.Count; i++)
                    if (triangles[i].Attribute == attribute)
                        index = i;

                AttrTriangulation aTri;
                if (index == -1)
                {
                    aTri = new AttrTriangulation(attribute);
                    triangles.Add(aTri);
                }
                else
                {
                    // aTri is a copy of the struct, but its Triangles list is shared with the
                    // stored element, so triangles added through the copy land in the group held
                    // in the list.
                    aTri = triangles[index];
                }

                foreach (var face in Topology.DeriveFaces(obj.Shape, false))
                    aTri.AddFaceTriangulation(face, _lengthUnitTransformation);
            }

            if (!AsciiMode)
                return WriteBinary(triangles);

            return WriteAscii(triangles);
        }

        private bool WriteBinary(List<AttrTriangulation> triangles)
        {
            bool aSuccess = false;

            int nbTris = 0;
            foreach (var tri in triangles)
                nbTris += tri.Triangles.Count;

            var bNbTris = BitConverter.GetBytes(nbTris);

            // Binary STL layout is an 80-byte header, a 4-byte triangle count, then 50 bytes per
            // triangle: twelve 4-byte floats and a two-byte attribute. Two triangles give 80 + 4 +
            // 100 = 184 bytes.
            int headerSize = 80;
            int countSize = bNbTris.Length;
            int triangleSize = 50;
            var result = new byte[headerSize + countSize + triangleSize * nbTris];

            int pos = 0;

            // Header
            var header = Encoding.ASCII.GetBytes("STL exported by DaldeVo");
            // Header bytes not covered by the text stay zero from the array's initialisation. Text
            // longer than 80 bytes is cut.
            for (int i = 0; i < header.Length && i < headerSize; i++)
                result[pos + i] = header[i];
            pos += headerSize;

            // Number of triangles
            for (int i = 0; i < bNbTris.Length; i++)
                result[pos + i] = bNbTris[i];
            pos += countSize;

            foreach (var tri in triangles)
            {
                ushort attribute;
                // A string attribute, including the empty default, is written as 0.
                if (tri.Attribute is ushort)
                    attribute = (ushort)tri.Attribute;
                else
                    attribute = 0;

                var bAttribute = BitConverter.GetBytes(attribute);
                int cntA = bAttribute.Length;

                // Add triangles
                foreach (var t in tri.Triangles)
                {
                    foreach (var c in new gp_XYZ[] { t.Normal, t.Corners[0], t.Corners[1], t.Corners[2] })
                        for (int k = 1; k <= 3; k++)
                        {
                            // Doubles are narrowed to float as the format requires, so precision
                            // drops to about seven significant digits.
                            var b = BitConverter.GetBytes((float)c.Coord(k));
                            int cnt = b.Length;
                            for (int j = 0; j < cnt; j++)
                                result[pos + j] = b[j];
                            pos += cnt;
                        }

                    for (int j = 0; j < cntA; j++)
                        result[pos + j] = bAttribute[j];
                    pos += cntA;
                }
            }

            // Any write error is swallowed and reported only as false.
            try
            {
                File.WriteAllBytes(filePath, result);
                aSuccess = true;
            }
            catch { }

            return aSuccess;
        }

        private bool WriteAscii(List<AttrTriangulation> triangles)
        {
            bool aSuccess = false;

            var builder = new StringBuilder();

            foreach (var tris in triangles)
            {
                // A ushort attribute prints as its number, and the empty default leaves "solid "
                // with a trailing space.
                AppendLine(builder, 0, "solid " + tris.Attribute);
                foreach (var tri in tris.Triangles)
                {
                    AppendLine(builder, 1, "facet normal", tri.Normal);
                    AppendLine(builder, 3, "outer loop");
                    foreach (var p in tri.Corners)
                        AppendLine(builder, 5, "vertex", p);
                    AppendLine(builder, 3, "endloop");
                    AppendLine(builder, 1, "endfacet");
                }
                AppendLine(builder, 0, "endsolid");
            }

            try
            {
                File.WriteAllText(filePath, builder.ToString());
                aSuccess = true;
            }
            catch { }

            return aSuccess;
        }

        private void AppendLine(StringBuilder sb, int margin, string term)
        {
            sb.Append("".PadLeft(margin) + term + "\n");
        }

        private void AppendLine(StringBuilder sb, int margin, string term, gp_XYZ coordinates)
        {
            // Invariant culture keeps a dot as the decimal separator. Each value is right-aligned
            // in 13 characters in scientific form, so 1.5 becomes " 1.500000e+00".
            term += string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0,13:0.000000e+00} {1,13:0.000000e+00} {2,13:0.000000e+00}", coordinates.X(), coordinates.Y(), coordinates.Z());
            AppendLine(sb, margin, term);
        }
    }
}
