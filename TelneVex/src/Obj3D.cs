/*
 * Wraps one OCCT TopoDS_Shape as a node in a tree of scene objects and keeps an AIS interactive
 * object in step with it for display in the viewer. The shape is created lazily through
 * CreateShape. Each assignment through SetShape marks the AIS object stale, so a later Draw
 * rebuilds it with CreateAISObject and reapplies display mode, material, colour, transparency,
 * location and z-layer. Display properties are stored in fields first and pushed to the AIS object
 * only when one exists: through the manager's AIS context when attached, or directly otherwise.
 * Instances, copying, meshing and highlighting all build on this store-then-apply pattern, and
 * DrawThis shows nothing until an OCCObjectManager is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AIS;
using BRep;
using BRepBuilderAPI;
using BRepTools;
using TelneVex.Operations;
using GeomAbs;
using Graphic3d;
using gp;
using IMeshTools;
using Poly;
using Prs3d;
using PrsMgr;
using Quantity;
using TopAbs;
using TopoDS;
using DateTime = System.DateTime;
using String = System.String;

namespace TelneVex
{
    /// <summary>
    /// Extends Obj3DContainer: components are Obj3D nodes, and the *OfThis overrides below are the
    /// per-node parts of setters declared in the base class.
    /// </summary>
    public class Obj3D : Obj3DContainer
    {
        #region Variables
        /// <summary>
        /// Guards Dispose so the native handles are released only once even if Dispose runs again.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Last colour set by the caller, held as a private copy; null means no explicit colour.
        /// The colour actually displayed can differ for inactive objects.
        /// </summary>
        protected Quantity_Color color;
        protected float transparency;

        /// <summary>
        /// Viewer-side presentation built by CreateAISObject; stays null until a draw finds a
        /// non-null shape.
        /// </summary>
        private AIS_InteractiveObject aisObject;
        /// <summary>
        /// Backing field for Shape; null until it is assigned or produced by CreateShape on first
        /// read.
        /// </summary>
        private TopoDS_Shape shape;

        /// <summary>
        /// Null when detached; display setters then write directly to the AIS object, and DrawThis
        /// displays nothing.
        /// </summary>
        private OCCObjectManager objectManager;

        /// <summary>
        /// Kept here so that a rebuilt AIS object gets the same z-layer again.
        /// </summary>
        private int _zLayer;
        #endregion

        #region Properties OCC-Architecture
        internal AIS_InteractiveObject AisObject
        {
            get { return aisObject; }
            // Assigning an AIS object counts as bringing it up to date, so Draw will not rebuild
            // it until something clears AisObjectValid.
            set
            {
                aisObject = value;
                AisObjectValid = true;
            }
        }

        internal OCCObjectManager ObjectManager => objectManager;

        internal TopoDS_Shape Shape
        {
            // Reading Shape may trigger CreateShape, so even getters in this class can build
            // geometry.
            get { return GetShape(); }
            set { SetShape(value); }
        }

        private TopoDS_Shape GetShape()
        {
            // The base CreateShape does nothing, so shape stays null here unless a subclass
            // produces one.
            if (shape == null)
                CreateShape();

            return shape;
        }

        protected virtual void SetShape(TopoDS_Shape aShape)
        {
            // A null shape is always accepted and clears the geometry. A non-null shape must pass
            // SupportsShapeType, which subclasses can narrow; otherwise an Exception naming the
            // shape type and class is thrown.
            if (aShape.NotNull() && !SupportsShapeType(aShape.ShapeType()))
                throw new Exception("Tried to set unsupported " + aShape.ShapeType() + " as Shape of an " + GetType() + "!");

            shape = aShape;
            // Dropping the triangulation parameters makes NeedsRetriangulation treat the new shape
            // as never meshed.
            SetResolutionOfThis(null);

            // The existing AIS object now shows old geometry, so DrawThis rebuilds it on the next
            // draw; the BRep history is cleared because it no longer relates to this shape.
            AisObjectValid = false;
            BRepHistory.Clear();
        }

        protected virtual bool SupportsShapeType(TopAbs_ShapeEnum shapeType)
        {
            return true;
        }

        protected override IEnumerable<TopoDS_Shape> EnumerateShapes()
        {
            // This node's own shape comes first, followed by whatever the container yields; a null
            // shape is skipped rather than yielded.
            TopoDS_Shape sh = Shape;
            if (sh.NotNull())
                yield return sh;

            foreach (TopoDS_Shape shape in base.EnumerateShapes())
                yield return shape;
        }
        #endregion

        #region OCC-ObjectManagement OCC
        internal void SetObjectManager(OCCObjectManager newManager)
        {
            // Attaches or detaches the whole subtree, each node through SetObjectManagerOfThis, so
            // components end up with the same manager as this object.
            TreeExecuteSet<Obj3D>(o => ((Obj3D)o).SetObjectManagerOfThis(newManager), true, true);
        }

        private void SetObjectManagerOfThis(OCCObjectManager newManager)
        {
            // Order matters: unregister from the old manager, switch, then register with the new
            // one; either step is skipped when that manager is null.
            RegisterInManager(false);
            this.objectManager = newManager;
            RegisterInManager(true);
        }

        private void RegisterInManager(bool add)
        {
            if (objectManager == null)
                return;

            // Geometry registration follows add directly, selection is registered only when adding
            // an object that is already selected, and highlighting is always cleared, so a moved
            // object starts unhighlighted.
            objectManager.RegisterGeometry(this, add);
            objectManager.RegisterSelection(this, add && Selected);
            objectManager.RegisterHighlighting(this, false);
        }
        #endregion

        public Obj3D()
        {
            Init();

            // Objects marked INonTriangulated have no shaded mesh, so they start in wireframe; the
            // call is non-recursive.
            if (this is INonTriangulated)
                SetDisplayMode(DisplayMode.Wireframe, false);
        }

        public Obj3D(string name, string shortName)
            : this()
        {
            SetName(name, shortName, name);
        }

        public void Remove(bool recursive, bool queue)
        {
            // Components are removed first with the same queue flag, so children leave the viewer
            // before their parent.
            if (recursive)
                RemoveComponents(recursive, queue);

            if (objectManager != null)
            {
                // Queued removal leaves the erasing to the manager's queue; otherwise the object
                // is removed from the AIS context at once.
                if (queue)
                    objectManager.Obj3DsToRemoveQueue.Add(this);
                else
                    objectManager.RemoveFromContext(this);

                // Detaching afterwards unregisters geometry, selection and highlighting from the
                // old manager for this node and its subtree.
                SetObjectManager(null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The AIS object, shape and colour handles are released only on explicit disposal; the
            // base Dispose runs in the finally block, even if one of these calls throws.
            try
            {
                if (!disposed)
                {
                    if (disposing)
                    {
                        if (aisObject != null)
                        {
                            aisObject.Dispose();
                            aisObject = null;
                        }

                        if (shape != null)
                        {
                            shape.Dispose();
                            shape = null;
                        }

                        if (color != null)
                        {
                            color.Dispose();
                            color = null;
                        }
                    }
                    disposed = true;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region BRep-History
        /// <summary>
        /// Records shape modifications; SetShape clears it whenever a new shape is assigned.
        /// </summary>
        internal BRepTools_History BRepHistory { get; } = new BRepTools_History();
        #endregion

        #region Geometry
        public void ClearShape()
        {
            // Goes through SetShape, so the triangulation parameters and the BRep history are
            // reset as well.
            Shape = null;
            AisObjectValid = false;
        }

        public override void AddComponent2(Obj3D obj3D, bool setParent)
        {
            // A component added to an attached object takes over its manager, together with its
            // own subtree, and is registered there.
            base.AddComponent2(obj3D, setParent);

            if (obj3D != null && objectManager != null)
                obj3D.SetObjectManager(objectManager);
        }

        public override void InsertComponent(int index, Obj3D obj3D)
        {
            base.InsertComponent(index, obj3D);

            if (obj3D != null && objectManager != null)
                obj3D.SetObjectManager(objectManager);
        }

        public virtual void Draw()
        {
            // A hidden object is erased and its components are not visited; a visible object draws
            // itself before its components.
            if (Visible)
            {
                DrawThis();

                foreach (Obj3D component in Components)
                    component.Draw();
            }
            else
                EraseThis();
        }

        /// <summary>
        /// Starts true. SetShape, resolution changes and instance edits clear it, and
        /// CreateAISObject sets it again when it builds or refreshes the AIS object.
        /// </summary>
        private bool _aisObjectValid = true;
        internal bool AisObjectValid
        {
            get => _aisObjectValid;
            set => _aisObjectValid = value;
        }

        protected void RecomputePresentationOfThis()
        {
            // Recomputes only the presentation; without a manager nothing happens.
            if (objectManager != null)
                objectManager.AisContext.RecomputePrsOnly(AisObject, false);
        }

        private void DrawThis()
        {
            // Draws only while attached, and only while the manager's Geometry group is visible
            // when that group contains this object.
            if (objectManager != null && (objectManager.Geometry.Visible || !objectManager.Geometry.Contains(this)))
            {
                // Remembered so that the stored properties are reapplied only after a rebuild.
                bool aisObjectValidBefore = AisObjectValid;

                if (!AisObjectValid)
                {
                    // Can leave AisObject null when the shape is null, in which case the rest of
                    // the method is skipped.
                    CreateAISObject();
                }

                if (AisObject != null)
                {
                    if (!objectManager.AisContext.IsDisplayed(AisObject))
                        objectManager.AisContext.Display(AisObject, false);

                    // Non-pickable objects are deactivated for selection after they are displayed.
                    if (!IsPickable)
                        objectManager.AisContext.Deactivate(AisObject);

                    // A rebuilt AIS object has default attributes and needs every stored property.
                    // ShadedAndWireframe is reapplied on every draw because its edge overlay is
                    // drawn as a highlight (see DoHighlightOfThis), which other highlight calls
                    // can replace.
                    if (!aisObjectValidBefore || displayMode == DisplayMode.ShadedAndWireframe)
                        SetDisplayPropertiesOnAisObject();

                    // Selected objects get their selection highlight and manager registration
                    // reapplied.
                    if (Selected)
                        SetSelected(Selected, false);

                    // no visible triangulation mesh for 2D
                    if (!(this is INonTriangulated))
                    {
                        // Mesh edges are shown through the shading aspect's edge drawing: in
                        // chartreuse when the manager's ShowTriangulations is on, off otherwise. A
                        // presentation recompute then makes the change visible.
                        Graphic3d_AspectFillArea3d shadingAspect = AisObject.Attributes().ShadingAspect().Aspect();
                        if (objectManager.ShowTriangulations)
                        {
                            shadingAspect.SetEdgeColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_CHARTREUSE));
                            shadingAspect.SetEdgeOn();
                        }
                        else
                            shadingAspect.SetEdgeOff();

                        RecomputePresentationOfThis();
                    }
                }
            }
        }

        protected override void EraseThis()
        {
            if (objectManager != null && AisObject != null)
            {
                // The highlight is cleared first and the object is then erased; both calls pass
                // false, so the viewer is not updated immediately.
                objectManager.AisContext.Unhilight(AisObject, false);
                objectManager.AisContext.Erase(AisObject, false);
            }
        }

        protected virtual void CreateAISObject()
        {
            TopoDS_Shape sh = Shape;

            if (sh.NotNull())
            {
                TopoDS_Shape displayShape = sh;

                // With instances, the displayed shape is a compound of the original plus one moved
                // copy per visible instance. For example, three instances with one hidden give a
                // compound of three shapes.
                if (InstancesCount > 0)
                {
                    TopoDS_Compound instanceCompound = new TopoDS_Compound();
                    BRep_Builder builder = new BRep_Builder();

                    // MakeCompound initialises the new compound; displayShape then refers to it so
                    // that Add can take it by ref.
                    builder.MakeCompound(ref instanceCompound);
                    displayShape = instanceCompound;
                    builder.Add(ref displayShape, sh);

                    foreach (Instance instance in Instances)
                        if (instance.Visible)
                            builder.Add(ref displayShape, sh.Moved(instance.Transformation.TopLoc_Location));
                }

                if (AisObject == null)
                {
                    // First build: the property setter also marks the AIS object valid.
                    AisObject = new AIS_Shape(displayShape);
                }
                else
                {
                    // An existing AIS object is reused. Only an AIS_Shape can take the new shape;
                    // other types are just redisplayed.
                    if (AisObject is AIS_Shape aisShape)
                        aisShape.Set(displayShape);

                    AisObject.Redisplay();
                    AisObjectValid = true;
                }

                // Auto-triangulation follows _autoMeshing, so the viewer meshes on demand only
                // when it is enabled.
                AisObject.Attributes().SetAutoTriangulation(_autoMeshing);
            }
        }


        /// <summary>
        /// Subclasses that compute their geometry override this; the Shape getter calls it whenever
        /// the backing field is null.
        /// </summary>
        protected virtual void CreateShape()
        {
        }

        public Orientation ShapeOrientation
        {
            get
            {
                // With no shape the getter reports EXTERNAL, and the setter ignores UNDEFINED and
                // null shapes. Both convert by a direct cast between Orientation and
                // TopAbs_Orientation, so their numeric values must match.
                Orientation result = Orientation.EXTERNAL;
                TopoDS_Shape sh = Shape;
                if (sh.NotNull())
                    result = (Orientation)sh.Orientation();

                return result;
            }
            set
            {
                // The orientation is changed on the shape object in place, not through SetShape,
                // so the AIS object is not marked stale.
                TopoDS_Shape sh = Shape;
                if (sh.NotNull() && value != Orientation.UNDEFINED)
                    sh.Orientation((TopAbs_Orientation)value);
            }
        }

        public void ReverseShapeOrientation()
        {
            // Reverses in place; like the Orientation setter, this bypasses SetShape.
            TopoDS_Shape sh = Shape;

            if (sh != null)
                sh.Reverse();
        }
        #endregion

        #region AIS-Object / Display-Properties
        private void SetDisplayPropertiesOnAisObject()
        {
            // Pushes every stored property non-recursively to the possibly new AIS object. Point
            // width, curve width and iso-line count come from the manager, and only when one is
            // attached.
            SetDisplayMode(displayMode, false);
            SetMaterial(material, false);
            SetColor(color, false);
            SetTransparency(transparency, false);
            SetTransformation(Transformation, false);
            SetTransformPersistence(TransformPersistence, false);
            SetZLayer(_zLayer, false);

            if (objectManager != null)
            {
                SetPointWidth(objectManager.PointWidth);
                SetCurveWidth(objectManager.CurveWidth);
                SetIsoLineCount(objectManager.IsoLineCount);
            }
        }
        #endregion

        #region Clone
        internal void CopyProperties(Obj3D original)
        {
            // Copies naming, tree and state fields; Parent is taken over too, so the copy points
            // at the original's parent.
            RenameBy(original);

            Hint = original.Hint;
            Expanded = original.Expanded;
            Error = original.Error;
            Parent = original.Parent;
            ImageIndex = original.ImageIndex;
            AnonymousState = original.AnonymousState;

            // The list is new but holds the same Instance objects, so the copy shares their
            // Visible flags with the original.
            Instances = new System.Collections.Generic.List<Instance>(original.Instances);

            // Display properties are copied for this object only.
            CopyDisplayProperties(original, false);
        }

        internal void CopyDisplayProperties(Obj3D original, bool recursive)
        {
            // Each property is set only when it differs. Colour, triangulation parameters and
            // transformation are compared by reference, so equal but distinct objects are still
            // reassigned.
            if (original.GetDisplayMode() != displayMode)
                SetDisplayMode(original.GetDisplayMode(), recursive);

            if (original.GetMaterial() != material)
                SetMaterial(original.GetMaterial(), recursive);

            if (!ReferenceEquals(original.GetColor(), color))
                SetColor(original.GetColor(), recursive);

            if (original.GetTransparency() != transparency)
                SetTransparency(original.GetTransparency(), recursive);

            if (original.Visible != Visible)
                SetVisible(original.Visible, recursive);

            // SetResolution has no recursive flag and always applies to this whole subtree.
            if (!ReferenceEquals(original._triangulationParameters, _triangulationParameters))
                SetResolution(original._triangulationParameters);

            if (!ReferenceEquals(original.Transformation, Transformation))
                SetTransformation(original.Transformation, recursive);
        }

        public void CopyShape(Obj3D fromObj)
        {
            DoCopyShape(fromObj, new BRepBuilderAPI_Copy());
        }

        protected virtual void DoCopyShape(Obj3D fromObj, BRepBuilderAPI_Copy copyBuilder)
        {
            TopoDS_Shape sh = fromObj.Shape;
            if (sh.NotNull())
            {
                // Copies both geometry and mesh, so the copy keeps its triangulation; a failed
                // copy leaves the shape null.
                copyBuilder.Perform(sh, true /*copyGeom*/,  true /*copyMesh*/);
                Shape = copyBuilder.IsDone() ? copyBuilder.Shape() : null;
            }
            else
                Shape = null;
        }

        public Obj3D CopyDeep()
        {
            return DoCopyDeep(new BRepBuilderAPI_Copy(), true);
        }

        protected virtual Obj3D DoCopyDeep(BRepBuilderAPI_Copy copyBuilder, bool recursive)
        {
            // Order: components first, then shape, then properties. Properties come last because
            // SetShape clears the triangulation parameters, which CopyDisplayProperties then
            // restores from the original.
            Obj3D copy = CopyDeepCreateObject();

            if (recursive)
                copy.CopyComponentsDeep(this);

            copy.DoCopyShape(this, copyBuilder);
            copy.CopyProperties(this);

            return copy;
        }
        
        protected virtual Obj3D CopyDeepCreateObject()
        {
            // Needs a public parameterless constructor on the runtime type; GetConstructor returns
            // null otherwise, so such subclasses must override this.
            return (Obj3D)GetType().GetConstructor(System.Type.EmptyTypes).Invoke(null);
        }
        #endregion

        public virtual void ResetDefaultLocation()
        {
            // Clears both the AIS object's own transformation and the stored one, then resets the
            // components. The null is written straight to the property, not through
            // SetTransformation.
            if (AisObject != null)
                AisObject.ResetTransformation();

            Transformation = null;

            ResetComponentsToDefaultLocation();
        }

        internal virtual double CalcMinDistance(Obj3D o)
        {
            try
            {
                // Any exception is reported as Double.MaxValue, so callers see the two objects as
                // infinitely far apart.
                return new Analyses.MinDistHelper(Shape, o.Shape).GetDistance();
            }
#pragma warning disable RCS1075
            catch { return Double.MaxValue; }
#pragma warning restore RCS1075
        }


        #region OCC Architecture
        public bool GetToleranceMax(out double result)
        {
            // Reads through Shape, so CreateShape may run first.
            return Shape.GetToleranceMax(out result);
        }

        public void MinimizeTolerance()
        {
            TopoDS_Shape sh = Shape;
            // Works on a local handle and assigns it back through the setter, which marks the AIS
            // object stale and resets the triangulation parameters.
            Operations.Topology.MinimizeTolerance(ref sh);
            Shape = sh;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Both properties read Shape and can therefore trigger lazy creation.
        /// </summary>
        public bool HasShape => Shape.NotNull();

        public bool IsValidShape => Shape.IsValidShape();
        #endregion

        public bool Error { get; set; } = false;

        protected override void UpdateErrorStateOfThis()
        {
            // An explicit Error flag overrides whatever the base class would derive for this node.
            if (Error)
                ErrorState = ErrorState.Error;
            else
                base.UpdateErrorStateOfThis();
        }

        #region Geometry: Instances
        public int InstancesCount => Instances.Count;

        public void AddInstance(SceneTransformation transformation)
        {
            // A single Instance object is created and added to every object PerformRecursive
            // visits, so they all share its Transformation and Visible flag; each of them is
            // marked for an AIS rebuild.
            Instance instance = new Instance
            {
                Transformation = transformation,
                Visible = true
            };

            PerformRecursive(o =>
            {
                o.Instances.Add(instance);
                o.AisObjectValid = false;
            });
        }

        public void ClearInstances()
        {
            PerformRecursive(o =>
            {
                o.Instances.Clear();
                o.AisObjectValid = false;
            });
        }

        public void SetInstanceVisibility(int index, bool visible)
        {
            // Out-of-range indices are ignored, and the getter returns false for them.
            if (index < 0 || index >= InstancesCount)
                return;

            // Since instance entries are shared, this flips the flag for every object holding the
            // same entry. Every visited AIS object is invalidated, so the next Draw rebuilds the
            // compound.
            Instances[index].Visible = visible;

            PerformRecursive(o => o.AisObjectValid = false);
        }

        public bool GetInstanceVisibility(int index)
        {
            if (index < 0 || index >= InstancesCount)
                return false;

            return Instances[index].Visible;
        }

        /// <summary>
        /// Turns instances into real objects. It returns a new container with one deep copy per
        /// instance; each copy has its own instances cleared, its geometry moved by the instance
        /// transformation and its visibility taken from the instance. Two instances give two
        /// components; none gives an empty container.
        /// </summary>
        internal Obj3D GetInstances(bool recursive)
        {
            Obj3D result = new Obj3D();

            for (int index = 0; index < Instances.Count; index++)
            {
                Obj3D instanceObj = DoCopyDeep(new BRepBuilderAPI_Copy(), recursive);
                instanceObj.ClearInstances();

                Instance instance = Instances[index];
                instanceObj.TransformGeometry(instance.Transformation, true);
                instanceObj.SetVisible(instance.Visible, false);

                foreach (Poly_Triangulation triangulation in instanceObj.Shape.GetTriangulations())
                {
                    // Triangulation nodes are 1-based and are moved with the same gp_Trsf, so the
                    // copied mesh lines up with the transformed geometry.
                    for (int i = 1; i <= triangulation.NbNodes(); i++)
                    {
                        triangulation.SetNode(i, triangulation.Node(i).Transformed(instance.Transformation.Gp_Trsf));
                    }
                }

                result.AddComponent(instanceObj);
            }

            return result;
        }

        /// <summary>
        /// One extra placement of the whole object; CreateAISObject displays the shape again at
        /// Transformation while Visible is set.
        /// </summary>
        private class Instance
        {
            public SceneTransformation Transformation { get; set; }

            public bool Visible { get; set; }
        }
        private System.Collections.Generic.List<Instance> Instances { get; set; } = new System.Collections.Generic.List<Instance>();
        #endregion

        #region Inventor
        /// <summary>
        /// Counts this node's AIS object, if there is one, on top of those of its components.
        /// </summary>
        public override int AisObjectCount => base.AisObjectCount + (AisObject == null ? 0 : 1);

        public override int ShapeCount => base.ShapeCount + (HasShape ? 1 : 0);
        #endregion

        #region Geometry: TransformPersistence
        protected Graphic3d_TransformPers TransformPersistence { get; private set; }

        internal void SetTransformPersistence(Graphic3d_TransformPers transformPers, bool recursive = true)
        {
            TreeExecuteSet<Obj3D>(o => ((Obj3D)o).SetTransformPersistenceOfThis(transformPers), true, recursive);
        }

        private void SetTransformPersistenceOfThis(Graphic3d_TransformPers transformPers)
        {
            // Null is not stored as such: it is replaced by Graphic3d_TransformPers.DownCast of a
            // fresh Standard_Transient, and that value also goes to the AIS object.
            TransformPersistence = transformPers != null ? transformPers : Graphic3d_TransformPers.DownCast(new Standard.Standard_Transient());

            if (AisObject != null)
                AisObject.SetTransformPersistence(TransformPersistence);
        }
        #endregion

        #region Geometry: ZLayer
        internal void SetZLayer(int aZLayer, bool recursive)
        {
            // The second TreeExecuteSet argument is true only for non-negative layers.
            TreeExecuteSet<Obj3D>(o => ((Obj3D)o).SetZLayerOfThis(aZLayer), aZLayer >= 0, recursive);
        }

        private void SetZLayerOfThis(int aZLayer)
        {
            // Stored even without an AIS object, so SetDisplayPropertiesOnAisObject can apply it
            // after a rebuild.
            _zLayer = aZLayer;

            if (AisObject != null)
                AisObject.SetZLayer(aZLayer);
        }
        #endregion

        #region Display Property: Transparency
        protected override float GetTransparencyOfThis()
        {
            return transparency;
        }

        protected override void SetTransparencyOfThis(float t)
        {
            // The value is stored first; the virtual DoSet part reads the field and applies it
            // through the context when attached.
            transparency = t;
            DoSetTransparencyOfThis(t);
        }

        protected virtual void DoSetTransparencyOfThis(float t)
        {
            if (AisObject == null)
                return;

            if (objectManager != null)
                objectManager.AisContext.SetTransparency(AisObject, transparency, false);
            else
                AisObject.SetTransparency(transparency);
        }
        #endregion

        #region Display Property: DisplayMode
        protected DisplayMode displayMode = DisplayMode.Shaded;

        protected override DisplayMode GetDisplayModeOfThis()
        {
            return displayMode;
        }

        protected override void SetDisplayModeOfThis(DisplayMode d)
        {
            displayMode = d;
            DoSetDisplayModeOfThis(d);
        }

        private void DoSetDisplayModeOfThis(DisplayMode d)
        {
            // The mode is stored for every object, but non-triangulated objects never pass it to
            // their AIS object.
            if (this is INonTriangulated || AisObject == null)
                return;

            int mode = ConvertDisplayMode(d);

            if (objectManager != null)
            {
                objectManager.AisContext.SetDisplayMode(AisObject, mode, false);

                // Highlighting is run again because the unhighlighted look depends on the mode:
                // ShadedAndWireframe keeps a contrast-colour highlight for its edges.
                DoHighlightOfThis(Selected, objectManager.Viewer.SelectionStyle);
            }
            else
            {
                AisObject.SetDisplayMode(mode);
            }
        }

        protected virtual int ConvertDisplayMode(DisplayMode d)
        {
            // We convert Shaded&Wireframe to Shaded because we handle Shaded&Wireframe internally.
            return d == DisplayMode.ShadedAndWireframe ? (int)AIS_DisplayMode.AIS_Shaded : (int)d;
        }
        #endregion

        #region Display Property: Material
        protected NameOfMaterial material = NameOfMaterial.DEFAULT;

        protected override NameOfMaterial GetMaterialOfThis()
        {
            return material;
        }

        protected override void SetMaterialOfThis(NameOfMaterial m)
        {
            material = m;

            // The chosen material stays in the field, but inactive objects display DEFAULT;
            // SetActive reapplies properties and so restores the stored material.
            if (!IsActive)
                m = NameOfMaterial.DEFAULT;

            DoSetMaterialOfThis(m);
        }

        protected virtual void DoSetMaterialOfThis(NameOfMaterial m)
        {
            if (this is INonTriangulated || AisObject == null)
                return;

            // The named material is adjusted before use: diffuse intensity is changed by 15,
            // specular intensity by 60, and shine is increased by 60.
            Graphic3d_MaterialAspect ma = new Graphic3d_MaterialAspect((Graphic3d_NameOfMaterial)m);
            Quantity_Color col = ma.DiffuseColor();
            col.ChangeIntensity(15);
            ma.SetDiffuseColor(col);

            col = ma.SpecularColor();
            col.ChangeIntensity(60);
            ma.SetSpecularColor(col);

            ma.IncreaseShine(60);

            if (objectManager != null)
                objectManager.AisContext.SetMaterial(AisObject, ma, false);
            else
                AisObject.SetMaterial(ma);
        }
        #endregion

        #region Display Property: Color
        protected override Quantity_Color GetColorOfThis()
        {
            return color;
        }

        protected override void SetColorOfThis(Quantity_Color c)
        {
            // Stores a copy so that later changes to the caller's Quantity_Color do not reach this
            // object; null means no explicit colour.
            color = c == null ? null : c.MakeCopy();

            // Inactive objects show white when detached, or the manager's InactiveColor when
            // attached. The stored colour is untouched and comes back when SetActive reapplies
            // properties.
            if (!IsActive)
                c = objectManager == null ?
                     new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_WHITE) :
                     objectManager.InactiveColor;

            DoSetColorOfThis(c);
        }

        protected virtual void DoSetColorOfThis(Quantity_Color c)
        {
            if (AisObject == null)
                return;

            if (objectManager != null)
            {
                // Null removes the colour override, so the material defines the look.
                if (c != null)
                    objectManager.AisContext.SetColor(AisObject, c, false);
                else
                    objectManager.AisContext.UnsetColor(AisObject, false);
            }
            else
            {
                if (c != null)
                    AisObject.SetColor(c);
                else
                    AisObject.UnsetColor();
            }
        }
        #endregion

        #region Misc
        public override bool IsAnyGeometryVisible()
        {
            // True if this node lies on a visible path and has a shape, or if the base class finds
            // visible geometry among the components.
            return (IsPathVisible && HasShape) || base.IsAnyGeometryVisible();
        }

        /// <summary>
        /// Set whether the object can be picked in the viewer
        /// </summary>
        public bool IsPickable { get; set; } = true;

        /// <summary>
        /// Set pickable state for this and all components (recursive)
        /// </summary>
        public void SetPickable(bool pickable, bool recursive = true)
        {
            // Only sets the flag; DrawThis deactivates selection for non-pickable objects when it
            // draws them.
            TreeExecuteSet<Obj3D>(o => ((Obj3D)o).IsPickable = pickable, true, recursive);
        }
        #endregion

        #region Mesh resolution & re-triangulation
        /// <summary>
        /// Parameters of the last requested mesh. Null after a shape change or before the first
        /// resolution is set, which NeedsRetriangulation reads as never meshed.
        /// </summary>
        private TriangulationParameters _triangulationParameters;

        internal void SetResolution(TriangulationParameters parameters)
        {
            TreeExecuteSet<Obj3D>(o => ((Obj3D)o).SetResolutionOfThis(parameters), true, true);
        }

        protected virtual void SetResolutionOfThis(TriangulationParameters parameters)
        {
            _triangulationParameters = parameters;
            // A new resolution forces an AIS rebuild so that the new mesh is displayed.
            AisObjectValid = false;
        }

        #region DM: AutoMeshing

        /// <summary>
        /// When true, the viewer triangulates on its own through SetAutoTriangulation, and
        /// NeedsRetriangulation returns false.
        /// </summary>
        private bool _autoMeshing = false;

        public void SetAutoMeshing(bool isAutoMeshing, bool recursive = true)
        {
            TreeExecuteSet<Obj3D>(o => ((Obj3D)o)._autoMeshing = isAutoMeshing, true, recursive);
        }

        #endregion

        protected virtual bool NeedsRetriangulation(TriangulationParameters newParameters)
        {
            // Auto-meshed, shapeless and hidden objects are never retriangulated.
            if (_autoMeshing)
                return false;

            if (!HasShape || !IsPathVisible)
                return false;

            bool result = newParameters != null;

            // Retriangulate when there are no previous parameters, when the shape lacks a
            // triangulation (BRepTools.Triangulation with infinite deflection only checks
            // presence), when the specific size changed by more than 20%, or when display quality
            // changed. E.g. old size 10 and new 11.5 give 0.15, so no rebuild unless quality
            // changed; new size 13 gives 0.3, which triggers a rebuild.
            if (result)
            {
                // If ShapeSize is significant larger than new specific size, make it unproportional larger.

                result =
                    _triangulationParameters == null ||
                    !BRepTools.BRepTools.Triangulation(Shape, Precision.Precision.Infinite()) ||
                    Math.Abs(newParameters.SpecificSize - _triangulationParameters.SpecificSize) / _triangulationParameters.SpecificSize > 0.2 ||
                    (newParameters.DisplayQuality != _triangulationParameters.DisplayQuality);

                // A specific size of 0.001 or less never triggers meshing, whatever else changed.
                result = result && newParameters.SpecificSize > 0.001;
            }

            return result;
        }

        public void UpdateTriangulation(DisplayQuality displayQuality)
        {
            // One parameter set, derived from this whole object's bounding box extent and the
            // requested quality, is used for every component.
            TriangulationParameters parameters = new TriangulationParameters(GetBoundingBoxExtent(), displayQuality);

            //Filter the shapes, which needs to be triangulated.
            Obj3D filteredObj = new Obj3D();
            // Collects the objects that need meshing; a derived face is replaced by the object it
            // comes from, so the source geometry is meshed. AddComponent2 with setParent false
            // leaves their real parent unchanged, and filteredObj has no manager, so nothing is
            // re-registered.
            foreach (Obj3D obj in ComponentsRecursive)
                if (obj.NeedsRetriangulation(parameters))
                {
                    Obj3D_DerivedFace derivedObject = obj as Obj3D_DerivedFace;
                    Obj3D objToAdd = derivedObject != null ? derivedObject.DerivedFromObj3D : obj;
                    filteredObj.AddComponent2(objToAdd, false);
                }

            // Records the parameters on the collected objects, which also invalidates their AIS
            // objects so the next Draw shows the new mesh.
            filteredObj.SetResolution(parameters);

            // Curves are meshed first with half the deflection, half the angle and MinSize -1,
            // which gives finer polygons than the surfaces get.
            TopoDS_Compound comp = new Filter.CurvesInFilter().Filter(filteredObj).CompoundShape();
            if (parameters != null)
            {
                IMeshTools_Parameters p = parameters.Parameters.MakeCopy();
                p.Deflection = 0.5 * parameters.Parameters.Deflection;
                p.Angle = 0.5 * parameters.Parameters.Angle;
                p.MinSize = -1; /* Standard_Real::RealFirst();*/
                OCCExt.OCCExt_Meshing.Mesh(comp, p);
            }

            // Surfaces and solids are then meshed together with the unmodified parameters.
            Filter.IncludeFilter includeFilter = new Filter.IncludeFilter();
            includeFilter.AddTypes(new Filter.SurfacesInFilter());
            includeFilter.AddTypes(new Filter.SolidsInFilter());

            comp = includeFilter.Filter(filteredObj).CompoundShape();
            if (parameters != null)
                OCCExt.OCCExt_Meshing.Mesh(comp, parameters.Parameters);
        }

        public bool IsTriangulationWatertight()
        {
            // Merges nodes closer than 0.0001 before testing, so faces meshed separately along a
            // shared edge count as connected.
            Analyses.MeshProcessing triProc = new Analyses.MeshProcessing(Operations.Topology.GetTriangulations(CompoundShape()));
            triProc.RemoveDuplicateNodes(0.0001);
            return triProc.IsWatertight();
        }
        #endregion

        #region PropertyManagement
        public void UnsetColor(bool recursive)
        {
            SetColor(null, recursive);
            // Once the colour override is gone, the stored material is reapplied to this object
            // only.
            SetMaterial(material, false);
        }

        protected override void SetPointWidthOfThis(double width)
        {
            if (AisObject != null)
            {
                // Point size is set as a scale on the point aspect and needs a presentation
                // recompute; curve width below is set directly on the AIS object.
                AisObject.Attributes().PointAspect().SetScale(width);
                RecomputePresentationOfThis();
            }
        }

        protected override void SetCurveWidthOfThis(double width)
        {
            if (AisObject != null)
                AisObject.SetWidth(width);
        }

        protected override void SetIsoLineCountOfThis(int isoLineCount)
        {
            if (AisObject != null)
            {
                // The same count is used in U and V, followed by a recompute so the iso-lines are
                // redrawn.
                AisObject.Attributes().UIsoAspect().SetNumber(isoLineCount);
                AisObject.Attributes().VIsoAspect().SetNumber(isoLineCount);
                RecomputePresentationOfThis();
            }
        }
        #endregion

        #region Transformations
        /// <summary>
        /// Current placement of the AIS object, or null when none is set; it moves the
        /// presentation, not the shape.
        /// </summary>
        public SceneTransformation Transformation { get; private set; }

        public void Transform(SceneTransformation t, bool recursive)
        {
            if (t == null)
                return;

            // Each distinct descendant that has an AIS object is transformed non-recursively.
            // Distinct keeps t from being applied twice to an object that appears more than once,
            // and objects without an AIS object are skipped.
            if (recursive)
                foreach (Obj3D comp in ComponentsRecursive.Distinct())
                    if (comp.AisObject != null) //don't transform occ temporary instances
                        comp.Transform(t, false);

            // A missing transformation starts from a new SceneTransformation, and t is composed
            // onto it through Multiplied.
            if (Transformation == null)
                Transformation = new SceneTransformation();

            SetTransformation(Transformation.Multiplied(t), false);
        }

        public void SetTransformation(SceneTransformation t, bool recursive)
        {
            // Recursion goes to the direct components, each of which recurses further, so all
            // descendants get the same t before this node does.
            if (recursive)
                foreach (Obj3D comp in Components)
                    comp.SetTransformation(t, recursive);

            // With an AIS object, the location goes through the context when attached, or onto the
            // object directly otherwise; a null t only clears the stored value.
            if (t != null && AisObject != null)
            {
                if (objectManager != null)
                {
                    objectManager.AisContext.SetLocation(AisObject, t.TopLoc_Location);
                }
                else
                    AisObject.SetLocalTransformation(t.Gp_Trsf);
            }
            Transformation = t;
        }
        #endregion

        #region Geometry: Transformation, Tolerance, Conformity
        public void TransformGeometry(Transformation t, bool recursive)
        {
            // Unlike Transform, this changes the geometry itself; a null t is passed as false in
            // TreeExecuteSet's second argument.
            TreeExecuteSet<Obj3D>(o => ((Obj3D)o).TransformGeometryOfThis(t), t != null, recursive);
        }

        protected virtual void TransformGeometryOfThis(Transformation t)
        {
            // The shape is replaced only when TransformShape reports success, and the replacement
            // goes through SetShape.
            if (Shape.NotNull() && t.TransformShape(Shape))
                Shape = t.Operation.Shape();
        }
        #endregion

        internal bool ContainsVisibleAisObject(AIS_InteractiveObject aisObject, out Obj3D result)
        {
            result = null;

            // A hidden object hides its subtree: none of its components is searched, even visible
            // ones.
            if (!Visible)
                return false;

            bool found = false;
            // Compares through AisObjectEquality rather than by reference. The search is
            // depth-first and stops at the first match, which is returned through result.
            if (AisObject != null)
                found = Analyses.AisObjectEquality.IsEqual(AisObject, aisObject);

            if (found)
                result = this;
            else
                foreach (Obj3D component in Components)
                    if (found = component.ContainsVisibleAisObject(aisObject, out result))
                        break;

            return found;
        }

        #region AISObject-State
        public override void SetActive(bool active, bool recursive)
        {
            base.SetActive(active, recursive);
            // Reapplies every stored display property, so the inactive substitutes for material
            // and colour take effect or are lifted.
            SetDisplayPropertiesOnAisObject();
        }
        #endregion

        #region Highlight
        public override void SetSelected(bool select, bool recursive)
        {
            base.SetSelected(select, recursive);

            if (objectManager != null)
            {
                // Highlights with the viewer's selection style and records the selection with the
                // manager.
                DoHighlightOfThis(select, objectManager.Viewer.SelectionStyle);
                objectManager.RegisterSelection(this, select);
            }
        }
        public override void SetHighlighted(bool highlight, bool recursive)
        {
            base.SetHighlighted(highlight, recursive);

            if (objectManager != null)
            {
                // Priority: the hover highlight style first, then the selection style for selected
                // objects, otherwise unhighlighted. The manager records only the hover state.
                if (highlight)
                    DoHighlightOfThis(highlight, objectManager.AisContext.HighlightStyle());
                else if (Selected)
                    DoHighlightOfThis(true, objectManager.Viewer.SelectionStyle);
                else
                    DoHighlightOfThis(false, objectManager.AisContext.HighlightStyle());

                objectManager.RegisterHighlighting(this, highlight);
            }
        }

        protected virtual void DoHighlightOfThis(bool enableHighlight, Prs3d_Drawer style)
        {
            // Dereferences objectManager, so callers check for it before calling; does nothing
            // until the AIS object is displayed.
            if (AisObject == null || !objectManager.AisContext.IsDisplayed(AisObject))
                return;

            // Widths start from the manager's values on every call, so repeated highlighting does
            // not add up: with CurveWidth 1.0, a highlighted object gets 2.6 and an unhighlighted
            // one 1.0.
            double pointWidth = objectManager.PointWidth;
            double curveWidth = objectManager.CurveWidth;
            if (enableHighlight)
            {
                pointWidth += 1.6;
                curveWidth += 1.6;

                objectManager.AisContext.HilightWithColor(AisObject, style, false);
            }
            else
            {
                // Unhighlighting a ShadedAndWireframe object keeps a highlight in the viewer's
                // contrast colour, which draws its edges over the shading, provided
                // IsDisplayModeChangeable allows it.
                if (displayMode == DisplayMode.ShadedAndWireframe && IsDisplayModeChangeable())
                    objectManager.AisContext.HilightWithColor(AisObject, objectManager.Viewer.ContrastColorToBackgroundStyle, false);
                else
                    objectManager.AisContext.Unhilight(AisObject, false);
            }

            AisObject.Attributes().PointAspect().SetScale(pointWidth);
            objectManager.AisContext.SetWidth(AisObject, curveWidth, false);
        }
        #endregion

        #region OCC Architecture
        public bool IsShapeSame(Obj3D o)
        {
            TopoDS_Shape thisShape = Shape;
            TopoDS_Shape oShape = o.Shape;

            // False when either shape is null; IsSame compares the underlying topology and
            // location while ignoring orientation.
            return thisShape.NotNull() && oShape.NotNull() && thisShape.IsSame(oShape);
        }

        internal bool HasCommonBoundaryPoint(Obj3D o)
        {
            return CalcCommonBoundaryPoints(o).Count > 0;
        }

        internal System.Collections.Generic.List<TopoDS_Vertex> CalcCommonBoundaryPoints(Obj3D o)
        {
            // The default tolerance is Precision's squared confusion value, since distances are
            // compared squared.
            return CalcCommonBoundaryPoints(o, Precision.Precision.SquareConfusion());
        }

        internal virtual System.Collections.Generic.List<TopoDS_Vertex> CalcCommonBoundaryPoints(Obj3D o, double squareTolerance)
        {
            return CalcCommonVertices(Shape.DeriveVertices(false), o.Shape.DeriveVertices(false), squareTolerance);
        }

        protected System.Collections.Generic.List<TopoDS_Vertex> CalcCommonVertices(
            System.Collections.Generic.List<TopoDS_Vertex> first,
            System.Collections.Generic.List<TopoDS_Vertex> second,
            double squareTolerance)
        {
            System.Collections.Generic.List<TopoDS_Vertex> result =
                new System.Collections.Generic.List<TopoDS_Vertex>();

            // Every pair is tested, so n and m vertices cost n×m checks, and a vertex is added
            // once per match, so it can appear several times. A pair matches if it is the same
            // vertex or its squared distance is below squareTolerance; e.g. a squareTolerance of
            // 1e-14 corresponds to a distance of 1e-7.
            foreach (TopoDS_Vertex firstVertex in first)
                foreach (TopoDS_Vertex secondVertex in second)
                {
                    if (firstVertex.IsSame(secondVertex) || BRep_Tool.Pnt(firstVertex).SquareDistance(BRep_Tool.Pnt(secondVertex)) < squareTolerance)
                        result.Add(firstVertex);
                }
            return result;
        }

        public Obj3D_PointAr1 GetBoundaryPoints()
        {
            Obj3D_PointAr1 result = new Obj3D_PointAr1();

            // Each derived vertex becomes its own point object in the result.
            foreach (TopoDS_Vertex vertex in Shape.DeriveVertices(true))
                result.AddPoint(new Obj3D_Point(vertex));

            return result;
        }

        public Obj3D_CurveAr1 GetBoundaryEdges()
        {
            Obj3D_CurveAr1 result = new Obj3D_CurveAr1();
            foreach (TopoDS_Edge edge in Shape.DeriveEdges(true))
                result.AddEdge(new Obj3D_Edge { Shape = edge });

            return result;
        }
        #endregion

        #region New Obj3D-Methods from Obj3D_c
        #region OCC Architecture
        public void NurbsConvertShape()
        {
            // Replaces the shape with its NURBS conversion through SetShape.
            Shape = new BRepBuilderAPI_NurbsConvert(Shape).Shape();
        }

        public void RestrictBSpline(int maxDegree, int maxSegments, double tolerance, bool preferDegree)
        {
            if (HasShape)
                DoRestrictBSpline(maxDegree, maxSegments, tolerance, preferDegree);
        }

        protected virtual void DoRestrictBSpline(int maxDegree, int maxSegments, double tolerance, bool preferDegree)
        {
            // The old shape is kept so that any exception from the restriction restores it; the
            // restore still passes through SetShape and resets the triangulation parameters.
            TopoDS_Shape bckUpShape = Shape;
            try
            {
                // Both tolerances get the same value, and both continuities are C2.
                Shape = OCCExt.OCCExt_BSplineRestriction.Perform(Shape, tolerance, tolerance, maxDegree, maxSegments,
                               GeomAbs_Shape.GeomAbs_C2, GeomAbs_Shape.GeomAbs_C2, preferDegree, false);
            }
            catch
            {
                Shape = bckUpShape;
            }
        }
        #endregion
        #endregion

        #region Re-ported Methods from Obj3D_c
        #region OCC-Architecture
        public ShapeType GetShapeType()
        {
            TopoDS_Shape shape = Shape;
            // SHAPE is returned for a missing shape; otherwise the TopAbs value is cast directly.
            return shape.NotNull() ? (ShapeType)shape.ShapeType() : ShapeType.SHAPE;
        }

        public int GetNbTriangles()
        {
            int result = 0;
            // Sums triangles over all triangulations of the shape; zero when it has none.
            foreach (Poly_Triangulation triangulation in Shape.GetTriangulations())
                result += triangulation.NbTriangles();

            return result;
        }
        #endregion

        public override string ToString()
        {
            // Produces a debug line such as the base text followed by ", vis, <state>, no err, BB
            // extent: 12.50, SOLID, tol: 1.00e-07, FORWARD". Tol is NaN when no tolerance is
            // available, and the instance count is added only when positive.
            System.Text.StringBuilder result = new System.Text.StringBuilder(base.ToString());

            result.Append(Visible ? ", vis" : ", nvis");
            result.Append(", " + GetVisibilityState());
            result.Append(Error ? ", err" : ", no err");

            result.Append(string.Format(", BB extent: {0:f2}", GetBoundingBoxExtent()));

            TopoDS_Shape shape = Shape;
            if (shape.NotNull())
            {
                result.Append(", " + shape.ShapeType().ToString().Replace("TopAbs_", ""));
                double tol;
                result.Append(string.Format(", tol: {0:e2}", GetToleranceMax(out tol) ? tol : double.NaN));
                result.Append(", " + shape.Orientation().ToString().Replace("TopAbs_", ""));
            }
            else
                result.Append(", Shape is null");



            if (InstancesCount > 0)
                result.Append(", Instances: " + InstancesCount);

            return result.ToString();
        }
        #endregion
    }
}
