/*
 * Round-trips geometry through the exporters and importers of TelneVex.Transfer and through
 * NetgenMesher, using a temporary folder for each test. xUnit creates a new instance for every
 * test, so the constructor and Dispose wrap each test with its own folder. Square, Group, Assembly
 * and Meshed build the fixtures. Export always calls Init, Add and Export in that order; Import
 * also asserts that the import succeeded before returning ImportedObjects. The tests then check
 * face counts, imported materials, and the names, vectors or bytes in the written files, and
 * NamesBeside groups name records by the entity they belong to.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelneVex.Transfer;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>Import, export and Netgen meshing (I1-I2, E1-E5, M1): what is written, how imports are named.</summary>
    public class TransferTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" format makes the folder name unique, so parallel test classes never
        /// share files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tvx_transfer_" + Guid.NewGuid().ToString("N"));

        public TransferTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// Recursive delete removes whatever the test wrote.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        private string F(string name) => Path.Combine(dir, name);

        /// <summary>
        /// Returns the face (plane.Surface) of a 1 x 1 bounded plane at z = 0 spanning x0 to x0 +
        /// 1; the face's Parent is the plane, which Assembly relies on.
        /// </summary>
        private static Obj3D_Face Square(double x0, string name)
        {
            var pts = new Obj3D_PointAr1();
            foreach (var p in new[] { new Obj3D_Point(x0, 0, 0), new Obj3D_Point(x0 + 1, 0, 0), new Obj3D_Point(x0 + 1, 1, 0), new Obj3D_Point(x0, 1, 0) })
                pts.AddPoint(p);
            var plane = new Obj3D_BoundedPlane();
            plane.SetData(pts);
            plane.Surface.Name = name;
            return plane.Surface;
        }

        private static Obj3D Group(params Obj3D[] parts)
        {
            var g = new Obj3D { Name = "Group" };
            foreach (var o in parts) g.AddComponent(o);
            return g;
        }

        /// <summary>Assembly holds Part1, which holds the bounded plane PlateA (face caption TopFace) and the spline CurveB.</summary>
        private static Obj3DContainer Assembly()
        {
            var face = Square(0, "Face");
            face.Caption = "TopFace";
            face.Parent.Name = "PlateA";
            var pts = new Obj3D_PointAr1();
            // x % 2 gives the points (0,0,1), (1,1,1) and (2,0,1).
            foreach (var x in new[] { 0.0, 1, 2 }) pts.AddPoint(new Obj3D_Point(x, x % 2, 1));
            var curve = new Obj3D_Spline { Name = "CurveB" };
            curve.SetDataInterpolation(pts);
            // The part takes the plane PlateA, not the face, so the face sits one level below
            // Part1 inside the plane.
            var part = Group((Obj3D)face.Parent, curve);
            part.Name = "Part1";
            var root = Group(part);
            root.Name = "Assembly";
            var scene = new Obj3DContainer();
            scene.AddComponent(root);
            return scene;
        }

        /// <summary>The names ("KIND text") the exported file gives the shape that carries the given name; none if no shape does.</summary>
        private static string[] NamesBeside(string path, string name)
        {
            // Splitting "NAME id KIND text" into at most 3 parts keeps any spaces in the text, so
            // [1] is the id and [2] is "KIND text".
            var names = File.ReadLines(path).Where(l => l.StartsWith("NAME ")).Select(l => l.Split(new[] { ' ' }, 3)).ToList();
            // If no name matches, id is null; Split never yields null parts, so the result is an
            // empty array.
            string id = names.FirstOrDefault(n => n[2] == name)?[1];
            return names.Where(n => n[1] == id).Select(n => n[2]).ToArray();
        }

        private static Obj3D Meshed(params Obj3D[] parts)
        {
            var g = Group(parts);
            // STL and meshing only pick up triangulated faces, so this group is triangulated
            // before export.
            g.UpdateTriangulation(DisplayQuality.Medium);
            return g;
        }

        private static bool Export(Exporter e, string path, bool onlyVisible, Obj3DContainer objects)
        {
            e.Init(path, onlyVisible);
            e.Add(objects);
            return e.Export();
        }

        private static Obj3D Import(Importer i, string path, Obj3DContainer target = null)
        {
            i.Init(path, target);
            Assert.True(i.Import());
            return i.ImportedObjects;
        }

        /// <summary>
        /// Counts the object itself if it is a face, plus every face among its descendants.
        /// </summary>
        private static int FaceCount(Obj3D o) =>
            (o is Obj3D_Face ? 1 : 0) + o.ComponentsRecursive.Count(c => c is Obj3D_Face);

        [Fact]
        public void E1_Step_WritesActiveObjectsOnly_WithProductFaceAndLayerNames()
        {
            var inactive = Square(1, "B");
            inactive.SetActive(false, true);
            var ball = new Obj3D_Sphere { Name = "Ball" };
            ball.SetData(new Obj3D_Point(5, 0, 0), 1);
            ball.Faces.Components[0].Caption = "Skin";

            Assert.True(Export(new STEPExporter(), F("a.step"), false, Group(Square(0, "A"), inactive)));
            Assert.True(Export(new STEPExporter(), F("b.step"), false, Group(ball)));
            Assert.True(Export(new STEPExporter(), F("n.step"), false, Assembly()));
            Assert.True(Export(new STEPExporter { UseLayers = true }, F("l.step"), false, Assembly()));
            var imported = Import(new STEPImporter(), F("a.step"));

            // Only the active face A reaches the file, so one face comes back, and the STEP
            // importer gives it CHROME.
            Assert.Equal(1, FaceCount(imported));
            Assert.Equal(NameOfMaterial.CHROME, imported.GetMaterial());
            Assert.Equal(new[] { "FACE Skin" }, NamesBeside(F("b.step"), "FACE Skin"));
            // Without layers the names follow the dotted tree path and use the face's Caption
            // (TopFace) as the last part; PRODUCT-ID, PRODUCT and ITEM share one entity.
            Assert.Equal(new[] { "PRODUCT-ID Assembly.Part1.PlateA.TopFace", "PRODUCT Assembly.Part1.PlateA.TopFace", "ITEM Assembly.Part1.PlateA.TopFace" },
                NamesBeside(F("n.step"), "PRODUCT Assembly.Part1.PlateA.TopFace"));
            // With UseLayers the product is looked up under the face's Name, Face, and both the
            // face and the curve are expected to carry a layer named after Part1.
            Assert.Contains("LAYER Part1", NamesBeside(F("l.step"), "PRODUCT Assembly.Part1.PlateA.Face"));
            Assert.Contains("LAYER Part1", NamesBeside(F("l.step"), "PRODUCT Assembly.Part1.CurveB"));
        }

        [Fact]
        public void Export_OnlyVisible_SkipsObjectsUnderHiddenParent()
        {
            var hidden = Group(Square(0, "A"));
            // Only the parent is hidden, not its child, yet exporting only visible objects still
            // leaves out the child face: 1 face against 2.
            hidden.SetVisible(false, false);
            var all = Group(hidden, Square(1, "C"));

            Export(new BRepExporter(), F("vis.brep"), true, all);
            Export(new BRepExporter(), F("all.brep"), false, all);

            Assert.Equal(1, FaceCount(Import(new BRepImporter(), F("vis.brep"))));
            Assert.Equal(2, FaceCount(Import(new BRepImporter(), F("all.brep"))));
        }

        [Fact]
        public void E2_IgesBrepParasolid_RoundTripWithFormatMaterial_IgesNamed()
        {
            var objs = Group(Square(0, "A"), Square(2, "B"));
            // UseBRepMode is on only for the round-tripped IGES file; the default exporter writes
            // the named assembly.
            Assert.True(Export(new IGESExporter { UseBRepMode = true }, F("a.igs"), true, objs));
            Assert.True(Export(new IGESExporter(), F("n.igs"), true, Assembly()));
            Assert.True(Export(new BRepExporter(), F("a.brep"), true, objs));
            Assert.True(Export(new ParasolidExporter(), F("a.x_t"), true, objs));

            var iges = Import(new IGESImporter(), F("a.igs"));
            var brep = Import(new BRepImporter(), F("a.brep"));
            var para = Import(new ParasolidImporter(), F("a.x_t"));

            Assert.Equal(new[] { 2, 2, 2 }, new[] { FaceCount(iges), FaceCount(brep), FaceCount(para) });
            // Each format's importer is expected to apply its own material: BRONZE for IGES, JADE
            // for BRep, SILVER for Parasolid.
            Assert.Equal(new[] { NameOfMaterial.BRONZE, NameOfMaterial.JADE, NameOfMaterial.SILVER },
                new[] { iges.GetMaterial(), brep.GetMaterial(), para.GetMaterial() });
            // IGES uses the same dotted path, with exactly one name per entity.
            Assert.Single(NamesBeside(F("n.igs"), "IGES-NAME Assembly.Part1.PlateA.TopFace"));
            Assert.Single(NamesBeside(F("n.igs"), "IGES-NAME Assembly.Part1.CurveB"));
        }

        [Fact]
        public void I1_Import_RootNamedAfterFile_DuplicateSiblingsIndexed()
        {
            Export(new BRepExporter(), F("two.brep"), true, Group(Square(0, "A"), Square(2, "B")));
            var scene = new Obj3DContainer();

            // The root goes into the target container at index 0, is named after the file and
            // keeps the full path as its Hint; its children are named by kind with a two-digit
            // index.
            var root = Import(new BRepImporter(), F("two.brep"), scene);

            Assert.Same(root, scene[0]);
            Assert.Equal("two.brep", root.Name);
            Assert.Equal(F("two.brep"), root.Hint);
            Assert.Equal(new[] { "Surface01", "Surface02" }, root.Components.Select(c => c.Name));
        }

        [Fact]
        public void Import_SingleShape_IsWrappedInShapelessRoot()
        {
            Export(new BRepExporter(), F("one.brep"), true, Group(Square(0, "A")));
            var root = Import(new BRepImporter(), F("one.brep"));

            // Even a single imported face is wrapped in a root that has no shape of its own.
            Assert.False(root.HasShape);
            Assert.IsType<Obj3D_Face>(Assert.Single(root.Components));
        }

        [Fact]
        public void Import_MissingFile_ReturnsFalse()
        {
            foreach (Importer i in new Importer[] { new BRepImporter(), new STEPImporter(), new ParasolidImporter() })
            {
                // A missing file makes Import return false instead of throwing, for each of these
                // formats.
                i.Init(F("missing.file"), null);
                Assert.False(i.Import());
            }
        }

        [Fact]
        public void I2_StlImport_GivesMeshNamedAfterFile()
        {
            // A minimal ASCII STL file with one triangle.
            File.WriteAllText(F("tri.stl"), "solid t\n facet normal 0 0 1\n  outer loop\n   vertex 0 0 0\n   vertex 1 0 0\n   vertex 0 1 0\n  endloop\n endfacet\nendsolid t\n");
            var scene = new Obj3DContainer();

            var mesh = Import(new STLImporter(), F("tri.stl"), scene);

            Assert.IsType<Obj3D_Mesh2D>(mesh);
            Assert.Equal("tri.stl", mesh.Name);
            Assert.Same(mesh, scene[0]);
        }

        [Fact]
        public void E3_StlAscii_OneSolidPerAttribute_ScaledToUnit()
        {
            var a = Square(0, "A");
            var objs = Meshed(a, Square(2, "B"));
            var stl = new STLExporter { AsciiMode = true };
            // Square B reaches x = 3; in meters that coordinate is written as 3.000000e-03, never
            // as 3.000000e+00.
            stl.SetLengthUnit(LengthUnit.Meter);
            // Face a is written as its own solid named partA, and B goes into an unnamed one,
            // which is why the lines "solid " and "solid partA" appear; 12 vertex lines come from
            // 2 squares x 2 triangles x 3 corners.
            stl.SetAttribute(a, "partA", false);

            Assert.True(Export(stl, F("a.stl"), true, objs));
            var lines = File.ReadAllLines(F("a.stl"));

            Assert.Equal(new[] { "solid ", "solid partA" }, lines.Where(l => l.StartsWith("solid")).OrderBy(l => l));
            Assert.Equal(12, lines.Count(l => l.Trim().StartsWith("vertex")));
            Assert.Contains(lines, l => l.Contains("3.000000e-03"));
            Assert.DoesNotContain(lines, l => l.Contains(" 3.000000e+00"));
        }

        [Fact]
        public void E3_Sphere_MeshedMeasuredAndClassifiedOverItsSurface()
        {
            var sphere = new Obj3D_Sphere();
            sphere.SetData(new Obj3D_Point(0, 0, 0), 2);

            Assert.True(Export(new STLExporter { AsciiMode = true }, F("ball.stl"), true, Meshed(sphere)));
            // The length of each vector the file holds, by its line's first word (facet normal, vertex).
            var lengths = File.ReadLines(F("ball.stl")).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(w => w.Length > 3).ToLookup(w => w[0], w => Math.Sqrt(w.Skip(w.Length - 3).Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).Sum(x => x * x)));
            double volume = 0, ix = 0, iy = 0, iz = 0;
            // Volume and the inertia values are passed by ref; the centre comes back through out.
            sphere.CalcGeomProps(ref volume, out var centre, ref ix, ref iy, ref iz);

            Assert.True(sphere.GetNbTriangles() > 100);
            // Every vertex lies on the radius-2 sphere, and every facet normal has length 1.
            Assert.All(lengths["vertex"], r => Assert.Equal(2, r, 5));
            Assert.All(lengths["facet"], n => Assert.Equal(1, n, 5));
            // The area 4πr² = 16π and the volume 4πr³/3 = 32π/3 for r = 2 must hold within 0.5 %.
            Assert.Equal(16 * Math.PI, ((Obj3D_Face)sphere.Faces.Components[0]).CalcArea(), 0.005 * 16 * Math.PI);
            Assert.Equal(32 * Math.PI / 3, volume, 0.005 * 32 * Math.PI / 3);
            Assert.Equal(0, centre.Distance(new Obj3D_Point(0, 0, 0)), 9);
            // (1.8, 1.8, 1.8) lies about 3.12 from the centre, beyond the radius 2, so it is
            // outside.
            Assert.False(sphere.ContainsPoint(new Obj3D_Point(1.8, 1.8, 1.8), 1e-3));
        }

        [Fact]
        public void E3_StlOfSolid_FacetsOfItsReversedFacesFaceOutward()
        {
            // The sewn cube turns some of its faces; each facet must still face away from the centre (1,1,1).
            var cube = new Obj3D_Solid();
            cube.SetData(OperationsTests.Group(OperationsTests.Box(2)), 1e-3);

            Assert.True(Export(new STLExporter { AsciiMode = true }, F("cube.stl"), true, Meshed(cube)));
            var vectors = File.ReadLines(F("cube.stl")).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 3)
                .Select(w => w.Skip(w.Length - 3).Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToList();
            // In the file each facet gives four vectors, the normal and then its three corners, so
            // the vectors are cut into groups of four.
            var facets = Enumerable.Range(0, vectors.Count / 4).Select(i => vectors.Skip(4 * i).Take(4).ToArray()).ToList();

            // 6 cube faces x 2 triangles.
            Assert.Equal(12, facets.Count);
            // Normal (from the corners' winding), then the corners: it points from the centre towards them.
            Assert.All(facets, f => Assert.True(Enumerable.Range(0, 3).Sum(k => f[0][k] * (f[1][k] + f[2][k] + f[3][k] - 3)) > 0));
        }

        [Fact]
        public void StlBinary_HeaderCountAndFiftyBytesPerTriangle()
        {
            Assert.True(Export(new STLExporter(), F("b.stl"), true, Meshed(Square(0, "A"))));
            var bytes = File.ReadAllBytes(F("b.stl"));

            // Binary STL has an 80-byte header followed by a 32-bit triangle count, then 50 bytes
            // per triangle: 84 + 2 x 50 = 184 bytes.
            Assert.Equal(2, BitConverter.ToInt32(bytes, 80));
            Assert.Equal(84 + 2 * 50, bytes.Length);
        }

        [Fact]
        public void Stl_DropsPointsCurvesAndUnmeshed_FalseWhenNothingLeft()
        {
            var line = new Obj3D_Line();
            line.SetData(new Obj3D_Point(0, 0, 0), new Obj3D_Point(1, 0, 0));

            // A point, a line and an unmeshed face leave nothing to write, so Export returns false
            // and creates no file.
            Assert.False(Export(new STLExporter(), F("none.stl"), true, Group(new Obj3D_Point(1, 1, 1), line, Square(0, "unmeshed"))));
            Assert.False(File.Exists(F("none.stl")));
        }

        [Fact]
        public void E4_Pdf3d_WritesVisibleGeometryWithPreview()
        {
            var hidden = Square(2, "HiddenFace");
            hidden.SetVisible(false, false);
            using (var form = new Form())
            using (var scene = new OCCScene())
            {
                // The viewer is bound to a live window handle before exporting; without a viewer
                // the export returns false, as the next test shows.
                scene.Viewer.InitViewer(form.Handle);

                Assert.True(Export(new Pdf3dExporter(scene.Viewer), F("a.pdf"), true, Group(Square(0, "ShownFace"), hidden)));
            }
            string pdf = File.ReadAllText(F("a.pdf"));
            // Visible geometry is written under the label "Geometry <name>", and the hidden face's
            // name never appears.
            Assert.Contains("Geometry ShownFace", pdf);
            Assert.DoesNotContain("HiddenFace", pdf);
        }

        [Fact]
        public void Pdf3d_WithoutViewer_ReturnsFalse()
        {
            Assert.False(Export(new Pdf3dExporter(null), F("b.pdf"), true, Group(Square(0, "A"))));
        }

        [Fact]
        public void E5_Acis_IsNotSupported()
        {
            // The exporter's message box is closed as soon as it shows.
            using (var closer = new Timer { Interval = 100 })
            {
                // Every 100 ms the timer closes all open forms, so the test does not stay waiting
                // on the exporter's message box.
                closer.Tick += (o, e) => { foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); };
                closer.Start();
                Assert.False(Export(new ACISExporter(), F("a.sat"), true, Group(Square(0, "A"))));
            }
        }

        [Fact]
        public void M1_Netgen_MeshesVisibleFacesAndExports()
        {
            var mesher = new NetgenMesher();
            mesher.Clear();
            mesher.Add(Group(Square(0, "A"), Square(2, "B")));

            // Two unit squares are expected to give 4 triangles, with nothing left unmeshed and no
            // faulty result.
            var status = mesher.Mesh(out var notMeshed, out var critical, out var faulty, out int nbTri);

            Assert.Equal(ReturnStatus.Done, status);
            Assert.Equal(4, nbTri);
            Assert.Equal(0, notMeshed.ComponentCount);
            Assert.Null(faulty);
            Assert.True(mesher.ExportVolumeMesh(ExportFormatVol.Abaqus, F("m.inp")));
            // Dispose is called only after the export, once the mesh is no longer needed.
            mesher.Dispose();
        }

        [Fact]
        public void Netgen_SkipsHiddenInactiveAndNonSolidsForVolume()
        {
            var hidden = Square(0, "H");
            hidden.SetVisible(false, false);
            var inactive = Square(2, "I");
            inactive.SetActive(false, false);
            var mesher = new NetgenMesher();
            mesher.Add(Group(hidden, inactive));
            // A hidden face and an inactive face are both skipped, so no triangles are made.
            mesher.Mesh(out _, out _, out _, out int nbTri);
            Assert.Equal(0, nbTri);

            mesher.Clear();
            mesher.Add(Group(Square(4, "F")));
            // A volume mesh takes only solids, and a single face is not one, so again 0 triangles.
            mesher.Mesh(out _, out _, out _, out nbTri, isVolumeMesh: true);
            Assert.Equal(0, nbTri);
        }

        [Fact]
        public void Netgen_Cancelled_ReturnsCancelledUntilReset()
        {
            var mesher = new NetgenMesher();
            mesher.Add(Group(Square(0, "A")));
            // Cancelling before meshing makes Mesh return Cancelled, and it stays that way until
            // ResetCancelMeshing.
            mesher.CancelMeshing();

            Assert.Equal(ReturnStatus.Cancelled, mesher.Mesh(out _, out _, out _, out _));
            mesher.ResetCancelMeshing();
            Assert.False(mesher.IsCanceled());
            Assert.Equal(ReturnStatus.Done, mesher.Mesh(out _, out _, out _, out _));
        }
    }
}
