using System;
using System.Linq;

using BOPAlgo;
using BRepAlgoAPI;
using TopTools;
using TopoDS;

namespace TelneVex.Operations
{
    /// <summary>
    /// Functions for merging shapes and making a solid
    /// </summary>
    public class SolidMaking
    {
        /// <summary>
        /// Merge all components of container into one contaier consisting of solids
        /// </summary>
        /// <param name="container"> A chaos of faces and edges. </param>
        /// <returns> An arrangement of 3D solids. </returns>
        public Obj3D CreateSolids(Obj3DContainer container)
        {
            return Perform(container, new BOPAlgo_MakerVolume());
        }

        /// <summary>
        /// Cut a solid by a face
        /// </summary>
        /// <param name="solid"> The big boy to be cut. </param>
        /// <param name="cutter"> Cut those cheeks! </param>
        /// <returns> Small pieces </returns>
        public Obj3D CutSolid(Obj3D_Solid solid, Obj3D_Face cutter)
        {
            // The same maker is passed to Perform so that its pave filler, which already holds the
            // solid/cutter intersections, can be reused by the section below.
            BOPAlgo_MakerVolume maker = new BOPAlgo_MakerVolume();
            Obj3D result = Perform(new Obj3DContainer() { Components = { solid, cutter } }, maker);

            // get intersection lines + pierce
            TopTools_ListOfShape args = new TopTools_ListOfShape();
            args.Append(solid.Shape);

            TopTools_ListOfShape tools = new TopTools_ListOfShape();
            tools.Append(cutter.Shape);

            // Reusing the maker's pave filler keeps the section edges identical to the edges
            // inside result, which the IsSame test below depends on.
            BRepAlgoAPI_BooleanOperation bool_section = new BRepAlgoAPI_BooleanOperation(maker.PPaveFiller());
            bool_section.SetArguments(args);
            bool_section.SetTools(tools);
            bool_section.SetOperation(BOPAlgo_Operation.BOPAlgo_SECTION);
            bool_section.Build();

            TopTools_ListOfShape intersections = bool_section.SectionEdges();
            
            // remove parts without boundary edge on solid
            for (int i = result.ComponentCount - 1; i >= 0; i--)
            {
                // A part is kept if any section edge is among its boundary edges, since separate
                // section loops bound different parts; with no section edges every part stays.
                bool keep = intersections.IsEmpty();
                foreach (TopoDS_Shape inter in intersections)
                {
                    // current part does not contain any intersection edge
                    bool contains = false;
                    foreach (Obj3D edge in result[i].GetBoundaryEdges())
                    {
                        // IsSame compares the underlying shapes regardless of orientation, so the
                        // check holds when a shared edge is reversed in the part.
                        contains = contains || edge.Shape.IsSame(inter);
                    }
                    keep |= contains;
                }

                if (!keep)
                {
                    result.RemoveComponent(result[i], true, true);
                }
            }

            return result;
        }

        /// <summary>
        /// Generic form to merge shapes using BOP_Maker_Volume
        /// </summary>
        /// <param name="container"> Shapes to be merged </param>
        /// <param name="maker"> BOP_Maker_Volume. </param>
        /// <returns> A container of solids </returns>
        private Obj3D Perform(Obj3DContainer container, BOPAlgo_MakerVolume maker)
        {
            TopTools_ListOfShape shapes = new TopTools_ListOfShape();
            foreach (Obj3D o in container)
            {
                shapes.Append(o.Shape);
            }

            // Clear lets a maker instance be passed in again without keeping arguments from an
            // earlier run.
            maker.Clear();
            maker.SetArguments(shapes);
            maker.Perform();

            // Errors are thrown here so that callers never map properties onto a partial result.
            if (maker.HasErrors())
            {
                throw new Exception("SolidMaking failed with error: " + ReportHandler.ConvertReportToString(maker.GetReport()));
            }
            Obj3D result = Topology.CreateObj3D(maker.Shape(), true);

            // map properties
            GeometryMapping.MapPropertiesOfModified(maker.History(), container, result);

            return result;
        }
    }
}
