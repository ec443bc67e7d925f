using System;
using Poly;
using System.Collections.Generic;
using System.Linq;
using gp;
using TColgp;

namespace TelneVex.Analyses
{
	/// <summary> Handles triangular meshes from OCC Library. Provides information about the neighborhood of elements,
	/// as well as helper methods for cleanup and simplification.
	/// Abbreviation: tIndex = triangle index. Identifies a certain element in the element list of a mesh, while only counting meshes elements. </summary>
	internal class MeshProcessing
	{
		private Poly_Triangulation _triangulation;

		/// <summary>
		/// The indices in all four arrays are zero-based, while Poly_Triangulation uses 1-based
		/// indices. ToOneBased and ToZeroBased convert between the two.
		/// </summary>
		private HashSet<int>[] _neighborNodesPerNode;
		private HashSet<int>[] _neighborTriasPerNode;
		private HashSet<int>[] _neighborTriasPerTria;
		private gp_Vec[] _normalPerTria;

		/// <summary>
		/// Constructor for triangular meshes.
		/// </summary>
		/// <param name="triangulation">The triangular mesh to handle</param>
		public MeshProcessing( Poly_Triangulation triangulation )
		{
			Init( triangulation );
		}
		/// <summary>
		/// Constructor for more than one triangular meshes.
		/// </summary>
		/// <param name="triangulations">List of the triangular meshes to handle</param>
		public MeshProcessing( IEnumerable<Poly_Triangulation> triangulations )
		{
			Init( MergeTriangulations( triangulations ) );
		}

		private void Init( Poly_Triangulation triangulation )
		{
			// Init can run again through RemoveDuplicateNodes, and large arrays from the previous
			// mesh are then replaced.
			ForceGarbageCollection();

			_triangulation = triangulation;

			#region INITIALIZE MEMBERS

			// initialize class members with the number of elements
			_neighborNodesPerNode = new HashSet<int>[_triangulation.NbNodes()];
			_neighborTriasPerNode = new HashSet<int>[_triangulation.NbNodes()];
			_neighborTriasPerTria = new HashSet<int>[_triangulation.NbTriangles()];
			_normalPerTria = new gp_Vec[_triangulation.NbTriangles()];

			#endregion

			#region 1- ALL 3 VERSIONS: FILL MEMBERS _neighborNodesPerNode_ & _neighborTriasPerNode ; PRECALC NORMAL ; INITIALIZE 2ND-ORDER MEMBERS (neighbor+1 neighbors), AS EACH TRIANGLE IS NEIGHBOR OF ITSELF

			for( int tIndex = 0; tIndex < _triangulation.NbTriangles(); tIndex++ )
			{
				Poly_Triangle trian = _triangulation.Triangle( ToOneBased( tIndex ) );

				// nodeIndex of a blade element has reached an upper range of 19000, so we have to load 32 bit integers,
				// to get the correct index
				int n1 = -1;
				int n2 = -1;
				int n3 = -1;
				// n1..n3 are 1-based node indices. They are converted for the arrays but used
				// as-is for Node().
				trian.Get( ref n1, ref n2, ref n3 );

				int[] nodesIndices = { ToZeroBased( n1 ), ToZeroBased( n2 ), ToZeroBased( n3 ) };

				foreach( int nodeIndex in nodesIndices )
				{
					#region FILL MEMBERS _neighborNodesPerNode_

					if( _neighborNodesPerNode[nodeIndex] == null )  // if not already exists:
						_neighborNodesPerNode[nodeIndex] = new HashSet<int>();  // create new hash set

					foreach( int neighborNodeIndex in nodesIndices )  // add all neighbor nodes to the neighbor node set
						_neighborNodesPerNode[nodeIndex].Add( neighborNodeIndex );
					// The node's own index was added through nodesIndices, so it is removed again.
					_neighborNodesPerNode[nodeIndex].Remove( nodeIndex );  // make sure the node is not neighbor of itself

					#endregion

					#region FILL MEMBERS _neighborTriasPerNode_

					if( _neighborTriasPerNode[nodeIndex] == null )  // if not already exists:
						_neighborTriasPerNode[nodeIndex] = new HashSet<int>();  // create new hash set

					_neighborTriasPerNode[nodeIndex].Add( tIndex );  // add this trian to the "neighbor trian" set of the node

					#endregion
				}

				#region PRECALC NORMAL ; INITIALIZE 2ND-ORDER MEMBERS (neighborTriaNeighbors), as each triangle is a neighbor of itself

				// The normal follows the winding order n1→n2→n3. A degenerate triangle has a zero
				// cross product, which cannot be normalized and is kept as its normal.
				gp_Vec v1 = new gp_Vec( _triangulation.Node( n1 ), _triangulation.Node( n2 ) );
				gp_Vec v2 = new gp_Vec( _triangulation.Node( n1 ), _triangulation.Node( n3 ) );
				gp_Vec normal = v1.Crossed( v2 );
				_normalPerTria[tIndex] = normal.Magnitude() > gp.gp.Resolution() ? normal.Normalized() : normal;
				// Every triangle gets its set here, also one whose corners all merged into one node
				// and so never shares an edge.
				_neighborTriasPerTria[tIndex] = new HashSet<int>();

				#endregion
			}

			#endregion

			#region FILL MEMBERS _neighborTriasPerTria_ (trians connected to trians)

			for( int nodeIndex = 0; nodeIndex < _neighborNodesPerNode.Length; nodeIndex++ )
			{
				foreach( int neighborIndex in _neighborNodesPerNode[nodeIndex] )
				{
					// Triangles sharing both nodes of an edge are edge neighbours. With a node and
					// one neighbour node, the intersection gives every triangle on that edge.
					foreach( int triaFromNodeIndex in _neighborTriasPerNode[nodeIndex].Intersect( _neighborTriasPerNode[neighborIndex] ) )
					{
						foreach( int triaFromNeighborIndex in _neighborTriasPerNode[nodeIndex].Intersect( _neighborTriasPerNode[neighborIndex] ) )
							_neighborTriasPerTria[triaFromNodeIndex].Add( triaFromNeighborIndex );

						// Removing itself leaves only other triangles on shared edges. On a closed
						// manifold mesh this gives exactly 3, and fewer marks an open edge.
						_neighborTriasPerTria[triaFromNodeIndex].Remove( triaFromNodeIndex ); // makes sure the trian is not neighbor of itself
					}
				}
			}

			#endregion
		}

