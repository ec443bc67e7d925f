/*
 * Meshes the shapes of collected objects with the OCCExt Netgen mesher and rates the result. Add
 * collects objects with all their descendants. Mesh then handles each shape owner once (a derived
 * face maps to its source object): it sends registered periodic constraints while preparing the
 * shape, runs the mesher and validates the triangulation. Validation lists faces the mesher
 * reported invalid as not meshed, and faces with nearly folded-back neighbour triangles as
 * critical. Periodic pairs are registered with AddPeriodicConstraint before Mesh, and Clear resets
 * objects and constraints between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneVex;
using TelneVex.Analyses;
using TelneVex.Operations;
using gp;
using OCCExt;
using Precision;
using Poly;
using TopExp;
using TopoDS;
using TopTools;

namespace TelneVex.Transfer {
//---------------------------------------------------------------------------------------

public class NetgenMesher {
	

	/// <summary>
	/// May list an object more than once; Mesh uses a set so each object is meshed only once.
	/// </summary>
	private List<Obj3D> objects = new List<Obj3D>();
	
	private OCCExt_NetgenMesher  mesher = new OCCExt_NetgenMesher();
	/// <summary>
	/// Kept across Mesh calls until Clear; a pair's constraint is sent whenever a meshed object
	/// contains both of its faces.
	/// </summary>
	private List<PeriodicInfo>       periodics        = new List<PeriodicInfo>();
	
	private bool disposed = false;

	/// <summary>
	/// Releases the native mesher once; Clear creates a new one, so call Clear before using the
	/// instance again.
	/// </summary>
	protected void Dispose(bool disposing) {
		if (!disposed) {
			if (disposing) {
				if (mesher != null) {
					mesher.Dispose();
					mesher = null;
				}
			}
			disposed = true;
		}
	}

	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	public void Clear() {
		if (mesher == null) {
			mesher = new OCCExt_NetgenMesher();
		}

		objects.Clear();
		periodics.Clear();
		// Drops the constraints already passed to the native mesher as well as the local list.
		mesher.ClearPeriodics();
	}

	public void Add(Obj3D obj) {
		objects.Add(obj);
		// Adding a parent and then one of its children lists that child twice.
		objects.AddRange(obj.ComponentsRecursive);
	}

	public ReturnStatus Mesh(out Obj3DContainer notMeshedObj3Ds, out Obj3DContainer criticalMeshedObj3Ds, out IntegerArray faultyTriasPerCriticalMeshed, out int nbTriangles,
		Granularity granularity = Granularity.Fine, double minSize = 0.01, double maxSize = 20.0, Grading grading = Grading.Coarse,
		Optimization optimization = Optimization.None, bool isVolumeMesh = false, bool onlyVisible = true) {

		ReturnStatus status = ReturnStatus.Done;
		notMeshedObj3Ds = new Obj3DContainer();
		criticalMeshedObj3Ds = new Obj3DContainer();
		faultyTriasPerCriticalMeshed = null;
		nbTriangles = 0;
		List<int> faulty = new List<int>();
		try {
			HashSet<Obj3D> meshed = new HashSet<Obj3D>();
			// Configure netgen mesher
			OCCExt.OCCExt_NetgenParameters meshingParam = new OCCExt.OCCExt_NetgenParameters(minSize, maxSize, (OCCExt.OCCExt_Grading)grading, (OCCExt.OCCExt_Granularity)granularity, (OCCExt.OCCExt_Optimization)optimization, isVolumeMesh);
			foreach (Obj3D obj in objects) {
				// Only active objects with a shape are meshed; hidden ones also count when
				// onlyVisible is false, and a volume mesh takes only solids.
				if (obj.HasShape && obj.IsActive &&
				    (!onlyVisible || obj.IsPathVisible) && (!isVolumeMesh || obj.GetShapeType() == ShapeType.SOLID)) {
					// A derived face is meshed through the object it came from, and the set keeps
					// that object from being meshed twice when several faces point to it.
					Obj3D objToMesh = (obj is Obj3D_DerivedFace) ? ((Obj3D_DerivedFace)obj).DerivedFromObj3D : obj;
					if (meshed.Add(objToMesh)) {
						var shape = PrepareShapeMeshing(objToMesh);
						TopTools.TopTools_ListOfShape listOfInvalidFace = new TopTools.TopTools_ListOfShape();
						bool res = mesher.Mesh(ref shape, meshingParam, ref listOfInvalidFace);
						// On cancel the out values stay as filled so far, and
						// faultyTriasPerCriticalMeshed stays null because it is built only after
						// the loop.
						if (mesher.IsCanceled()) return ReturnStatus.Cancelled;
						// Added even when the mesher reported failure for this object.
						nbTriangles += objToMesh.GetNbTriangles();
						ValidateMesh(objToMesh, listOfInvalidFace, ref notMeshedObj3Ds, ref criticalMeshedObj3Ds, ref faulty);
						// Example: object A has a critical face (Warning), object B fails
						// (Failed), and a clean object C then leaves the status at Failed.
						if (!res) {
							status = ReturnStatus.Failed;
						} else if (status != ReturnStatus.Failed) {
							// The containers hold results from all objects so far, and a failed
							// object keeps the status Failed for the rest.
							if (notMeshedObj3Ds.ComponentCount > 0) {
								status = ReturnStatus.Failed;
							} else if (criticalMeshedObj3Ds.ComponentCount > 0) {
								status = ReturnStatus.Warning;
							}
						}
					}
				}
			}
		}
		catch (Exception) {
			// An exception ends the loop for all remaining objects; results gathered so far stay
			// in the out containers.
			status = ReturnStatus.Failed;
		}

		if (faulty.Count > 0) {
			// One count per critical object, in the order those objects were added to
			// criticalMeshedObj3Ds.
			faultyTriasPerCriticalMeshed = new IntegerArray(faulty.Count) {Values = faulty.ToArray()};
		}
		return status;
	}

	public void CancelMeshing() {
		mesher.CancelMeshing();
	}

	public void ResetCancelMeshing() {
		mesher.ResetCancel();
	}

	public bool IsCanceled() {
		return mesher.IsCanceled();
	}

	/// <summary>
	/// Clears the stored triangulation so it is recomputed. For objects with faces, it sends the
	/// constraints of periodic pairs lying in this object and leaves out faces covered by edge
	/// constraints.
	/// </summary>
	TopoDS_Shape PrepareShapeMeshing(Obj3D objToMesh) {
		// All shapes must be recalculated (Clear), e.g if boundaries are changed
		BRepTools.BRepTools.Clean(objToMesh.Shape);
		objToMesh.CopyShape(objToMesh);
		var res = objToMesh.Shape;
		var aux = objToMesh as IFaces;
		if (aux != null) {
			Obj3D_Faces vocFaces = aux.Faces;

			HashSet<Obj3D> componentsDontMesh = new HashSet<Obj3D>();
			// Face shapes of this object, used to test whether both faces of a periodic pair
			// belong to it.
			TopTools_MapOfShape mapOfShape = new TopTools_MapOfShape();
			foreach (Obj3D f in vocFaces) {
				mapOfShape.Add(f.Shape);
			}

			// Periodic constraint
			foreach (PeriodicInfo pi in periodics) {
				if (mapOfShape.Contains(pi.Master.Shape) && mapOfShape.Contains(pi.Periodic.Shape)) {
					// Edge constraints need a pair that is not meshed explicitly and whose
					// boundary edges match with opposite orientation; otherwise the face pair is
					// constrained and both faces stay in the shape.
					if (pi.CanUseEdgesInsteadOfFaces()) {
						componentsDontMesh.Add(pi.Periodic); componentsDontMesh.Add(pi.Master);
						pi.EdgeConstraintsToMesher(mesher);
					} else {
						pi.FaceConstraintToMesher(mesher);
					}
				}
			}

			if (componentsDontMesh.Count > 0) {
				 // The shape to mesh becomes a compound of the remaining faces; without this, res
				 // keeps the full shape and the excluded faces would be meshed too.
				 res = Operations.Topology.MakeCompound(vocFaces.Components.Except(componentsDontMesh));
			}
		}
		return res;
	}

	/// <summary>
	/// An object without faces is checked as a single face. Each face object with an invalid face
	/// goes to notMeshedObj3Ds. Each face object with folded triangles goes to
	/// criticalMeshedObj3Ds, and its count of marked triangles is appended to the list.
	/// </summary>
	void ValidateMesh(Obj3D objToMesh, TopTools_ListOfShape invalidFaces, ref Obj3DContainer notMeshedObj3Ds, ref Obj3DContainer criticalMeshedObj3Ds, ref List<int> faultyTriasPerCriticalMeshed) {
		var aux = objToMesh as IFaces;
		List<Obj3D> faces = (aux != null) ? aux.Faces.Components : new List<Obj3D> {objToMesh};

		// Mesh check: intersection areas
		TopTools_MapOfShape mapOfInvalidFaces = new TopTools_MapOfShape();
		if (invalidFaces.Size() > 0) {
			// The loops stop once every invalid face has been matched; the map prevents one
			// invalid face from being matched twice, and a face object is listed once however many
			// of its faces are invalid.
			for (int o = 0; o < faces.Count && mapOfInvalidFaces.Size() != invalidFaces.Size(); o++) {
				bool found = false;
				TopExp_Explorer vExp = new TopExp_Explorer(faces[o].Shape, TopAbs.TopAbs_ShapeEnum.TopAbs_FACE);
				while (vExp.More() && mapOfInvalidFaces.Size() != invalidFaces.Size()) {
					TopTools_ListOfShape_Iterator vIt = new TopTools_ListOfShape_Iterator(invalidFaces);
					while (vIt.More() && mapOfInvalidFaces.Size() != invalidFaces.Size()) {
						// IsSame compares the underlying shape and location but not orientation.
						if (!mapOfInvalidFaces.Contains(vIt.Value()) && vExp.Current().IsSame(vIt.Value())) {
							mapOfInvalidFaces.Add(vIt.Value());
							found = true;
						}
						vIt.Next();
					}
					vExp.Next();
				}

				if (found) {
					notMeshedObj3Ds.AddComponent2(faces[o],false);
				}
			}
		}

		foreach (Obj3D f in faces) {
			HashSet<int> criticalMeshedTriaIndicies = new HashSet<int>();
			foreach (TopoDS_Face face in Operations.Topology.DeriveFaces(f.Shape,false)) {
				// Faces reported invalid are skipped here because they are already listed as not
				// meshed.
				if (!mapOfInvalidFaces.Contains(face)) {
					// discard periodical faces
					bool isPeriodicalFace = false;
					foreach (PeriodicInfo pi in periodics) {
						// Faces of periodic pairs without DoMeshExplicit skip the quality check;
						// explicitly meshed pairs are checked like any other face.
						if (!pi.DoMeshExplicit) {
							if (face.IsSame(pi.Periodic.Shape) || face.IsSame(pi.Master.Shape)) {
								isPeriodicalFace = true;
								break;
							}
						}
					}

					if (!isPeriodicalFace) {
					// Mesh quality check:
						Poly_Triangulation prefabTriangulation = Operations.Topology.GetTriangulation(face);
						MeshProcessing postprocessor = new MeshProcessing(prefabTriangulation);

						// Triangle indices run from 1 to NbTriangles.
						for (int nb = 1; nb <= prefabTriangulation.NbTriangles(); nb++) {
							// This is the unit triangle vector of one triangle
							gp_Vec triaNormal = postprocessor.GetNormalOfTriangle(nb);
							foreach(int neig in postprocessor.GetNeighborTrianglesOfTriangle(nb)) {
								// pi - pi/18 is 170 degrees, so neighbours whose normals differ by
								// more than that fold back on each other, and both triangle
								// indices are marked.
								if (triaNormal.Angle(postprocessor.GetNormalOfTriangle(neig)) > Math.PI - Math.PI / 18.0) {
									criticalMeshedTriaIndicies.Add(nb);
									criticalMeshedTriaIndicies.Add(neig);
								}
							}
						}
					}
				}
			}

			// The count added is the number of distinct triangle indices marked across this face
			// object's faces.
			if (criticalMeshedTriaIndicies.Count > 0) {
				criticalMeshedObj3Ds.AddComponent2(f,false);
				faultyTriasPerCriticalMeshed.Add(criticalMeshedTriaIndicies.Count);
			}
		}

	}

	public bool ExportVolumeMesh(ExportFormatVol exportFormat, string path) {
		return mesher.ExportVolumeMesh((OCCExt.OCCExt_ExportFormatVol)exportFormat, path);
	}

	public uint NumberOfMeshPoints() {
		return mesher.NumberOfMeshPoints();
	}

	public uint NumberOfMeshSurfaceElements() {
		return mesher.NumberOfMeshSurfaceElements();
	}

	public uint NumberOfMeshVolumeElements() {
		return mesher.NumberOfMeshVolumeElements();
	}

		/// <summary>
		/// Stores the pair only when every master boundary edge, moved by trsf, matches a periodic
		/// boundary edge; otherwise it returns false and stores nothing. Setting doMesh forces face
		/// constraints and a quality check of both faces.
		/// </summary>
		public bool AddPeriodicConstraint(Obj3D masterGeom, Obj3D periodicGeom, SceneTransformation trsf, bool doMesh) {
			PeriodicInfo pi = new PeriodicInfo {
				Master = masterGeom,
				Periodic = periodicGeom,
				Trsf = trsf,
				DoMeshExplicit = doMesh
			};

			if (!pi.EdgesCongruent()) {
				return false;
			}
			periodics.Add(pi);
			return true;
		}
		
		/// <summary>
		/// One periodic pair: the master geometry, the geometry it maps onto under Trsf, and
		/// whether both are meshed explicitly.
		/// </summary>
		struct PeriodicInfo {
			public Obj3D                 Master;
			public Obj3D                 Periodic;
			public SceneTransformation   Trsf;
			public bool                  DoMeshExplicit;

			public void FaceConstraintToMesher(OCCExt_NetgenMesher mesher) {
				// The periodic shape comes first and the master second, with Trsf mapping master
				// onto periodic.
				mesher.AddPeriodic(Periodic.Shape, Master.Shape, Trsf.Gp_Trsf);
			}

			public void EdgeConstraintsToMesher(OCCExt_NetgenMesher mesher) {
				foreach (var pair in GetCongruentEdges(Master.GetBoundaryEdges(), Periodic.GetBoundaryEdges(), Trsf)) {
					mesher.AddPeriodic(pair.Item2.Shape, pair.Item1.Shape, Trsf.Gp_Trsf);
				}
			}

			public bool EdgesCongruent() {
				Obj3D_CurveAr1 edges_master = Master.GetBoundaryEdges();
				Obj3D_CurveAr1 edges_periodic = Periodic.GetBoundaryEdges();
				int nbEdges = edges_master.ComponentCount;
				List<Tuple<Obj3D, Obj3D>> resComponents = GetCongruentEdges(edges_master, edges_periodic, Trsf);

				// For example, 4 master edges, 4 periodic edges and 4 matched pairs pass, while 4,
				// 5 and 4 fail.
				return nbEdges == edges_periodic.ComponentCount && nbEdges == resComponents.Count;
			}

			public bool CanUseEdgesInsteadOfFaces() {
				return !DoMeshExplicit && EdgesCongruent() && EdgesOppositeOrientation();
			}

			private bool EdgesOppositeOrientation() {
				foreach (var pair in GetCongruentEdges(Master.GetBoundaryEdges(), Periodic.GetBoundaryEdges(), Trsf)) {
					// One pair with the same orientation rules out edge constraints for the whole
					// face pair.
					if (pair.Item1.ShapeOrientation == pair.Item2.ShapeOrientation) {
						return false;
					}
				}
				return true;
			}

			private static List<Tuple<Obj3D, Obj3D>> GetCongruentEdges(Obj3D_CurveAr1 edges_master, Obj3D_CurveAr1 edges_periodic, SceneTransformation trsf) {
				List<Tuple<Obj3D, Obj3D>> resComponents = new List<Tuple<Obj3D, Obj3D>>();

				foreach (Obj3D em in edges_master) {
					// A deep copy is transformed, so the master edge itself is not moved.
					var em_ = (Obj3D_Edge)em.CopyDeep();
					em_.TransformGeometry(trsf, false);
					double tol = Precision.Precision.Confusion();
					foreach (Obj3D ep in edges_periodic) {
						var ep_ = (Obj3D_Edge)ep;

						// The near-point test runs in both directions with the Confusion
						// tolerance, and the first periodic edge that passes is taken.
						if (em_.IsNearBoundaryPoints(ep_, tol) && ep_.IsNearBoundaryPoints(em_, tol)) {
							resComponents.Add(new Tuple<Obj3D, Obj3D>(em, ep_));
							break;
						}
					}
				}
				return resComponents;
			}
		}

	}


//---------------------------------------------------------------------------------------

}
