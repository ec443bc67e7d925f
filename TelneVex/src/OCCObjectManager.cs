/*
 * Sorts scene objects by type into five groups under the separate Geometry root, keeps two
 * rotation overlays as its own components, and drives drawing, picking, selection and highlighting
 * through one AIS interactive context. Init must run before any drawing or picking, because it
 * creates the context on the viewer and links the viewer back to this manager. Picking goes
 * through PickAndHandle, which asks the context what lies under the cursor, maps the hit to a
 * component, and then highlights, selects or toggles it. Objects report their own state changes
 * back through RegisterSelection and RegisterHighlighting, which fill the two sets that the clear
 * methods walk. Removals from the context are queued and applied at the start of DrawComponents,
 * and Dispose tears down components and geometry before the context.
 */
using System.Collections.Generic;
using System.Linq;
using AIS;
using Graphic3d;
using Prs3d;
using PrsMgr;
using Quantity;
using SelectMgr;
using System.Threading;
using System;
using gp;
using Standard;
using Bnd;
using BRepBndLib;
using TelneVex.Analyses;
using TelneVex.Operations;
using OCCExt;
using V3d;

namespace TelneVex
{
    /// <summary>
    /// Owns the AIS context and sorts geometry into point, curve, surface, solid-face and solid
    /// groups, tracks selection and highlighting, and handles picking.
    /// </summary>
    public class OCCObjectManager : Obj3DContainer
    {
        /// <summary>
        /// Root of the five type groups; it is not added to Components, so RemoveAndDisposeAll has
        /// to dispose it separately.
        /// </summary>
        public Obj3D Geometry { get; private set; }
                
        internal Obj3D_RotMarker RotMarker { get; private set; }

        internal Obj3D_RotArrow RotArrow { get; private set; }

        internal AIS_InteractiveContext AisContext { get; private set; }

        /// <summary>
        /// Filled by callers and drained by RemoveQueuedObj3Ds, which DrawComponents runs before
        /// every redraw.
        /// </summary>
        internal List<Obj3D> Obj3DsToRemoveQueue { get; set; }
		
		/// <summary>
		/// These three mirror the last value passed to the matching SetXxxOfThis override below.
		/// </summary>
		public double PointWidth { get; private set; } = 2.0;
		public double CurveWidth { get; private set; } = 1.0;
		public int IsoLineCount { get; private set; } = 1;

        /// <summary>
        /// Replaced as a whole by SetColorOfInactiveObjects.
        /// </summary>
        internal Quantity_Color InactiveColor { get; set; } = new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_LIGHTGRAY);

        public OCCViewer Viewer { get; private set; }

        public bool ShowTriangulations { get; set; }

        /// <summary>
        /// Builds a fresh list on each read, so the count reflects the context at that moment; it
        /// fails before Init, while AisContext is still null.
        /// </summary>
        public int DisplayedAISObjectsCt
        {
            get
            {
                var aisObjects = new AIS_ListOfInteractive();
                AisContext.ObjectsByDisplayStatus(PrsMgr_DisplayStatus.PrsMgr_DisplayStatus_Displayed, aisObjects);
                return aisObjects.Size();
            }
        }

        private bool disposed = false;

        /// <summary>
        /// Both sets change only through Register, reached from RegisterSelection and
        /// RegisterHighlighting; ClearSelection and ClearHighlighting iterate copies of them.
        /// </summary>
        private readonly HashSet<Obj3D> _selectedObjects;
        private readonly HashSet<Obj3D> _highlightedObjects;

        /// <summary>
        /// Kept as fields so RegisterGeometry reaches each group directly instead of searching
        /// Geometry's children.
        /// </summary>
        private readonly Obj3D_DynamicGroup _points, _curves, _surfaces, _solidFaces, _solids;