		/// <summary>
		/// Forces the garbage collection of unused references.
		/// </summary>
		private static void ForceGarbageCollection()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}

		/// <summary>
		/// Merges a list of given triangulations to one. 
		/// </summary>
		/// <param name="triangulations">The triangulations to merge</param>
		/// <returns>The merged triangulation</returns>
		public static Poly_Triangulation MergeTriangulations( IEnumerable<Poly_Triangulation> triangulations )
		{
			TColgp_Array1OfPnt nodes = new TColgp_Array1OfPnt();
			Poly_Array1OfTriangle thrianles = new Poly_Array1OfTriangle();

			foreach( Poly_Triangulation triangulation in triangulations )
			{
				// Sizes are offsets because the indices are 1-based. For example, after a first
				// mesh of 4 nodes, node 1 of the next mesh becomes 5.
				int startNodeIdx = nodes.Size();
				int startTriangIdx = thrianles.Size();

				int nodeCount = triangulation.NbNodes();
				int trianCount = triangulation.NbTriangles();

				// Resize with copy keeps the earlier entries. This relies on the arrays starting
				// at Lower 1.
				nodes.Resize( nodes.Lower(), nodes.Upper() + nodeCount, true );
				thrianles.Resize( thrianles.Lower(), thrianles.Upper() + trianCount, true );

				for( int nodeIdx = 1; nodeIdx <= nodeCount; nodeIdx++ )
				{
					int totalIdx = startNodeIdx + nodeIdx;
					nodes.SetValue( totalIdx, triangulation.Node( nodeIdx ) );
				}

				for( int trianIdx = 1; trianIdx <= trianCount; trianIdx++ )
				{
					int totalIdx = startTriangIdx + trianIdx;

					int n1 = -1;
					int n2 = -1;
					int n3 = -1;
					triangulation.Triangle( trianIdx ).Get( ref n1, ref n2, ref n3 );

					// Triangles are shifted by the same node offset so that they point into the
					// merged node array.
					thrianles.SetValue( totalIdx, new Poly_Triangle( n1 + startNodeIdx, n2 + startNodeIdx, n3 + startNodeIdx ) );
				}
			}

			return new Poly_Triangulation( nodes, thrianles );
		}

