/*
 * Turns a screen position into one of the object manager's Obj3D components and, depending on the
 * entry point, highlights it, makes it the only selection or toggles it in a multi-selection.
 * Every public pick method funnels into PickAndHandle. It first asks the OCC viewer selector for
 * the topmost hit and maps that hit to a component, then updates the shared selection set and
 * highlight. After each pick the selection set is copied into an array so selected objects can be
 * read by index. The viewer is redrawn only when the caller asks for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.Contracts;
using gp = OCC.gp;
using TopoDS = OCC.TopoDS;
using AIS = OCC.AIS;
using StdSelect = OCC.StdSelect;

namespace TelneVex
{
    public class OCCPickingManager
    {
        private OCCObjectManager _objectManager;

        /// <summary>
        /// Main selector of the object manager's AIS context, fetched once in the constructor and
        /// reused for every pick.
        /// </summary>
        private StdSelect.StdSelect_ViewerSelector3d _selector;
        /// <summary>
        /// Array copy of SelectedObjects, rebuilt only at the end of PickAndHandle;
        /// GetSelectedObject indexes into it, so changes made through RegisterSelectedObject or
        /// ClearSelectedObjects show up there only after the next pick.
        /// </summary>
        private Obj3D[] _selectedObjects;

        internal HashSet<Obj3D> SelectedObjects { get; private set; }
        internal Obj3D HighlightedObject { get; private set; }

        internal OCCPickingManager(OCCObjectManager objectManager)
        {
            this._objectManager = objectManager;
            this._selector = objectManager.AisContext.MainSelector();
            this.SelectedObjects = new HashSet<Obj3D>();
            this.HighlightedObject = null;
            this._selectedObjects = new Obj3D[0];
        }

		public bool PickAndMultiselect(int x, int y, out Obj3D result, bool updateViewer)
		{
			gp.gp_Pnt pickedPos;
			return this.PickAndHandle(x, y, out result, out pickedPos, PickingHandlingMode.Multiselection, updateViewer);
		}
		public bool PickAndSelect(int x, int y, out Obj3D result, bool updateViewer)
        {
			gp.gp_Pnt pickedPos;
			return this.PickAndHandle(x, y, out result, out pickedPos, PickingHandlingMode.Selection, updateViewer);
		}

        public bool PickAndHighlight(int x, int y, out Obj3D result, bool updateViewer)
		{
			gp.gp_Pnt pickedPos;
			return this.PickAndHandle(x, y, out result, out pickedPos, PickingHandlingMode.Highlight, updateViewer);
		}

		public bool Pick(int x, int y, out Obj3D result, out Obj3D_Point picked3DPosition)
        {
			gp.gp_Pnt pickedPosNative;
			bool success = this.PickAndHandle(x, y, out result, out pickedPosNative, PickingHandlingMode.None, false);
            // The native point is wrapped only on a hit; on a miss the out value is null even if
            // the selector detected an entity.
            picked3DPosition = success ? new Obj3D_Point(pickedPosNative){ Name = "Picked Position" } : null;
			return success;
		}

		public bool Pick(int x, int y, out Obj3D result)
		{
			gp.gp_Pnt pickedPos;
			return this.PickAndHandle(x, y, out result, out pickedPos, PickingHandlingMode.None, false);
		}

		/// <summary>
		/// None performs the pick without touching highlight or selection, which is what both Pick
		/// overloads use.
		/// </summary>
		private enum PickingHandlingMode
		{
			Highlight,
			Selection,
			Multiselection,
			None
		}

        private bool PickAndHandle(int x, int y, out Obj3D result, out gp.gp_Pnt pickedPos, PickingHandlingMode pickingHandlingMode, bool updateViewer)
        {
            bool success = this.PerformSelectorPicking(x, y, out result, out pickedPos);
            switch(pickingHandlingMode)
            {
                case PickingHandlingMode.Highlight:
                    if (success)
                    {
                        // Picking the object that is already highlighted changes nothing, so it is
                        // not cleared and set again.
                        if (this.HighlightedObject != result)
                        {
                            this.ClearHighlightedObject(false);
                            result.SetHighlighted(true, false, false);
                            this.HighlightedObject = result;
                        }
                    }
                    else
                    {
                        // A miss clears any existing highlight.
                        this.ClearHighlightedObject(false);
                    }
                    break;
                case PickingHandlingMode.Selection:
                    // Evaluated before the selection is cleared, so clicking the only selected
                    // object deselects it. For example, selection {A} and a pick of A leaves
                    // nothing selected, while selection {A, B} and a pick of A leaves {A}. A miss
                    // also ends with an empty selection.
                    bool onlyItemAlreadySelected = (this.SelectedObjects.Count == 1) && (this.SelectedObjects.Contains(result));
                    this.ClearSelectedObjects(false);
                    this.ClearHighlightedObject(false);
                    if (success && !onlyItemAlreadySelected)
                    {
                        this.SelectedObjects.Add(result);
                        result.SetSelected(true, false, false);
                    }
                    break;
                case PickingHandlingMode.Multiselection:
                    if (success)
                    {
                        this.ClearHighlightedObject(false);
                        // HashSet.Add returns false when the object is already selected, so
                        // picking it again toggles it off; a miss leaves both selection and
                        // highlight unchanged.
                        if (this.SelectedObjects.Add(result))
                        {
                            result.SetSelected(true, false, false);
                        }
                        else
                        {
                            this.SelectedObjects.Remove(result);
                            result.SetSelected(false, false, false);
                        }
                    }
                    break;
            }
            // Rebuilt in every mode, including Highlight and None.
            this._selectedObjects = this.SelectedObjects.ToArray();
            if (updateViewer) 
                this._objectManager.Viewer.Update();
            return success;
        }

        private bool PerformSelectorPicking(int x, int y, out Obj3D result, out gp.gp_Pnt pickedPos)
        {
            result = null;
            pickedPos = null;
            bool pickedSomething = false;
            this._selector.Pick(x, y, this._objectManager.Viewer.View);
            if (this._selector.NbPicked() > 0)
            {
                // Only the first detected entity is used, since OCC indices start at 1; its
                // selectable owner is cast to an interactive object.
                AIS.AIS_InteractiveObject picked = AIS.AIS_InteractiveObject.DownCast(this._selector.Picked(1).Selectable());
                pickedPos = this._selector.PickedPoint(1);
                
                // The first component for which ContainsVisibleAisObject reports a match ends the
                // loop and supplies result through that call's out argument.
                foreach(Obj3D o in this._objectManager.Components) // Top-down-search for matching AIS-Objects
                {
                    if (pickedSomething = o.ContainsVisibleAisObject(picked, out result))
                        break; 
                }
            }
            // If the selector hit an entity that no component claims, pickedPos is still set but
            // false is returned.
            return pickedSomething;
        }

        #region Public Methods

        /// <summary>
        /// Adds the object to the selection set without calling SetSelected on it; with recursive,
        /// every descendant is added as well. Children get updateViewer false, so the viewer
        /// redraws at most once.
        /// </summary>
        public void RegisterSelectedObject(Obj3D o, bool recursive, bool updateViewer)
        {
            this.SelectedObjects.Add(o);
            if (recursive)
			{
                foreach (Obj3D child in o.Components)
				{
                    this.RegisterSelectedObject(child, true, false);
				}
			}

			if (updateViewer) this._objectManager.Viewer.Update();
        }

		public void ClearHighlightedObject(bool updateViewer)
		{
			if (this.HighlightedObject != null)
            {
                this.HighlightedObject.SetHighlighted(false, false, updateViewer);
                this.HighlightedObject = null;
            }
		}

		public void ClearSelectedObjects(bool updateViewer)
        {
            foreach (Obj3D previouslySelected in this.SelectedObjects)
            {
                // Each object is unmarked before the set is emptied.
                previouslySelected.SetSelected(false, false, false);
            }
            this.SelectedObjects.Clear();
            if (updateViewer) 
                this._objectManager.Viewer.Update();
        }

		public int GetSelectedObjectsCount()
		{
			return this.SelectedObjects.Count;
		}

		public Obj3D GetSelectedObject(int index = 0)
        {
            if (index < 0)
                return null;
            // Out-of-range indices return null, as does any index when nothing was selected at the
            // last pick.
            if (index >= this._selectedObjects.Length)
                return null;
            return this._selectedObjects[index];
        }

        public Obj3D GetHighlightedObject()
        {
            return this.HighlightedObject;
        }

        #endregion Public Methods
    }
}
