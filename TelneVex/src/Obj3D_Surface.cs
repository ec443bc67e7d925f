/*
 * Defines a triangulated surface with default names and two measurements: area through the
 * GeomProperties helper, and centre of mass from the shape's surface properties, returned as a new
 * point.
 */
using TelneVex.Analyses;
using GProp;

namespace TelneVex
{
    public class Obj3D_Surface : Obj3D_Triangulated
    {
        public static string DefaultName = "Surface";
        public static string DefaultShortName = "S";

        public Obj3D_Surface()
            : this(DefaultName, DefaultShortName)
        {
            // Runs after the chained named constructor, so the parameterless path always ends with
            // Caption set to null.
            Caption = null;
        }

        public Obj3D_Surface(string name, string shortName)
            : base(name, shortName)
        {
        }

        public void SetDefaultName()
        {
            // DefaultName and DefaultShortName are mutable static fields, so this applies whatever
            // values they hold when it is called.
            SetName(DefaultName, DefaultShortName, null);
        }

        public double CalcArea()
        {
            return GeomProperties.CalcArea(Shape);
        }

        public Obj3D_Point CalcCenterOfMass()
        {
            GProp_GProps gProps = new GProp_GProps();
            // SurfaceProperties fills gProps through the ref argument, so CentreOfMass can only be
            // read after this call.
            BRepGProp.BRepGProp.SurfaceProperties(this.Shape, ref gProps);
            return new Obj3D_Point(gProps.CentreOfMass());
        }
    }
}