		/// <summary> Removes duplicate nodes in the triangulation based on the given tolerance.</summary>
		/// <param name="tolerance">The tolerance to use</param>
		/// <remarks> When loading FE geometries with triangulations, OCC creates multiple nodes for the same points.
		/// This method combines all nodes that are mapped to similar points using the given tolerance range. </remarks>
		public void RemoveDuplicateNodes( double tolerance )
		{
			// There are two passes. Grid hashing first merges most coincident nodes, then a
			// distance search merges the remaining nodes on open edges that the grid rounding
			// split apart.
			Poly_Triangulation triangulationWoDuplicateNodes = RebuildMesh_UniqueNodes_OpenEdges( RebuildMesh_UniqueNodes_Hash( _triangulation, tolerance ), tolerance );
			Init( triangulationWoDuplicateNodes );
		}

		private static string HashFunc( gp_Pnt p, double tol )
		{
			#region LOCAL METHOD

			// Coordinates are snapped to a grid with cell size tol. For example, tol 0.1 gives x =
			// 1.23 → 12.3 → 12, so points in the same cell share a hash. Points close together
			// across a cell border get different hashes.
			int CoordHash( double coord ) => (int)Math.Floor( coord / tol );

			#endregion

			return String.Format( "{0}/{1}/{2}", CoordHash( p.X() ), CoordHash( p.Y() ), CoordHash( p.Z() ) );
		}

		/// <summary>
		/// Creates a triangulation with the unique nodes by using a HashFunc.
		/// </summary>
		private static Poly_Triangulation RebuildMesh_UniqueNodes_Hash( Poly_Triangulation triangulation, double tolerance )
		{
			#region LOCAL METHOD

			void GetDuplicNoteInfo( Poly_Triangulation t, int nodeIdx, out gp_Pnt node, out string hash )
			{
				// This reads the outer triangulation, not t. The two are the same in this use.
				node = triangulation.Node( nodeIdx );
				hash = HashFunc( node, tolerance );
			}

			#endregion

			return CreateUnique<string>( triangulation, GetDuplicNoteInfo );
		}

		/// <summary>
		/// Creates a triangulation with the unique nodes that are at open edges and combines the nodes at close edges.
		/// </summary>
		private static Poly_Triangulation RebuildMesh_UniqueNodes_OpenEdges( Poly_Triangulation triangulation, double tolerance )
		{
			// A temporary MeshProcessing is built only to find open edges. This forces garbage
			// collection again.
			HashSet<int> nodesAtOpenEdges = GetNodesAtOpenEdges( new MeshProcessing( triangulation ) );
			Dictionary<int, int> candidateToUniqueIdx = GetNearNodes( triangulation, nodesAtOpenEdges, tolerance );

			#region LOCAL METHOD

			void GetDuplicNoteInfo( Poly_Triangulation t, int nodeIdx, out gp_Pnt node, out int hash )
			{
				// Nodes not linked to a candidate map to themselves, so their hash is their own
				// index.
				hash = candidateToUniqueIdx.ContainsKey( nodeIdx ) ? candidateToUniqueIdx[nodeIdx] : nodeIdx;
				node = t.Node( hash );  // returns uniqueIdx-->node
			}

			#endregion

			return CreateUnique<int>( triangulation, GetDuplicNoteInfo );
		}

