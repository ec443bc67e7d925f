using BRepBuilderAPI;
using BRepOffsetAPI;
using System;
using TopAbs;
using TopoDS;
using TopTools;
using TelneVex;
using OCCExt;

namespace TelneVex.Operations
{
    /// <summary>
    /// Class for 3D sweeping operation.
    /// <example>
    /// <code>
    /// <![CDATA[
    /// Sweeping sweeping = new Sweeping();
    /// sweeping.InitSpine(wireSpine);
    /// sweeping.SetModeAuxiliarySpine(wireAuxiliarySpine, true, TopTools.TypeOfContact.AroundALaw);
    /// sweeping.AddProfile(vertex);
    /// sweeping.AddProfile(wire);
    /// Obj3D result = sweeping.Build();
    /// ]]>
    /// </code>
    /// </example>
    /// </summary>
    public class Sweeping
    {
        #region Member Variables

        /// <summary>
        /// The BRepOffsetAPI_MakePipeShell object. // See: OpenCASCADE Help for more detail.
        /// </summary>
        BRepOffsetAPI_MakePipeShell sweep;

        #endregion

        #region Properties

        /// <summary>
        /// Returns or sets if the made Shape is a Solid.
        /// </summary>
        public bool IsMkSolid { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of Sweeping.
        /// </summary>
        public Sweeping()
        {
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Init the sweep with the spine.
        /// </summary>
        /// <param name="spine">The spine.</param>
        public void InitSpine(Obj3D_Wire spine)
        {
            if (spine == null || Topology.IsNull(spine.TopoDS_Wire))
                throw new Exception("Initialization of Sweeping failed. Spine was null.");

            // Each call replaces the pipe shell. Any auxiliary spine or profiles set before it are
            // dropped, so InitSpine must come first.
            this.sweep = new BRepOffsetAPI_MakePipeShell(spine.TopoDS_Wire);
        }

        /// <summary>
        /// Sets the mode with an axilary spine.
        /// </summary>
        /// <param name="auxiliarySpine">The auxiliary spine.</param>
        /// <param name="curvilinearEquivalence">If the evaluation of the sweeping is based on the curvilinear abscissa.</param>
        /// <param name="keepContact">Defines how the contact to the auxiliary spine is kept.</param>
        public void SetModeAuxiliarySpine(Obj3D_Wire auxiliarySpine, bool curvilinearEquivalence, TypeOfContact keepContact)
        {
            if (auxiliarySpine == null || Topology.IsNull(auxiliarySpine.TopoDS_Wire))
                throw new Exception("Seting auxiliary spine of Sweeping failed. Auxiliary spine was null.");

            // This uses the pipe shell created by InitSpine. Calling it before InitSpine leaves
            // sweep null, and it fails before the mode is set.
            this.sweep.SetMode(auxiliarySpine.TopoDS_Wire, curvilinearEquivalence, (BRepFill.BRepFill_TypeOfContact)keepContact);
        }

        /// <summary>
        /// Adds the profile to the sweeping.
        /// </summary>
        /// <param name="profile">A shape for the profile, e.g. Vertex, Wire.
        /// NOTE: It is not possible to do a skinning oepration with a face!</param>
        /// <param name="withContact">If <c>true</c> the generated surfaces are in contact with correspondent input wires.</param>
        /// <param name="withCorrection">If <c>true</c> the law, which defines the pipe shell from the spine, is applied before BRepFill.</param>
        public void AddProfile(Obj3D profile, bool withContact = false, bool withCorrection = false)
        {
            if (profile == null)
                throw new Exception("Profile is null.");

            TopoDS_Shape shape = profile.Shape;

            if (Topology.IsNull(shape))
                throw new Exception("Profile shape is null.");
            // A bare edge is wrapped into a one-edge wire here, because the checks that follow
            // accept only wires and vertices. Faces and all other shape types are rejected.
            if (shape.ShapeType() == TopAbs_ShapeEnum.TopAbs_EDGE)
                shape = new BRepBuilderAPI_MakeWire(OCCExt.OCCExt_TopoDSCast.ToEdge(shape)).Wire();

            if (shape.ShapeType() != TopAbs_ShapeEnum.TopAbs_WIRE &&
                shape.ShapeType() != TopAbs_ShapeEnum.TopAbs_VERTEX)
                throw new Exception("Profile is not a wire and is not a vertex!");

            // Profiles are kept in the order they are added. They are used along the spine in that
            // order.
            this.sweep.Add(shape, withContact, withCorrection);
        }

        /// <summary>
        /// Builds the sweeping.
        /// It can not be modified afterwards.
        /// </summary>
        /// <returns>The new Obj3D.</returns>
        public Obj3D Build()
        {
            if (this.sweep == null)
                throw new Exception("Sweep has to be initialized!");

            // IsReady becomes true once at least one profile has been added. Without that, Build
            // is refused before the pipe shell tries to compute anything.
            if (!this.sweep.IsReady())
                throw new Exception("A profile has to be added for sweeping!");

            this.sweep.Build();
            // The status from GetStatus is put into the message, so the cause of a failed sweep is
            // shown to the caller.
            if (!this.sweep.IsDone())
                throw new Exception("Buildsweep : Not Done. Error: " + this.sweep.GetStatus());

            // MakeSolid runs only after a successful Build, because it closes the finished pipe
            // shell. If it returns false, Build throws rather than falling back to an open shell.
            if (this.IsMkSolid && !this.sweep.MakeSolid())
                throw new Exception("BuildSweep : It is impossible to make a solid!");

            // The shape is pruned before it is wrapped, so the returned object is the pruned shell
            // or solid.
            return Topology.CreateObj3D(Topology.PruneShell(this.sweep.Shape()), true, false, false, false);
        }

        #endregion 

    }
}
