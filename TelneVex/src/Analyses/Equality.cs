/*
 * Tests whether two edges are equal, either as the same topological edge or by matching end points
 * within a tolerance derived from the edges.
 */
using System;
using System.Collections.Generic;
using TelneVex.Operations;
using OCCExt;
using TopoDS;
using gp;
using System.Linq;

namespace TelneVex.Analyses
{
	public static class Equality
	{
		/// <summary>
		/// The mode value is the last func index tried. TShape runs only the IsSame test, while
		/// EndPoints runs IsSame and then the end-point test, and the first passing test returns
		/// true.
		/// </summary>
		internal static bool CheckEdgesEquality( TopoDS_Edge e1, TopoDS_Edge e2, EqualEdgesMode mode )
		{
			EqualEdges[] func = { EqualEdgesTShape, EqualEdgesEndPoints };
			int checks = ( int )mode;

			for( int i = 0; i <= checks; i++ )
			{
				if( func[i].Invoke( e1, e2 ) )
					return true;
			}

			return false;
		}

		private delegate bool EqualEdges( TopoDS_Edge e1, TopoDS_Edge e2 );

		private static bool EqualEdgesTShape( TopoDS_Edge e1, TopoDS_Edge e2 )
		{
			return e1.IsSame( e2 );
		}

		private static bool EqualEdgesEndPoints( TopoDS_Edge e1, TopoDS_Edge e2 )
		{
			double max1;

			if( !Operations.Topology.GetToleranceMax( e1, out max1 ) )
				max1 = -1;
			double max2;
			if( !Operations.Topology.GetToleranceMax( e2, out max2 ) )
				max2 = -1;
			// Uses the larger of the two edge tolerances, with a failed lookup giving -1. If one
			// lookup fails, the other edge's value is used, and if both fail, 1e-5 is used.
			double maxes = Math.Max( max1, max2 );

			if( maxes == -1 )
				maxes = 1e-5;

			List<gp_Pnt> p1 = new List<gp_Pnt>();
			List<gp_Pnt> p2 = new List<gp_Pnt>();

			foreach( TopoDS_Vertex current1V in Operations.Topology.DeriveVertices( e1 ) )
				p1.Add( BRep.BRep_Tool.Pnt( current1V ) );

			foreach( TopoDS_Vertex current2V in Operations.Topology.DeriveVertices( e2 ) )
				p2.Add( BRep.BRep_Tool.Pnt( current2V ) );

			// Each edge must yield at least one vertex, because index 0 is read; the first and
			// last derived vertices serve as the ends.
			gp_Pnt start1 = p1[0];
			gp_Pnt end1 = p1[p1.Count - 1];
			gp_Pnt start2 = p2[0];
			gp_Pnt end2 = p2[p2.Count - 1];

			// Ends may match in either direction, so an edge and its reversed copy count as equal.
			return ( start1.IsEqual( start2, maxes ) && end1.IsEqual( end2, maxes ) ) || ( start1.IsEqual( end2, maxes ) && end1.IsEqual( start2, maxes ) );
		}

		/// <summary>
		/// The values index the func array in CheckEdgesEquality, so their order must match that
		/// array.
		/// </summary>
		public enum EqualEdgesMode
		{
			TShape = 0,
			EndPoints = 1,
		}
	}
}
