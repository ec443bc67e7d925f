/*
 * Answers minimum-distance queries between two Obj3D shapes. Each public MinDist call builds a
 * fresh MinDistHelper, which runs BRepExtrema_DistShapeShape once in its constructor and throws if
 * either shape is null or the computation is not done. GetHelper turns that throw into false, so
 * the MinDist queries return -1 or null instead. Every query reads solution 1 only. The helper
 * routes shape-1 and shape-2 requests through GetInputShapeFunc to the matching extrema accessors.
 * IsAnyNear is a separate static test that runs its own extrema with a tolerance.
 */
using System;
using gp;
using Geom;
using TopLoc;
using TopoDS;
using OCCExt;
using TelneVex.Operations;

namespace TelneVex.Analyses
{
     /// <summary> Determine infos regarding minimum distances between shapes.
     /// </summary>
     public class MinDist
     {
          /// <summary>
          /// A return of -1 means the helper could not be built, which a real distance can never
          /// be.
          /// </summary>
          public double GetDistance( Obj3D o1, Obj3D o2 )
          {
               MinDistHelper m;
               if( !GetHelper( o1, o2, out m ) )
                    return -1;

               return m.GetDistance();
          }

          /// <summary>
          /// Recomputes the extrema on every call and returns the point of the first solution only,
          /// so other equal-distance solutions are not reachable here.
          /// </summary>
          public Obj3D_Point GetPointOn1( Obj3D o1, Obj3D o2 )
          {
               MinDistHelper m;
               if( !GetHelper( o1, o2, out m ) )
                    return null;

               return new Obj3D_Point( m.GetPointOn1( 1 ) );
          }

          public Obj3D_Point GetPointOn2( Obj3D o1, Obj3D o2 )
          {
               MinDistHelper m;
               if( !GetHelper( o1, o2, out m ) )
                    return null;

               return new Obj3D_Point( m.GetPointOn2( 1 ) );
          }

          /// <summary>
          /// Exceptions thrown by GetParamOnEdge, for example when solution 1 lies inside a face,
          /// are not caught here; only helper construction is guarded.
          /// </summary>
          public double GetParamOnEdge1( Obj3D o1, Obj3D o2 )
          {
               MinDistHelper m;
               if( !GetHelper( o1, o2, out m ) )
                    return -1;

               return m.GetParamOnEdge1( 1 );
          }

          public double GetParamOnEdge2( Obj3D o1, Obj3D o2 )
          {
               MinDistHelper m;
               if( !GetHelper( o1, o2, out m ) )
                    return -1;

               return m.GetParamOnEdge2( 1 );
          }

          /// <summary>
          /// Exceptions from the face-parameter projection propagate to the caller.
          /// </summary>
          public Obj2D_Point GetParamOnFace1( Obj3D o1, Obj3D o2 )
          {
               MinDistHelper m;
               if( !GetHelper( o1, o2, out m ) )
                    return null;

               return new Obj2D_Point( m.GetParamOnFace1( 1 ) );
          }

          public Obj2D_Point GetParamOnFace2( Obj3D o1, Obj3D o2 )
          {
               MinDistHelper m;
               if( !GetHelper( o1, o2, out m ) )
                    return null;

               return new Obj2D_Point( m.GetParamOnFace2( 1 ) );
          }

          /// <summary>
          /// Catches any exception from the constructor and reports it as false, with operation
          /// left null.
          /// </summary>
          private static bool GetHelper( Obj3D o1, Obj3D o2, out MinDistHelper operation )
          {
               operation = null;
               try
               {
                    operation = new MinDistHelper( o1.Shape, o2.Shape );
                    return true;
               }
               catch
               {
                    return false;
               }
          }

     }	// class MinDist

     /// <summary>
     /// Holds one finished distance computation together with both input shapes, which the
     /// parameter lookups need later.
     /// </summary>
     internal class MinDistHelper
     {
          private BRepExtrema.BRepExtrema_DistShapeShape extrema;
          private TopoDS_Shape shape1;
          private TopoDS_Shape shape2;

          /// <summary>
          /// The shapes are stored before the computation so that GetParamOnEdge and GetParamOnFace
          /// can convert their support results.
          /// </summary>
          public MinDistHelper( TopoDS_Shape s1, TopoDS_Shape s2 )
          {
               shape1 = s1;
               shape2 = s2;
               if( !GetOperation( s1, s2, out extrema ) )
                    throw new Exception( "Initialization not successful!" );
          }

