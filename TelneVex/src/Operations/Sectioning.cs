using BRepAlgoAPI;
using BOPAlgo;
using TopoDS;


namespace TelneVex.Operations
{

    /// <summary> Sections two objects. </summary>
    public class Sectioning : BooleanOp
    {

        internal BRepAlgoAPI_Section Sectioner { get; set; }

        /// <summary> Optional. Ensures that a curve on a face is built between the intersection edges of the sections. </summary>
        public bool ComputePCurveOn1 { get; set; }

        /// <summary> Optional. Ensures that a curve on a face is built between the intersection edges of the sections. </summary>
        public bool ComputePCurveOn2 { get; set; }


        /// <summary> Sections two objects. </summary>
        /// <param name="o1"> First object. </param>
        /// <param name="o2"> Second object. </param>
        /// <returns> Section of the two objects. </returns>
        public Obj3D Section(Obj3D o1, Obj3D o2)
        {
            return CreateBooleanResult(Section(o1.Shape, o2.Shape));
        }

        internal TopoDS_Shape Section(TopoDS_Shape s1, TopoDS_Shape s2)
        {
            return DoOperation(BOPAlgo_Operation.BOPAlgo_SECTION, s1, s2);
        }


        public Obj3D Section(BooleanOpData data)
        {
            return CreateBooleanResult(
                DoOperation(BOPAlgo_Operation.BOPAlgo_SECTION, data));
        }


        /// <inheritdoc/>
        protected override void SetOptions(BRepAlgoAPI_BooleanOperation operation)
        {
            base.SetOptions(operation);

            // Caches the section operation so its options can be set; valid only because this
            // class always runs the section operation.
            Sectioner = (BRepAlgoAPI_Section)operation;

            Sectioner.ComputePCurveOn1(ComputePCurveOn1);
            Sectioner.ComputePCurveOn2(ComputePCurveOn2);

            // Approximation keeps 3D section curves compact with known tolerance.
            Sectioner.Approximation(true); // without approximation, the resulting 3d curves can be really large with unclear tolerance and may cause wrong contour definitions on faces - so just force approximation.
        }
    }
}