		/// <summary>
		/// Creates a triangulation with the unique nodes by using a delegate funktion to find a HASH.
		/// </summary>
		private static Poly_Triangulation CreateUnique<THash>( Poly_Triangulation triangulation, GetUniqueCoordAndHash<THash> uniqueCoordAndHash )
		{
			Dictionary<THash, int> hashToUniqueIdx = new Dictionary<THash, int>();
			Dictionary<int, int> oldToUniqueNodeIdx = new Dictionary<int, int>();
			TColgp_SequenceOfPnt uniqueNodes = new TColgp_SequenceOfPnt();

			// fill uniqueNodes & oldToUniqueNodeIdx
			for( int i = 1; i <= triangulation.NbNodes(); i++ )
			{
				// 1- CALC NODE HASH
				uniqueCoordAndHash( triangulation, i, out gp_Pnt node, out THash hash );
				// node = coordinates; hash = nodeIdx if no duplictes or uniqueIdx if duplicates exist

				// 2- ADD NODE OR LINK IT TO UNIQUE NODE
				int uniqueIdx;

				// The first node seen for a hash becomes the representative, and its coordinates
				// are kept.
				if( hashToUniqueIdx.ContainsKey( hash ) )  // if node is already in _uniqueNodes
				{
					uniqueIdx = hashToUniqueIdx[hash];
				}
				else  // if node is not in _uniqueNodes
				{
					uniqueNodes.Append( node );  // add it there
					// The new index is 1-based because Size counts the node just appended.
					uniqueIdx = uniqueNodes.Size();
					hashToUniqueIdx.Add( hash, uniqueIdx );
				}

				oldToUniqueNodeIdx.Add( i, uniqueIdx );
			}

			// Rebuild triangulation
			return RebuildMesh_UniqueNodes( triangulation, oldToUniqueNodeIdx, uniqueNodes );
		}

		/// <summary>
		/// Creates a triangulation with unique nodes based on triangle 3D-positions.
		/// </summary>
		private static Poly_Triangulation RebuildMesh_UniqueNodes( Poly_Triangulation triangulation, Dictionary<int, int> oldToNewNodeIdx, TColgp_SequenceOfPnt uniqueNodes )
		{
			// The node count of the new mesh is the number of unique nodes, while the triangle
			// count and order stay the same. Degenerate triangles can result when two corners
			// merge.
			Poly_Triangulation newTriangulation = new Poly_Triangulation( uniqueNodes.Size(), triangulation.NbTriangles(), false );

			// new nodes
			for( int i = uniqueNodes.Lower(); i <= uniqueNodes.Upper(); i++ )
			{
				newTriangulation.SetNode( i, uniqueNodes.Value( i ) );
			}

			// new triangles
			for( int i = 1; i <= triangulation.NbTriangles(); i++ )
			{
				int n1 = -1;
				int n2 = -1;
				int n3 = -1;
				triangulation.Triangle( i ).Get( ref n1, ref n2, ref n3 );

				newTriangulation.SetTriangle( i, new Poly_Triangle( oldToNewNodeIdx[n1], oldToNewNodeIdx[n2], oldToNewNodeIdx[n3] ) );
			}

			return newTriangulation;
		}

		/// <summary>
		/// Gets all node indizes of nodes, which are adjusted to a triangle that has less than 3 neighboring triangles with a common edge.
		/// All those nodes are adjusted to at least one open edge.
		/// </summary>
		private static HashSet<int> GetNodesAtOpenEdges( MeshProcessing triangleMesh )
		{
			HashSet<int> nodesAtOpenEdges = new HashSet<int>();

			for( int i = 0; i < triangleMesh._triangulation.NbTriangles(); i++ )
			{
				// if the triangle is adjusted to an open edge
				if( triangleMesh._neighborTriasPerTria[i].Count < 3 )
				{
					// add all 3 nodes that are part of this triangle to the node set

					Poly_Triangle trian = triangleMesh._triangulation.Triangle( ToOneBased( i ) );

					// nodeIndex of a blade element has reached an upper range of 19000, so we have to load 32 bit integers,
					// to get the correct index
					int n1 = 0;
					int n2 = 0;
					int n3 = 0;
					trian.Get( ref n1, ref n2, ref n3 );

					// The node indices added here are 1-based, as used by GetNearNodes.
					nodesAtOpenEdges.Add( n1 );
					nodesAtOpenEdges.Add( n2 );
					nodesAtOpenEdges.Add( n3 );
				}
			}

			return nodesAtOpenEdges;
		}