          /// <summary>
          /// Null input skips the computation entirely and yields false with no operation.
          /// </summary>
          private static bool GetOperation( TopoDS_Shape s1, TopoDS_Shape s2,
                                            out BRepExtrema.BRepExtrema_DistShapeShape operation )
          {
               operation = null;
               if( s1.NotNull() && s2.NotNull() )
               {
                    operation = new BRepExtrema.BRepExtrema_DistShapeShape( s1, s2 );
                    return operation.IsDone();
               }

               return false;
          }

          public double GetDistance()
          {
               return extrema.Value();
          }

          /// <summary>
          /// Returns the point on shape1 defined by the solutionNb
          /// </summary>
          public gp_Pnt GetPointOn1( int solutionNb )
          {
               return extrema.PointOnShape1( solutionNb );
          }

          /// <summary>
          /// Returns the point on shape2 defined by the solutionNb
          /// </summary>
          public gp_Pnt GetPointOn2( int solutionNb )
          {
               return extrema.PointOnShape2( solutionNb );
          }

          public double GetParamOnEdge1( int solutionNb )
          {
               return GetParamOnEdge( solutionNb, InputShape.Shape1 );
          }

          public double GetParamOnEdge2( int solutionNb )
          {
               return GetParamOnEdge( solutionNb, InputShape.Shape2 );
          }

          public gp_Pnt2d GetParamOnFace1( int solutionNb )
          {
               return GetParamOnFace( solutionNb, InputShape.Shape1 );
          }

          public gp_Pnt2d GetParamOnFace2( int solutionNb )
          {
               return GetParamOnFace( solutionNb, InputShape.Shape2 );
          }

          /// <summary>
          /// Picks the shape-1 or shape-2 accessors once, then branches on where the solution lies.
          /// On a vertex, it reads that vertex's parameter on the input shape taken as an edge, so
          /// the input must itself be an edge. On an edge, the library supplies the parameter
          /// directly, and any other support type throws.
          /// </summary>
          private double GetParamOnEdge( int solutionNb, InputShape inputShape )
          {
               #region FUNCTION POINTERS FOR SHAPE SWITCH

               Func<int, BRepExtrema.BRepExtrema_SupportType> getSupportType = GetInputShapeFunc<Func<int, BRepExtrema.BRepExtrema_SupportType>>( inputShape, extrema.SupportTypeShape1, extrema.SupportTypeShape2 );
               Func<int, TopoDS_Shape> getSupportOnShape = GetInputShapeFunc<Func<int, TopoDS_Shape>>( inputShape, extrema.SupportOnShape1, extrema.SupportOnShape2 );
               ParOnEdge getParOnEdgeS = GetInputShapeFunc<ParOnEdge>( inputShape, extrema.ParOnEdgeS1, extrema.ParOnEdgeS2 );
               TopoDS_Shape shape = inputShape == InputShape.Shape1 ? shape1 : shape2;

               #endregion

               // Stays 0 unless one of the two branches below writes it.
               double result = 0;

               BRepExtrema.BRepExtrema_SupportType type = getSupportType( solutionNb );
               if( type == BRepExtrema.BRepExtrema_SupportType.BRepExtrema_IsVertex )
               {
                    result = BRep.BRep_Tool.Parameter( getSupportOnShape( solutionNb ).ToVertex(), shape.ToEdge() );
               }
               else if( type == BRepExtrema.BRepExtrema_SupportType.BRepExtrema_IsOnEdge )
               {
                    getParOnEdgeS( solutionNb, ref result );
               }
               else
                    throw new Exception( $"MinDist.GetParamOnEdge: Solution {solutionNb} does not lie on an edge, but is of type {type}" );

               return result;
          }