        /// <summary>
        /// Builds the geometry tree and the two overlays, hidden; AisContext stays null until Init.
        /// </summary>
        public OCCObjectManager()
        {
            Obj3DsToRemoveQueue = new List<Obj3D>();
            _selectedObjects    = new HashSet<Obj3D>();
            _highlightedObjects = new HashSet<Obj3D>();

            Geometry = new Obj3D { Name = "Geometry" };
            Geometry.AddComponent(_points = new Obj3D_DynamicGroup { Name = "Points" });
            Geometry.AddComponent(_curves = new Obj3D_DynamicGroup { Name = "Curves" });
            Geometry.AddComponent(_surfaces = new Obj3D_DynamicGroup { Name = "Surfaces" });
            Geometry.AddComponent(_solidFaces = new Obj3D_DynamicGroup { Name = "Solid faces" });
            Geometry.AddComponent(_solids = new Obj3D_DynamicGroup { Name = "Solids" });

            RotMarker = new Obj3D_RotMarker();
            RotMarker.SetVisible(false, true);
            AddComponent(RotMarker);

            RotArrow = new Obj3D_RotArrow();
            RotArrow.SetVisible(false, true);
            AddComponent(RotArrow);
        }

        /// <summary>
        /// Must be called before drawing or picking; until then AisContext is null.
        /// </summary>
        public void Init(OCCViewer viewer)
        {
            Viewer = viewer;
            // The back link lets the viewer reach this manager.
            Viewer.ObjectManager = this;
            AisContext = new AIS_InteractiveContext(Viewer.Viewer);
            // Automatic triangulation is off, so shapes must be triangulated before display.
            AisContext.DefaultDrawer().SetAutoTriangulation(false);
            // The dynamic style is the one MoveTo applies to whatever is under the cursor, so
            // hovering shows green.
            Prs3d_Drawer highlightStyle = AisContext.HighlightStyle(Prs3d_TypeOfHighlight.Prs3d_TypeOfHighlight_Dynamic);
            highlightStyle.SetColor(new Quantity_Color(Quantity_NameOfColor.Quantity_NOC_GREEN));
            highlightStyle.SetZLayer((int)Graphic3d_ZLayerId.Graphic3d_ZLayerId_Default);
            // The overlays go to the viewer's front layer, while hover highlighting stays in the
            // default layer.
            RotMarker.SetZLayer(viewer.FrontLayerID, true);
            RotArrow.SetZLayer(viewer.FrontLayerID, true);
        }
                
        protected override void Dispose(bool disposing)
        {
            // The flag makes a second call a no-op for this class's resources, while base.Dispose
            // still runs on every call.
            if (!disposed)
            {
                if (disposing)
                {
                    // Components are disposed before the context, because RemoveAndDisposeAll
                    // still needs AisContext for RemoveAll.
                    RemoveAndDisposeAll();
                    
                    if (AisContext != null)
                    {
                        AisContext.Dispose();
                        AisContext = null;
                    }
                }

                // Note disposing has been done.
                disposed = true;

            }
            base.Dispose(disposing); // Call base class Dispose().
        }

        public void ShowRotationMarker()
        {
            RotMarker.SetVisible(true, true);
            // Making the marker visible alone is not enough; Draw puts it into the view, and
            // HideRotationMarker erases it again.
            RotMarker.Draw();
        }

        public void HideRotationMarker()
        {
            RotMarker.SetVisible(false, true);
            RotMarker.Erase();
        }

        public void ShowClockwiseRotationArrow()
        {
            var t = new SceneTransformation();
            t.SetMirrorPlane(0, 0, 0, 1, 0, 0);    // Spiegel (bzgl. x-Achse)
            RotArrow.SetTransformation(t, true);
            RotArrow.SetVisible(true, true);
        }

        public void ShowCounterClockwiseRotationArrow()
        {
            // Resetting to an identity transformation undoes the mirror set for the clockwise
            // case, so both directions share the one arrow object.
            RotArrow.SetTransformation(new SceneTransformation(), true);
            RotArrow.SetVisible(true, true);
        }

        public void HideRotationArrow()
        {
            RotArrow.SetVisible(false, true);
        }

        /// <summary>
        /// Check order matters: derived faces must be matched before the general surface test, or
        /// they would land in the surface group.
        /// </summary>
        internal void RegisterGeometry(Obj3D geometry, bool added)
        {
            // An object that matches none of the tests leaves container null, and no group
            // changes.
            Obj3D_DynamicGroup container = null;
            
            // Point arrays and single points share the points group.
            if (geometry is Obj3D_PointAr1 || geometry is Obj3D_Point)
                container = _points;
            else if (geometry is Obj3D_Curve)
                container = _curves;
            else if (geometry is Obj3D_DerivedFace)
                container = _solidFaces;
            else if (geometry is ISurface)
                container = _surfaces;
            else if (geometry is Obj3D_Solid)
                container = _solids;

            if (container != null)
            {
                var components = container.Components;
                if (added)
                {
                    if (!components.Contains(geometry))
                        components.Add(geometry);
                }
                else
                    components.Remove(geometry);
                // Reassigned so the group registers the changed list.
                container.Components = components;
            }
        }

