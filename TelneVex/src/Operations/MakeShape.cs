using System.Collections.Generic;

namespace TelneVex.Operations
{
    class MakeShape
    {
		/// <summary>
		/// Carries names from original faces to their successors after an operation; faces with no
		/// predecessor get nameOfNewFaces plus a running number starting at 1, e.g. Cut_1, Cut_2.
		/// </summary>
		public static void RenameFaces(BRepBuilderAPI.BRepBuilderAPI_MakeShape operation, Obj3D_Faces originalFaces, Obj3D_Faces currentFaces, string nameOfNewFaces)
		{
			if (originalFaces != null && currentFaces != null)
			{
				HashSet<int> renamedFaces = new HashSet<int>();
				// If several originals map to the same current face, the last one processed sets
				// its name.
				foreach (Obj3D of in originalFaces)
				{
					// Only face results are matched; other shape types in the Modified list are
					// skipped.
					TopTools.TopTools_ListOfShape shp = operation.Modified(of.Shape);
					if (shp.Size() > 0)
					{
						TopTools.TopTools_ListOfShape_Iterator iter = new TopTools.TopTools_ListOfShape_Iterator(shp);
						while (iter.More())
						{
							if (iter.Value().ShapeType() == TopAbs.TopAbs_ShapeEnum.TopAbs_FACE)
							{
								for (int i = 0; i < currentFaces.ComponentCount; ++i)
								{
									// Only the first matching current face is renamed for each
									// result shape.
									if (iter.Value().IsSame(currentFaces[i].Shape))
									{
										currentFaces[i].RenameBy(of);
										renamedFaces.Add(i);
										break;
									}
								}
							}
							iter.Next();
						}
					}
					else // If the original face does not appear in the neighbor list of the new shape => it wasnt moidified and the face in the new shape has to be searched by isSame relation
					{
						for (int i = 0; i < currentFaces.ComponentCount; ++i)
						{
							if (of.Shape.IsSame(currentFaces[i].Shape))
							{
								currentFaces[i].RenameBy(of);
								renamedFaces.Add(i);
								break;
							}
						}
					}
				}
				// All faces not already renamed will now be renamed

				int sequenceNumber = 0;
				for (int i = 0; i < currentFaces.ComponentCount; ++i)
				{
					if (!renamedFaces.Contains(i))
					{
						currentFaces[i].SetName(nameOfNewFaces + "_" + (++sequenceNumber), null, null);
					}
				}
			}
		}
    }
}