		/// <summary> Returns for each node in the given node list, a list of nodes that are geometrically near, based on the given distance. </summary>
		/// <param name="triangulation">The input mesh</param>
		/// <param name="candidates">The list of nodes that are about to be reduced</param>
		/// <param name="tolerance">The distance which should be considered for reduction</param>
		/// <returns>Dictionary with DuplicateNodIndex/UniqueNodIndex</returns>
		private static Dictionary<int, int> GetNearNodes( Poly_Triangulation triangulation, HashSet<int> candidates, double tolerance )
		{
			// Squared distances are compared, which avoids a square root per pair.
			double neighborDistSqrd = Math.Pow( tolerance, 2 );
			Dictionary<int, int> result = new Dictionary<int, int>();

			HashSet<int> uniqueNodeIndizesAdded = new HashSet<int>();
			// This is greedy and O(n²). Each unclaimed node claims every unclaimed candidate
			// within tolerance, so the result depends on the order of the set.
			foreach( int nodeIndex in candidates )
			{
				if( uniqueNodeIndizesAdded.Add( nodeIndex ) )
				{
					// if node was not already linked to another neigbhbor node

					gp_Pnt node = triangulation.Node( nodeIndex );
					foreach( int candidate in candidates )
					{
						if( !uniqueNodeIndizesAdded.Contains( candidate ) )
						{
							// if this candidate was not already linked to another nodes

							gp_Pnt candidateNode = triangulation.Node( candidate );
							if( candidateNode.SquareDistance( node ) <= neighborDistSqrd )
							{
								result.Add( candidate, nodeIndex );
								uniqueNodeIndizesAdded.Add( candidate );
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the neighbor triangle indexes (1-based) for a given triangle (1-based).
		/// </summary>
		/// <param name="tIndex">The index of the triangle (1-based)</param>
		public int[] GetNeighborTrianglesOfTriangle( int tIndex )
		{
			// Returns null for an index outside 1..NbTriangles.
			int[] neighborTrianglesTmp = default;
			if( ValidTriaIndex( tIndex ) )
			{
				HashSet<int> neighborTriangles = _neighborTriasPerTria[ToZeroBased( tIndex )];
				neighborTrianglesTmp = new int[neighborTriangles.Count];

				int index = 0;
				foreach( int neighborTriangle in neighborTriangles )
					neighborTrianglesTmp[index++] = ToOneBased( neighborTriangle );
			}
			return neighborTrianglesTmp;
		}

		/// <summary>
		/// Returns the normal of the given triangle. The normal is already normalized, or zero for a
		/// degenerate triangle. it is no adjustment performed here.
		/// </summary>
		/// <param name="tIndex">The index of the triangle (1-based)</param>
		public gp_Vec GetNormalOfTriangle( int tIndex )
		{
			return ValidTriaIndex( tIndex ) ? _normalPerTria[ToZeroBased( tIndex )] : default;
		}

		/// <summary>
		/// Checks if mesh is watertight. That is, every triangle has at least 3 neighboring triangles of shared edges 
		/// </summary>
		/// <returns>Result of the check</returns>
		public bool IsWatertight()
		{
			// A triangle with no neighbours has an empty set, which makes the mesh not watertight.
			foreach( HashSet<int> neighborTrians in _neighborTriasPerTria )
				if( neighborTrians.Count < 3 )
					return false;

			return true;
		}

		private static int ToOneBased( int zeroBasedIndex )
			=> ++zeroBasedIndex;

		private static int ToZeroBased( int oneBasedIndex )
			=> --oneBasedIndex;

		/// <summary>
		/// Helper method for negativ indizes and indizes that are larger than the element list.
		/// </summary>
		/// <param name="tIndex">Tria Index</param>
		private bool ValidTriaIndex( int tIndex )
		{
			// This accepts 1-based indices only, so 0 is rejected.
			return tIndex > 0 && tIndex <= _triangulation.NbTriangles();
		}

		private delegate void GetUniqueCoordAndHash<THash>( Poly_Triangulation triangulation, int nodeIdx, out gp_Pnt node, out THash hash );
	}
}
