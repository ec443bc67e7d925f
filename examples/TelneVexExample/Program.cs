/*
 * Starts the library, attaches a viewer to a form, builds points, an interpolating spline and a
 * bounded plane from the coordinates given, and revolves the spline. Everything is added to the
 * scene, meshed at medium quality and drawn. It then prints sizes, triangle counts, and the
 * results of STEP and STL export and of saving a picture into the output folder. The form stays
 * open only with --keep-open; otherwise it is disposed when the steps finish.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using TelneVex;
using TelneVex.Operations;
using TelneVex.Transfer;

namespace TelneVexExample
{
    /// <summary>
    /// Starts TelneVex, attaches its viewer to a form, builds points, a spline and a bounded plane
    /// from the points given, revolves the spline, meshes, exports STEP and STL, saves a picture and
    /// prints each step's result.
    /// Usage: TelneVexExample.exe outputFolder x,y,z x,y,z x,y,z [...] [--keep-open]
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            bool keepOpen = Array.IndexOf(args, "--keep-open") >= 0;
            // The flag is removed before the count check, so it may appear anywhere and still
            // needs the folder plus at least three points.
            args = Array.FindAll(args, a => a != "--keep-open");
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: TelneVexExample outputFolder x,y,z x,y,z x,y,z [...] [--keep-open]");
                return 1;
            }
            string folder = args[0];
            Directory.CreateDirectory(folder);

            var starter = new TelneVex_Starter();
            starter.Init();
            Console.WriteLine("OCC version loaded " + starter.OCCVersionLoaded + ", check: " + starter.CheckOCCVersion());

            using (var form = new Form { Text = "TelneVex", Width = 640, Height = 480 })
            using (var scene = new OCCScene())
            {
                form.Show();
                Console.WriteLine("viewer attached: " + scene.Viewer.InitViewer(form.Handle));

                var points = new Obj3D_PointAr1();
                for (int i = 1; i < args.Length; i++)
                {
                    var xyz = args[i].Split(',');
                    // Each point is "x,y,z" parsed with the invariant culture, so decimals use
                    // '.', for example 1.5,0,2.
                    points.AddPoint(new Obj3D_Point(double.Parse(xyz[0], CultureInfo.InvariantCulture),
                        double.Parse(xyz[1], CultureInfo.InvariantCulture), double.Parse(xyz[2], CultureInfo.InvariantCulture)));
                }
                var spline = new Obj3D_Spline();
                spline.SetDataInterpolation(points);
                var plane = new Obj3D_BoundedPlane();
                plane.SetData(points);
                Console.WriteLine("points " + points.PointCount + ", spline length " + spline.CalcLength() + ", plane area " + plane.Surface.CalcArea());

                Obj3D revolved = new Revolution().Perform(spline);
                Console.WriteLine("revolved spline: " + revolved);

                scene.ObjectManager.AddComponent(points);
                scene.ObjectManager.AddComponent(spline);
                scene.ObjectManager.AddComponent(plane);
                // UpdateTriangulation meshes an object's components, so the revolved face is meshed through a group.
                var revolvedGroup = new Obj3D { Name = "Revolved" };
                revolvedGroup.AddComponent(revolved);
                scene.ObjectManager.AddComponent(revolvedGroup);
                foreach (Obj3D o in scene.ObjectManager.Components)
                    o.UpdateTriangulation(DisplayQuality.Medium);
                scene.ObjectManager.DrawComponents();
                scene.Viewer.FitAll();
                Console.WriteLine("meshed: plane face " + plane.Surface.GetNbTriangles() + " triangles, revolved face " + revolved.GetNbTriangles() + " triangles, scene " + scene.ObjectManager.ComponentCountRecursive + " objects");

                Console.WriteLine("STEP export: " + Export(new STEPExporter(), scene, Path.Combine(folder, "scene.step")));
                Console.WriteLine("STL export: " + Export(new STLExporter(), scene, Path.Combine(folder, "scene.stl")));
                Console.WriteLine("picture saved: " + scene.Viewer.SavePic(Path.Combine(folder, "view.png")));

                if (keepOpen)
                    Application.Run(form);
            }
            return 0;
        }

        private static bool Export(Exporter exporter, OCCScene scene, string path)
        {
            // Each export adds the whole object manager and returns whether writing the file
            // succeeded.
            exporter.Init(path, true);
            exporter.Add(scene.ObjectManager);
            return exporter.Export();
        }
    }
}
