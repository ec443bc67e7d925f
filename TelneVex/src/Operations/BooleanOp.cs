using BOPAlgo;
using BRepAlgoAPI;
using TopTools;
using TopoDS;

namespace TelneVex.Operations
{
    /// <summary>
    /// Execution of boolean operations.
    /// </summary>
    public class BooleanOp
    {
        #region Members

        BRepAlgoAPI_BooleanOperation boolOp;

        /// <summary>
        /// Toggle parallelization of computation.
        /// </summary>
        public bool ParallelMode
        {
            get
            {
                // The parallel mode is a static setting of the library, so this property reads and
                // changes it for every operation in the process, not only this instance.
                return BOPAlgo_Options.GetParallelMode();
            }
            set
            {
                BOPAlgo_Options.SetParallelMode(value);
            }
        }

        /// <summary>
        /// Use non destructive mode. This is especially relevant for memory efficiency when facettes of both shapes are identical.
        /// </summary>
        public bool NonDestructive { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Convert the exit status of BRepAlgoAPI_BooleanOperation into design message.
        /// </summary>
        /// <param name="code"> The error code from a boolean operation </param>
        /// <returns> A message indicating possible source of error </returns>
        protected string TranslateErrorCode(int code)
        {
            string message;
            switch (code)
            {
                case 0:
                    message = "Operation has been successfully done!";
                    break;
                case 1:
                    message = "Nothing has been done.";
                    break;
                case 2:
                    message = "Null source shapes are not allowed.";
                    break;
                case 3:
                    message = "Interference computing is not supported for given arguments.";
                    break;
                case 4:
                    message = "Memory allocation error during launching first part of the operation.";
                    break;
                case 5:
                    message = "Operation is not supported for given arguments.";
                    break;
                case 6:
                    message = "Unknown operation type is not allowed.";
                    break;
                case 7:
                    message = "Memory allocation error during launching second part of the operation.";
                    break;
                default:
                    message = "Unknown error code.";
                    break;
            }

            // Any code above 100 replaces the message chosen by the switch, so such codes never
            // report "Unknown error code."
            if (code > 100)
            {
                message = "Errors during second part of the operation.";
            }

            return message;
        }

        /// <summary>
        /// Perform a boolean operation on two (prepared) boolean volumes
        /// </summary>
        /// <param name="operation">Operation to be done</param>
        /// <param name="data">prepared volumes</param>
        /// <returns>Result of the boolean operation</returns>
        protected TopoDS_Shape DoOperation(BOPAlgo_Operation operation, BooleanOpData data)
        {
            // Both containers are merged into one compound each; the filler must have been built
            // from these same shapes in SetData, or its intersection data will not match.
            return DoOperation(operation, data.Arguments.CompoundShape(), data.Tools.CompoundShape(), data.DSFiller);
        }

        /// <summary>
        /// Perform a boolean operation between two shapes
        /// </summary>
        /// <param name="operation"> What to do? </param>
        /// <param name="s1"> Argument shape </param>
        /// <param name="s2"> Tool shape </param>
        /// <returns></returns>
        protected TopoDS_Shape DoOperation(BOPAlgo_Operation operation, TopoDS_Shape s1, TopoDS_Shape s2)
        {
            // A null filler makes the operation compute the intersections itself.
            return DoOperation(operation, s1, s2, null);
        }

        /// <summary>
        /// Perform a boolean operation between two shapes
        /// </summary>
        /// <param name="operation"> What to do? </param>
        /// <param name="argument"> Argument shape </param>
        /// <param name="tool"> Tool shape </param>
        /// <param name="dsFiller"> DSFiller structure containing intersections on s1 and s2. If you reuse the same shape several times during the modelling process, you can improve performance by inputting such a structure, which yields the intersection lines of both shapes and which you obtain from setup with class BooleanOpData </param>
        /// <returns></returns>
        protected TopoDS_Shape DoOperation(BOPAlgo_Operation operation, TopoDS_Shape argument, TopoDS_Shape tool, BOPAlgo_PaveFiller dsFiller)
        {
            // When either shape is null no operation is built and boolOp keeps its previous value,
            // so the result getters still refer to the last operation that ran.
            if (argument.NotNull() && tool.NotNull())
            {
                TopTools_ListOfShape arguments = new TopTools_ListOfShape();
                arguments.Append(argument);

                TopTools_ListOfShape tools = new TopTools_ListOfShape();
                tools.Append(tool);

                return DoOperation(operation, arguments, tools, dsFiller);
            }
            // Returns null instead of throwing, so callers must check the result.
            return null;
        }

        /// <summary>
        /// Perform a boolean operation between two uniting lists of shapes
        /// </summary>
        /// <param name="operation"> What to do? </param>
        /// <param name="arguments"> All shapes that are considered g1 </param>
        /// <param name="tools"> All shapes that are considered g2 </param>
        /// <param name="dsFiller"> DSFiller structure containing intersections on all shapes: You can improve performance by inputting such a structure if you are going to reuse the same shapes, especially valuable when making CompSolids. </param>
        /// <returns></returns>
        protected TopoDS_Shape DoOperation(BOPAlgo_Operation operation, TopTools_ListOfShape arguments, TopTools_ListOfShape tools, BOPAlgo_PaveFiller dsFiller = null)
        {
            switch (operation)
            {
                case BOPAlgo_Operation.BOPAlgo_COMMON:
                    // Each branch uses the filler constructor only when one is given, so a
                    // precomputed filler skips the intersection step.
                    boolOp = dsFiller == null ? new BRepAlgoAPI_Common() : new BRepAlgoAPI_Common(dsFiller);
                    break;
                case BOPAlgo_Operation.BOPAlgo_FUSE:
                    boolOp = dsFiller == null ? new BRepAlgoAPI_Fuse() : new BRepAlgoAPI_Fuse(dsFiller);
                    break;
                case BOPAlgo_Operation.BOPAlgo_CUT:
                    boolOp = dsFiller == null ? new BRepAlgoAPI_Cut() : new BRepAlgoAPI_Cut(dsFiller);
                    break;
                case BOPAlgo_Operation.BOPAlgo_SECTION:
                    boolOp = dsFiller == null ? new BRepAlgoAPI_Section() : new BRepAlgoAPI_Section(dsFiller);
                    break;
                default:
                    // Any other operation value gets a generic operation with no type set, which
                    // makes the library report an error when Build runs.
                    boolOp = dsFiller == null ? new BRepAlgoAPI_BooleanOperation() : new BRepAlgoAPI_BooleanOperation(dsFiller);
                    break;
            }

            // Options are applied before Build so that they affect this run.
            SetOptions(boolOp);
            boolOp.SetArguments(arguments);
            boolOp.SetTools(tools);

            // boolOp is kept after Build so that the history, section edges and result can be read
            // later through the public getters.
            return GetResultShape(boolOp);
        }

        /// <summary>
        /// set operational mode
        /// </summary>
        protected virtual void SetOptions(BRepAlgoAPI_BooleanOperation operation)
        {
            operation.SetRunParallel(ParallelMode);
            operation.SetNonDestructive(NonDestructive);
        }

        /// <summary>
        /// set operational mode
        /// </summary>
        protected void SetOptions(BOPAlgo_Builder operation)
        {
            operation.SetRunParallel(ParallelMode);
            operation.SetNonDestructive(NonDestructive);
        }

        /// <summary>
        /// Returns a Result object for a boolean operation.
        /// </summary>
        /// <param name="resultShape"> TopoDS_Shape resulting from the boolean operation </param>
        /// <returns></returns>
        protected Obj3D CreateBooleanResult(TopoDS_Shape resultShape)
        {
            return Topology.CreateObj3D(resultShape, true, true);
        }

        /// <summary>
        /// The shape resulting from a boolean operation in an Obj3D Object.
        /// </summary>
        /// <returns> Obj3D instance with all result components. </returns>
        public Obj3D GetResultObjWithoutException()
        {
            // This throws if no operation has run yet, because boolOp is still null.
            TopoDS_Shape r = boolOp.Shape();
            try
            {
                return CreateBooleanResult(r);
            }
            catch (System.Exception)
            {
                // If conversion fails, the raw result is still returned with nested compounds and
                // shells pruned, so the caller gets geometry instead of an exception.
                return new Obj3D()
                {
                    Name = "Result",
                    Shape = r.PruneCompound().PruneShell()
                };
            }
        }

        private static TopoDS_Shape GetResultShape(BRepAlgoAPI_BooleanOperation operation)
        {
            operation.Build();

            if (operation.HasErrors())
            {
                throw new System.Exception(operation.Operation().ToString() +
                    " returned error: " + ReportHandler.ConvertReportToString(operation.GetReport()));
            }
            return operation.Shape();
        }

        /// <summary>
        /// The shape resulting from a boolean operation.
        /// </summary>
        /// <returns> TopoDS_Shape </returns>
        protected static TopoDS_Shape GetResultShape(BOPAlgo_Builder operation)
        {
            operation.Perform();

            if (operation.HasErrors())
            {
                throw new System.Exception("BOP returned error: " +
                    ReportHandler.ConvertReportToString(operation.GetReport()));
            }
            return operation.Shape();
        }

        /// <summary>
        /// Returns the shapes generated from the initial object by the boolean operation. If they form a shape, a new Obj3D is returned with this shape as its only component.
        /// </summary>
        /// <returns> Result of the boolean operation </returns>
        public Obj3D GetGenerated(Obj3D initial)
        {
            if (!initial.HasShape)
            {
                return new Obj3D();
            }

            // Generated may be empty; the result is wrapped as a single component only when it
            // yields a shape.
            Obj3D generated = Topology.CreateObj3D(Topology.CreateShape(boolOp.Generated(initial.Shape)), true);

            if (generated != null && generated.HasShape)
            {
                return new Obj3D() { Components = { generated } };
            }

            if (generated == null)
            {
                return new Obj3D();
            }

            return generated;
        }

        /// <summary>
        /// The edges resulting from a boolean operation.
        /// </summary>
        /// <returns></returns>
        public Obj3D_CurveAr1 GetIntersectionEdges()
        {
            // Returns null before any operation has run, and an empty list when the operation
            // produced no section edges.
            if (boolOp != null)
            {
                Obj3D_CurveAr1 intersectionLines = new Obj3D_CurveAr1();

                foreach (TopoDS_Shape entry in boolOp.SectionEdges().elementsAsList)
                {
                    intersectionLines.AddComponent(Topology.CreateObj3D(entry, true));
                }

                return intersectionLines;
            }

            return null;
        }

        /// <summary>
        /// Returns the modified and generated shapes of both operands that were not deleted by the boolean operation.
        /// </summary>
        /// <returns></returns>
        public Obj3D GetModifiedShapesByBooleanOp()
        {
            TopoDS_Shape shape1 = boolOp.Shape1();
            TopoDS_Shape shape2 = boolOp.Shape2();

            Obj3D modified = new Obj3D() { Name = "ModifiedByBooleanOp" };

            // Shape1 and Shape2 are the operands given to the last operation; a deleted operand
            // adds nothing.
            if (!boolOp.IsDeleted(shape1))
            {
                modified.AddComponent(GetModifiedShapes(shape1));
            }

            if (!boolOp.IsDeleted(shape2))
            {
                modified.AddComponent(GetModifiedShapes(shape2));
            }

            return modified;
        }

        private Obj3D GetModifiedShapes(TopoDS_Shape originalShape)
        {
            Obj3D modified = new Obj3D() { Name = "Modified" };

            // HasModified and HasGenerated refer to the whole operation, so an operand can still
            // add an empty "modified1" or "generated" entry.
            if (boolOp.HasModified())
            {
                modified.AddComponent(new Obj3D() { Name = "modified1", Shape = Topology.CreateShape(boolOp.Modified(originalShape)) });
            }

            if (boolOp.HasGenerated())
            {
                modified.AddComponent(new Obj3D() { Name = "generated", Shape = Topology.CreateShape(boolOp.Generated(originalShape)) });
            }

            return modified;
        }
        
        /// <summary>
        /// Map properties from BooleanOperations result
        /// </summary>
        /// <param name="booleanInput"> additional information and face properties of the objects, that were used in the boolean operation </param>
        /// <param name="booleanResult"> The result of the boolean operation. Again properties will be set. </param>
        protected void MapFaceProperties(Obj3DContainer booleanInput, Obj3D booleanResult)
        {
            GeometryMapping.MapPropertiesOfModified(boolOp, booleanInput, booleanResult);
        }

        #endregion
    }
}