        public override void AddComponent2(Obj3D obj3D, bool setParent)
        {
            // Each non-null added object is given this manager through SetObjectManager.
            base.AddComponent2(obj3D, setParent);
            if (obj3D != null)
                obj3D.SetObjectManager(this);
        }
                
        /// <summary>
        /// Queued removals go first so removed objects are not drawn again.
        /// </summary>
        public void DrawComponents()
        {
            RemoveQueuedObj3Ds();
            // The whole container is erased first, then each component draws itself again.
            Erase();
            foreach (var componentObj3D in Components)
                componentObj3D.Draw();
        }

        /// <summary>
        /// The short sleep after collection gives native resources released by finalizers time to
        /// go.
        /// </summary>
        private void RemoveAndDisposeAll()
        {
            // With no components nothing happens, so Geometry is then not disposed either.
            if (Components.Count != 0)
            {
                // Skipped when Init never ran; RemoveAll(true) also refreshes the viewer.
                if (AisContext != null)
                    AisContext.RemoveAll(true);
                foreach (var componentObj3D in Components)
                    componentObj3D.Dispose();
                Components.Clear();
                Geometry.Dispose();
                GarbageCollectionAndSleep();
            }
        }

        public void GarbageCollection()
        {
            GC.Collect();
        }

        private void GarbageCollectionAndSleep()
        {
            GarbageCollection();
            Thread.Sleep(100);
        }
        
        internal void RemoveFromContext(Obj3D obj)
        {
            // Checks both a C# null and a null handle; because AisObject is set to null
            // afterwards, a second call for the same object does nothing.
            if (obj.AisObject != null && !obj.AisObject.IsNull())
            {
                // false defers the redraw to a later viewer update.
                AisContext.Remove(obj.AisObject, false);
                obj.AisObject.Dispose();
                obj.AisObject = null;
            }
        }

        /// <summary>
        /// Removal from the context is deferred so the view is changed only in one place.
        /// </summary>
        public void RemoveQueuedObj3Ds()
        {
            foreach (var obj in Obj3DsToRemoveQueue)
                RemoveFromContext(obj);
            Obj3DsToRemoveQueue.Clear();
        }

        public void SetColorOfInactiveObjects(int r, int g, int b)
        {
            InactiveColor = RgbToColor(r, g, b);
        }

        public void SetGeometryFilterOnlyVisible(bool aOnlyVisible)
        {
            // Every child of Geometry is one of the five dynamic groups added in the constructor,
            // which the cast relies on; adding a child of another type would make it throw.
            foreach (var group in Geometry)
                ((Obj3D_DynamicGroup)group).OnlyVisible = aOnlyVisible;
        }

        protected override void SetIsoLineCountOfThis(int isoLineCount) 
        {  
            // The value is stored here before the base class applies it.
            IsoLineCount = isoLineCount;
            base.SetIsoLineCountOfThis(isoLineCount); 
        }

        protected override void SetPointWidthOfThis(double width) 
        { 
            PointWidth = width;
            base.SetPointWidthOfThis(width); 
        }

        protected override void SetCurveWidthOfThis(double width) 
        { 
            CurveWidth = width;
            base.SetCurveWidthOfThis(width); 
        }

        /// <summary>
        /// The public wrappers differ only in handling mode and viewer update; multiselect never
        /// updates the viewer itself.
        /// </summary>
        public bool PickAndMultiselect(int x, int y, out Obj3D result)
        {
            gp_Pnt dummy;
            return PickAndHandle(x, y, out result, out dummy, PickingHandlingMode.ShiftSelect, false);
        }

        public bool PickAndSelect(int x, int y, out Obj3D result, bool updateViewer)
        {
            gp_Pnt dummy;
            return PickAndHandle(x, y, out result, out dummy, PickingHandlingMode.Select, updateViewer);
        }

        /// <summary>
        /// Only this overload passes the picked 3D position back to the caller.
        /// </summary>
        internal bool Pick(int x, int y, out Obj3D result, out gp_Pnt picked3DPosition)
        {
            return PickAndHandle(x, y, out result, out picked3DPosition, PickingHandlingMode.Highlight, false);
        }

