using TopoDS;
using gp;
using GProp;
using TelneVex.Operations;
using OCCExt;

namespace TelneVex.Analyses
{
     /// <summary> Properties of shapes. This class allows to calculate certain geometric characteristics of shapes.
     /// </summary>
     internal class GeomProperties
     {
          /// <summary>
          /// Calculates length of wires and edges.
          /// </summary>
          /// <param name="s">Shape</param>
          /// <param name="length">Length</param>
          internal static bool CalcLinearProps( TopoDS_Shape s, out double length )
          {
               GProp_GProps props;
               bool isNotNull = GetShapeProps( s, BRepGProp.BRepGProp.LinearProperties, out props );

               length = props.Mass();
               return isNotNull;
          }

          /// <summary>
          /// Calculates surface area of the shape.
          /// </summary>
          internal static bool CalcSurfaceProps( TopoDS_Shape s, out double area )
          {
               GProp_GProps props;
               bool isNotNull = GetShapeProps( s, BRepGProp.BRepGProp.SurfaceProperties, out props );

               area = props.Mass();
               return isNotNull;
          }

          /// <summary>
          /// Calculates surface area of the shape.
          /// </summary>
          internal static double CalcArea( TopoDS_Shape s )
          {
               double area;
               CalcSurfaceProps( s, out area );
               return area;
          }

          /// <summary>
          /// Calculates volume, centerOfMass and inertial moment of the shape.
          /// </summary>
          internal static bool CalcVolumeProps( TopoDS_Shape s, out double volume, out gp_Pnt centerOfMass,
                                                out double Ix, out double Iy, out double Iz )
          {
               GProp_GProps props;
               bool isNotNull = GetShapeProps( s, BRepGProp.BRepGProp.VolumeProperties, out props );

               volume = props.Mass();
               centerOfMass = props.CentreOfMass();

               // The moment about each axis comes from the same props as the volume, so it shares
               // its units.
               Ix = props.MomentOfInertia( new gp_Ax1( centerOfMass, new gp_Dir( 1, 0, 0 ) ) );
               Iy = props.MomentOfInertia( new gp_Ax1( centerOfMass, new gp_Dir( 0, 1, 0 ) ) );
               Iz = props.MomentOfInertia( new gp_Ax1( centerOfMass, new gp_Dir( 0, 0, 1 ) ) );
               return isNotNull;
          }

          /// <summary>
          /// Extracts properties of a given shape
          /// </summary>
          /// <param name="s">The shape</param>
          /// <param name="propFunc">The delegate holding the required global properties function call</param>
          /// <param name="props">The target shape properties class instance</param>
          private static bool GetShapeProps( TopoDS_Shape s, ShapePropDel propFunc, out GProp_GProps props )
          {
               // Props are created before the null check so that callers can always read Mass
               // without a null reference.
               props = new GProp_GProps();
               if( s.IsNull() )
                    return false;

               propFunc( s, ref props );
               return true;
          }

          private delegate void ShapePropDel( TopoDS_Shape s, ref GProp_GProps props );
     }	// class GeomProperties
}	// namespace TelneVex.Analyses
