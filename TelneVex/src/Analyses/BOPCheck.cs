/*
 * Finds pairs of intersecting faces among the components of containers and reports them as
 * component indices. The single-container overload passes the compound shape to OCCExt_BOPCheck,
 * which fills two parallel shape lists. It then maps each shape back to a component through an
 * IsSame search in ShapeInContainer. The two-container overload merges both component lists into
 * one temporary container, runs the single check on it, and keeps only pairs that join an o1
 * component with an o2 component.
 */
using System.Collections.Generic;
using System.Linq;
using TopoDS;
using Standard;
using OCCExt;
using Geom;
using TColgp;
using BRepAdaptor;
using TopTools;

namespace TelneVex.Analyses
{
     // Checks components for intersecting faces as BOP operation
     public class BOPCheck
     {
          /// <summary>
          /// Returns true only when at least one reported pair maps to components, and i1[k] with
          /// i2[k] form the k-th pair.
          /// </summary>
          public bool CheckFaceIntersection( Obj3DContainer o, out IntegerArray i1, out IntegerArray i2 )
          {
               i1 = new IntegerArray();
               i2 = new IntegerArray();

               TopTools_ListOfShape l1 = new TopTools_ListOfShape();
               TopTools_ListOfShape l2 = new TopTools_ListOfShape();

               if( !OCCExt_BOPCheck.CheckFaceIntersection( o.CompoundShape(), ref l1, ref l2 ) )
                    return false;

               List<int> a = new List<int>();
               List<int> b = new List<int>();

               TopTools_ListOfShape_Iterator it1 = new TopTools_ListOfShape_Iterator( l1 );
               TopTools_ListOfShape_Iterator it2 = new TopTools_ListOfShape_Iterator( l2 );
               // Walks both lists in step, so entry k of l1 pairs with entry k of l2, and the tail
               // of a longer list is ignored. A pair is dropped unless both of its shapes are
               // component shapes.
               while( it1.More() && it2.More() )
               {
                    int x, y;
                    if( ShapeInContainer( it1.Value(), o, out x ) && ShapeInContainer( it2.Value(), o, out y ) )
                    {
                         a.Add( x );
                         b.Add( y );
                    }
                    it1.Next();
                    it2.Next();
               }

               i1.Values = a.ToArray();
               i2.Values = b.ToArray();

               return i1.Length > 0;
          }

          public bool CheckFaceIntersection( Obj3DContainer o1, Obj3DContainer o2, out IntegerArray i1,
                                             out IntegerArray i2 )
          {
               i1 = new IntegerArray();
               i2 = new IntegerArray();

               // In the merged container, indices 0 to lastIndexOf1 belong to o1 and higher ones
               // belong to o2.
               int lastIndexOf1 = o1.ComponentCount - 1;

               Obj3DContainer o3Container = new Obj3DContainer { Components = new List<Obj3D>( o1.Components ) };
               o3Container.Components.AddRange( o2.Components );

               IntegerArray ia1, ia2;
               if( !CheckFaceIntersection( o3Container, out ia1, out ia2 ) )
                    return false;

               List<int> a = new List<int>();
               List<int> b = new List<int>();

               for( int i = 0; i < ia1.Length; i++ )
               {
                    bool first = ia1[i] <= lastIndexOf1;
                    bool second = ia2[i] > lastIndexOf1;

                    // Only cross pairs pass: both flags are true for an (o1, o2) pair, and both
                    // are false for an (o2, o1) pair, which is swapped. For example, with 3 o1
                    // components, (4, 1) becomes i1 = 1, i2 = 4, and (0, 2) is dropped. i2 keeps
                    // merged indices, so 4 means o2's component 1.
                    if( first == second )
                    {
                         (first ? a : b).Add( ia1[i] );
                         (second ? b : a).Add( ia2[i] );
                    }
               }

               i1.Values = a.ToArray();
               i2.Values = b.ToArray();

               return i1.Length > 0;
          }

          private bool ShapeInContainer( TopoDS_Shape shape, Obj3DContainer container, out int index )
          {
               // The index is meaningful only when true is returned; otherwise it ends at
               // ComponentCount.
               index = 0;
               while( index < container.ComponentCount )
               {
                    if( container[index].Shape.IsSame( shape ) )
                         return true;
                    index++;
               }
               return false;
          }
     }	// class BOPCheck
}	// namespace TelneVex.Analyses