        public bool Pick(int x, int y, out Obj3D result, bool updateViewer)
        {
            gp_Pnt dummy;
            return PickAndHandle(x, y, out result, out dummy, PickingHandlingMode.Highlight, updateViewer);
        }

        /// <summary>
        /// Highlight reacts to hover, Select replaces the selection, ShiftSelect toggles one
        /// object.
        /// </summary>
        private enum PickingHandlingMode
        {
            Highlight, 
            Select,
            ShiftSelect,
            None
        }

        /// <summary>
        /// Returns true only when a scene object, not the view cube, was hit; result is then set to
        /// it.
        /// </summary>
        private bool PickAndHandle(int x, int y, out Obj3D result, out gp_Pnt pickedPos, PickingHandlingMode pickingHandlingMode, bool updateViewer)
        {
            bool wasObj3D = false;
            bool wasViewCube = false;
            // Stays true unless Highlight mode finds nothing worth redrawing.
            bool mustUpdateViewer = true;

            // Captured before MoveTo, which changes what is detected.
            bool wereHighlightedObjects = _highlightedObjects.Count > 0;
            bool wasSpecialHighlighted = AisContext.HasDetected() 
                && AisObjectEquality.IsEqual(Viewer.ViewCube, AisContext.DetectedInteractive());

            result = null;
            pickedPos = null;

            SelectMgr_EntityOwner owner = null;
            // MoveTo with false detects what lies under the pixel and applies the hover highlight
            // without redrawing.
            if (AisContext.MoveTo(x, y, Viewer.View, false) != AIS_StatusOfDetection.AIS_SOD_Nothing)
            {
                // Point 1 is the first-ranked picked point of the selector.
                pickedPos = AisContext.SelectionManager().Selector().PickedPoint(1);
                owner = AisContext.DetectedOwner();
                AIS_InteractiveObject aisObj = AisContext.DetectedInteractive();
                wasViewCube = AisObjectEquality.IsEqual(Viewer.ViewCube, aisObj);

                // The first component whose subtree holds the detected object as a visible one
                // wins, and result is set by that call.
                if (!wasViewCube)
                    foreach (var o in Components)
                        if (wasObj3D = o.ContainsVisibleAisObject(aisObj, out result))
                            break;
            }

            switch (pickingHandlingMode)
            {
                case PickingHandlingMode.Highlight:
                    // Redraw only when highlighting really changes, or when the view cube was or
                    // is highlighted.
                    bool highlightingChanged = (wasObj3D != wereHighlightedObjects) || (wasObj3D && !_highlightedObjects.Contains(result));
                    mustUpdateViewer = highlightingChanged || wasViewCube || wasSpecialHighlighted;
                    if (highlightingChanged)
                    {
                        if (wereHighlightedObjects)
                            ClearHighlighting(false);
                        if (wasObj3D)
                            result.SetHighlighted(true, false);
                    }
                    break;
                case PickingHandlingMode.Select:
                    if (!wasViewCube)
                    {
                        // Example: only A is selected and A is clicked; the flag stays true, the
                        // selection is cleared and A is not selected again. If A and B are
                        // selected, B has an AisObject, so the flag turns false and A alone ends
                        // selected.
                        bool wasObj3DAlreadySelected = _selectedObjects.Contains(result);
                        // Clicking the only selected object deselects it; if others are also
                        // selected, the click keeps just this one.
                        if (wasObj3D && wasObj3DAlreadySelected)
                            foreach (var obj in _selectedObjects)
                                if (obj.AisObject != null && obj != result)
                                        wasObj3DAlreadySelected = false;
                        // A click on empty space clears selection and highlighting; a click on the
                        // view cube leaves both untouched.
                        ClearSelection();
                        ClearHighlighting(false);
                        if (wasObj3D && !wasObj3DAlreadySelected)
                            result.SetSelected(true, false);
                    }
                    break;
                case PickingHandlingMode.ShiftSelect:
                    if (wasObj3D)
                    {
                        ClearHighlighting(false);
                        // Toggles the clicked object's selection and leaves other selected objects
                        // as they are.
                        result.SetSelected(!_selectedObjects.Contains(result), false);
                    }
                    if (wasViewCube)
                    {
                        // Shift-click on the view cube turns to the opposite orientation where one
                        // is defined.
                        var orient = AIS_ViewCubeOwner.DownCast(owner).MainOrientation();
                        if (Constants.coOppositeOrients.ContainsKey(orient))
                            orient = Constants.coOppositeOrients[orient];
                        owner = new AIS_ViewCubeOwner(Viewer.ViewCube, orient);
                    }
                    break;
            }
            // Runs after the switch so ShiftSelect's replaced owner is used; in Highlight mode the
            // cube is never clicked.
            if (wasViewCube && (new[] {PickingHandlingMode.Select, PickingHandlingMode.ShiftSelect}).Contains(pickingHandlingMode))
                Viewer.ViewCube.HandleClick(AIS_ViewCubeOwner.DownCast(owner));

            // Both the caller's flag and the mode's need must hold.
            if (updateViewer && mustUpdateViewer)
                AisContext.UpdateCurrentViewer();

            // Reports whether a scene object was hit, not whether any state changed.
            return wasObj3D;
        }