          /// <summary>
          /// Returns (u, v) on the input face. When the solution lies on a face, the library
          /// supplies the parameters. When it lies on a vertex or an edge, no face parameters
          /// exist, so the 3D point is inverted onto the face's surface within 0.001, and the
          /// method throws if that fails.
          /// </summary>
          private gp_Pnt2d GetParamOnFace( int solutionNb, InputShape inputShape )
          {
               #region FUNCTION POINTERS FOR SHAPE SWITCH

               Func<int, BRepExtrema.BRepExtrema_SupportType> getSupportType = GetInputShapeFunc<Func<int, BRepExtrema.BRepExtrema_SupportType>>( inputShape, extrema.SupportTypeShape1, extrema.SupportTypeShape2 );
               // Uses this class's own point getters, which return the solution points for the
               // selected shape.
               Func<int, gp_Pnt> getPointOn = GetInputShapeFunc<Func<int, gp_Pnt>>( inputShape, GetPointOn1, GetPointOn2 );
               ParOnFace getParOnFaceS = GetInputShapeFunc<ParOnFace>( inputShape, extrema.ParOnFaceS1, extrema.ParOnFaceS2 );
               TopoDS_Shape shape = inputShape == InputShape.Shape1 ? shape1 : shape2;

               #endregion

               double u = -1.0;
               double v = -1.0;

               BRepExtrema.BRepExtrema_SupportType type = getSupportType( solutionNb );
               if( type == BRepExtrema.BRepExtrema_SupportType.BRepExtrema_IsVertex ||
                   type == BRepExtrema.BRepExtrema_SupportType.BRepExtrema_IsOnEdge )
               {
                    #region Calc Parameter for points on faces

                    TopLoc_Location L = new TopLoc_Location();
                    Geom_Surface S = BRep.BRep_Tool.Surface( shape.ToFace(), ref L );
                    // Applies the face's location to the surface so that it is placed the same way
                    // as the shape.
                    if( !L.IsIdentity() )
                         S = Geom_Surface.DownCast( S.Transformed( L.Transformation() ) );
                    if( !GeomLib.GeomLib_Tool.Parameters( S, getPointOn( solutionNb ), 0.001, ref u, ref v ) )
                         throw new Exception(
                              "Getting parameters of point on surface failed. Probably, distance between point " +
                              "on edge and surface is too big (>1e-3) " +
                              "Not yet implemented: GeomAPI_ProjectPointOnSurf could be used in this case!" );

                    #endregion
               }
               else
                    getParOnFaceS( solutionNb, ref u, ref v );

               return new gp_Pnt2d( u, v );
          }

          #region DELEGATES

          private delegate void ParOnEdge( int solutionNb, ref double u );

          private delegate void ParOnFace( int solutionNb, ref double u, ref double v );

          #endregion

          #region SHAPE GETTER METHODS

          /// <summary>
          /// Returns func1 for Shape1 and func2 for Shape2; the default branch is reached only by a
          /// value outside the enum.
          /// </summary>
          private static TFunc GetInputShapeFunc<TFunc>( InputShape inputShape, TFunc func1, TFunc func2 )
          {
               switch( inputShape )
               {
                    case InputShape.Shape1:
                         return func1;
                    case InputShape.Shape2:
                         return func2;
                    default:
                         throw new Exception( "Unsupported InputShape!" );
               }
          }

          #endregion

          /// <summary>
          /// Checks whether the distance between the two shapes is smaller than or equal to the tolerance. Use only for distances between two faces 
          /// because the function is not yet tested for shapes, which are no faces.
          /// </summary>
          internal static bool IsAnyNear( TopoDS_Shape s1, TopoDS_Shape s2, double tolerance )
          {
               // Multithreading is enabled when either input is a compound.
               bool parallel = s1.ShapeType() == TopAbs.TopAbs_ShapeEnum.TopAbs_COMPOUND ||
                               s2.ShapeType() == TopAbs.TopAbs_ShapeEnum.TopAbs_COMPOUND;

               BRepExtrema.BRepExtrema_DistShapeShape distShapeShape = new BRepExtrema.BRepExtrema_DistShapeShape();
               distShapeShape.LoadS1( s1 );
               distShapeShape.LoadS2( s2 );

               distShapeShape.SetMultiThread( parallel );
               // The deflection is set to the same tolerance that is used in the final comparison.
               distShapeShape.SetDeflection( tolerance );
               // Returns true only if Perform succeeds and the distance is within tolerance; for
               // example, tolerance 0.01 and distance 0.005 give true, and distance 0.02 gives
               // false.
               return distShapeShape.Perform() && distShapeShape.Value() <= tolerance;
          }

          private enum InputShape
          {
               Shape1,
               Shape2,
          }
     }
}
