using gp;
using TopoDS;
using TelneVex.Operations;

namespace TelneVex.Analyses
{
     // http://www.opencascade.com/doc/occt-7.3.0/refman/html/_b_rep_extrema___ext_c_c_8cxx_source.html#l00039 
     // http://dev.opencascade.org/doc/refman/html/class_b_rep_extrema___ext_c_c.html

     // Calculates all the extremum distances between two edges 

     public class Extrema_CC
     {
          private BRepExtrema.BRepExtrema_ExtCC extrema;

          /// <summary>
          /// Returns false for null edges or when the computation did not finish. The other members
          /// need a successful SetData first, otherwise extrema is null.
          /// </summary>
          public bool SetData( Obj3D_Edge c1, Obj3D_Edge c2 )
          {
               return SetData( c1.TopoDS_Edge, c2.TopoDS_Edge );
          }

          internal bool SetData( TopoDS_Edge e1, TopoDS_Edge e2 )
          {
               if( e1.NotNull() && e2.NotNull() )
               {
                    extrema = new BRepExtrema.BRepExtrema_ExtCC( e1, e2 );
                    return extrema.IsDone();
               }
               else
               {
                    return false;
               }
          }

          /// <summary>
          /// Checks if the distance is parallel in every solution point. 
          /// </summary>
          public bool IsParallel()
          {
               return extrema.IsParallel();
          }

          /// <summary>
          /// Returns the number of soltions for this extrema callculation.
          /// </summary>
          public int GetNbSolutions()
          {
               return extrema.NbExt();
          }

          /// <summary>
          /// Returns the squared distance for a specific solution.
          /// </summary>
          /// <param name="n">The solution number [ 1 <= n <= extrema.NbExt() ]</param>
          public double GetSquareDistance( int n )
          {
               return extrema.SquareDistance( n );
          }

          /// <summary>
          /// Returns the minimum squared distance between two edges 
          /// </summary>
          public double GetMinSquareDistance()
          {
               // With no solutions, double.MaxValue is returned, so callers should check
               // GetNbSolutions first.
               double min = double.MaxValue;

               for( int i = 1; i <= extrema.NbExt(); i++ )
               {
                    double dist = extrema.SquareDistance( i );
                    if( dist < min )
                         min = dist;
               }

               return min;
          }

          /// <summary>
          /// Returns the maximum squared distance between two edges 
          /// </summary>
          public double GetMaxSquareDistance()
          {
               // With no solutions the result is -1, which no real squared distance can be.
               double max = -1;

               for( int i = 1; i <= extrema.NbExt(); i++ )
               {
                    double dist = extrema.SquareDistance( i );
                    if( dist > max )
                         max = dist;
               }

               return max;
          }

          /// <summary>
          /// Returns the number of the solution with the minimum squared distance
          /// </summary>
          public int GetMinSquareDistanceSolution()
          {
               // Returns -1 when there are no solutions. The index is 1-based like the library's.
               double min = double.MaxValue;
               int index = -1;

               for( int i = 1; i <= extrema.NbExt(); i++ )
               {
                    double dist = extrema.SquareDistance( i );
                    if( dist < min )
                    {
                         min = dist;
                         index = i;
                    }
               }

               return index;
          }

          /// <summary>
          /// Returns the number of the solution with the maximum squared distance
          /// </summary>
          public int GetMaxSquareDistanceSolution()
          {
               // Returns -1 when there are no solutions. On ties, the first index is kept because
               // of the strict comparison.
               double max = -1;
               int index = -1;

               for( int i = 1; i <= extrema.NbExt(); i++ )
               {
                    double dist = extrema.SquareDistance( i );
                    if( dist > max )
                    {
                         max = dist;
                         index = i;
                    }
               }

               return index;
          }

          /// <summary>
          /// Returns the intersection point on Edge1
          /// </summary>
          /// <param name="n">The number of the solution (1 <= = nb <= GetNbSolutions())</param>
          public Obj3D_Point GetPointOn1( int n )
          {
               return new Obj3D_Point( extrema.PointOnE1( n ) );
          }

          /// <summary>
          /// Returns the intersection point on Edge2
          /// </summary>
          /// <param name="n">The number of the solution (1 <= = nb <= GetNbSolutions())</param>
          public Obj3D_Point GetPointOn2( int n )
          {
               return new Obj3D_Point( extrema.PointOnE2( n ) );
          }

          /// <summary>
          /// Returns the parameter on edge1.
          /// </summary>
          /// <param name="n">The number of the solution (1 <= = nb <= GetNbSolutions())</param>
          public double GetParamOnEdge1( int n )
          {
               return extrema.ParameterOnE1( n );
          }

          /// <summary>
          /// Returns the parameter on edge2.
          /// </summary>
          /// <param name="n">The number of the solution (1 <= = nb <= GetNbSolutions())</param>
          public double GetParamOnEdge2( int n )
          {
               return extrema.ParameterOnE2( n );
          }

     }	// class TelneVex.Analyses.Extrema_CC
}	// namespace TelneVex.Analyses