        public Obj3DContainer GetSelectedObjects()
        {
            // The result is a snapshot list in the set's unspecified order.
            return new Obj3DContainer { Components = _selectedObjects.ToList() };
        }

        /// <summary>
        /// Returns the topmost selected ancestors only: a selected child of a selected parent is
        /// covered by its parent.
        /// </summary>
        public Obj3DContainer GetSelectedRoots()
        {
            List<Obj3D> selectionRoots = new List<Obj3D>();
            HashSet<Obj3D> selectedToHandle = new HashSet<Obj3D>(_selectedObjects);
            while (selectedToHandle.Count > 0)
            {
                // Example: parent P and child C are both selected; starting from C the walk climbs
                // to P, P is added, and the subtree walk removes both, so C is not listed on its
                // own.
                Obj3D selected = selectedToHandle.First();
                Obj3D root = selected;
                Obj3D parent;
                while((parent = root.Parent as Obj3D) != null && _selectedObjects.Contains(parent))
                    root = parent;
                selectionRoots.Add(root);
                root.PerformRecursive(o => { selectedToHandle.Remove(o);});
                // If the walked subtree did not contain the starting object, the parent links are
                // inconsistent; thrown to stop an endless loop.
                if (selectedToHandle.Contains(selected))
                    throw new Exception("Obj3DContainer.GetSelectedRoots: Parent-child inconsistency detected for object 3d '" 
                        + selected.NamePath + "'.");
            }
            return new Obj3DContainer { Components = selectionRoots };
        }

        public void ClearSelection()
        {
            // Copied first, because SetSelected unregisters objects from the set being enumerated.
            foreach (Obj3D obj in _selectedObjects.ToArray())
                obj.SetSelected(false, false);
            // Geometry and each of its groups are cleared directly as well.
            Geometry.SetSelected(false, false);
            foreach (var obj in Geometry)
                obj.SetSelected(false, false);
        } 

        public void ClearHighlighting(bool updateViewer)
        {
            // ClearDetected(false) drops the current hover detection without a redraw.
            AisContext.ClearDetected(false);
            foreach (Obj3D obj in _highlightedObjects.ToArray())
                obj.SetHighlighted(false, false);
            if (updateViewer)
                AisContext.UpdateCurrentViewer();
        }

        /// <summary>
        /// The AIS context's selection follows, so the viewer's restyle reaches the selected objects.
        /// </summary>
        internal void RegisterSelection(Obj3D o, bool selected)
        {
            Register(_selectedObjects, o, selected);
            // AddOrRemoveSelected toggles, so it is called only when the context's state differs
            // from the requested one.
            if (o.AisObject != null && AisContext.IsSelected(o.AisObject) != selected)
                AisContext.AddOrRemoveSelected(o.AisObject, false);
        }

        internal void RegisterHighlighting(Obj3D o, bool highlighted)
        {
            Register(_highlightedObjects, o, highlighted);
        }

        private void Register(HashSet<Obj3D> collection, Obj3D o, bool state)
        {
            if (state)
                collection.Add(o);
            else
                collection.Remove(o);
        }

        public int ComponentCountRecursive  {  get { return base.ComponentCountRecursive;   }   }

        /// <summary>
        /// The count includes all nested components, not only direct ones.
        /// </summary>
        public override string ToString() { return "OCCObjectManager Components: " + (ComponentCountRecursive); }
    }
}
