using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bnd;
using BRep;
using gp;
using Quantity;
using TopoDS;

namespace TelneVex
{
    /// <summary>
    /// Base of Obj3D and OCCObjectManager: a tree of Obj3D components with naming, state flags and
    /// display properties. The display setters apply the ...OfThis hooks to this object and, where
    /// asked, to the whole subtree; Obj3D implements the hooks on its AIS object.
    /// </summary>
    public class Obj3DContainer : IDisposable, IEnumerable<Obj3D>
    {
        #region Variables
        private string caption;
        // Running number shown in the caption ("Curve 3"); 0 means no number.
        private int nameIndex;
        private ErrorState errorState = ErrorState.NoError;
        #endregion

        public Obj3DContainer()
        {
            Init();
        }

        /// <summary>
        /// Per-instance initialisation run by the constructors: the name becomes DefaultName().
        /// </summary>
        protected void Init()
        {
            SetDefaultName();
        }

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The container itself holds no native handles; subclasses release theirs and then call
        /// this base method. Components are not disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        #region Enumeration
        /// <summary>
        /// Enumerates the direct components.
        /// </summary>
        public IEnumerator<Obj3D> GetEnumerator()
        {
            return Components.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Naming
        /// <summary>
        /// Display name; DefaultName() of the type while unnamed ("" for plain containers).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Short label, e.g. "C00".
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Display caption. Without an own caption (null) it is the name plus the running index
        /// given by AddCountAsNameIndex, e.g. "Curve 3".
        /// </summary>
        public string Caption
        {
            get
            {
                if (caption != null)
                    return caption;

                return nameIndex > 0 ? Name + " " + nameIndex : Name;
            }
            set { caption = value; }
        }

        /// <summary>
        /// Tooltip text, e.g. the full path of an imported file.
        /// </summary>
        public string Hint { get; set; }

        /// <summary>
        /// The names from the root down to this object, separated by "."; empty names are left out.
        /// </summary>
        public string NamePath => BuildPath(o => o.Name);

        /// <summary>
        /// As NamePath, built from the captions.
        /// </summary>
        public string CaptionPath => BuildPath(o => o.Caption);

        private string BuildPath(Func<Obj3DContainer, string> part)
        {
            IEnumerable<Obj3DContainer> path = GetParentsRecursive().Reverse().Concat(new[] { this });
            return string.Join(".", path.Select(part).Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// Tree-view expansion state.
        /// </summary>
        public bool Expanded { get; set; }

        /// <summary>
        /// Tree-view icon index.
        /// </summary>
        public int ImageIndex { get; set; }

        /// <summary>
        /// SelfOnly and SelfAndComponents mark the object itself as a pure group.
        /// </summary>
        public AnonymousState AnonymousState { get; set; } = AnonymousState.None;

        /// <summary>
        /// Name given by SetDefaultName; each type overrides it.
        /// </summary>
        protected virtual string DefaultName()
        {
            return String.Empty;
        }

        public bool IsDefaultName()
        {
            return Name == DefaultName();
        }

        /// <summary>
        /// Resets the name to DefaultName() and drops short name, caption and index.
        /// </summary>
        public void SetDefaultName()
        {
            SetName(DefaultName(), null, null);
            nameIndex = 0;
        }

        public void SetName(string name, string shortName, string caption)
        {
            Name = name;
            ShortName = shortName;
            Caption = caption;
        }

        /// <summary>
        /// Takes over the naming (name, short name, caption and index) of original.
        /// </summary>
        public void RenameBy(Obj3DContainer original)
        {
            SetName(original.Name, original.ShortName, original.caption);
            nameIndex = original.nameIndex;
        }

        /// <summary>
        /// Numbers a just added child with the current component count, e.g. the third curve gets
        /// the caption "Curve 3".
        /// </summary>
        protected void AddCountAsNameIndex(Obj3D o)
        {
            o.nameIndex = ComponentCount;
        }

        /// <summary>
        /// Component i takes over the naming of original[i]; surplus components keep their names.
        /// </summary>
        public void RenameComponentsAccordingOriginalIndex(Obj3DContainer original)
        {
            for (int i = 0; i < ComponentCount && i < original.ComponentCount; i++)
                this[i].RenameBy(original[i]);
        }

        /// <summary>
        /// Renames the components to baseName plus a two-digit running index: "Side01", "Side02", ...
        /// </summary>
        public void RenameComponentsAddingIndex(string baseName)
        {
            for (int i = 0; i < ComponentCount; i++)
                RenameAddingIndex(this[i], baseName, i + 1);
        }

        /// <summary>
        /// Siblings sharing a name get a two-digit index ("Solid01", "Solid02"), so names are unique
        /// within this level. Components with a unique name keep it.
        /// </summary>
        public void RenameSameNameComponentsAddingIndex()
        {
            foreach (var sameName in Components.GroupBy(c => c.Name).Where(g => g.Count() > 1).ToList())
            {
                int index = 0;
                foreach (Obj3D o in sameName)
                    RenameAddingIndex(o, sameName.Key, ++index);
            }
        }

        private static void RenameAddingIndex(Obj3DContainer o, string baseName, int index)
        {
            o.SetName(baseName + index.ToString("00"), o.ShortName, null);
            o.nameIndex = 0;
        }

        /// <summary>
        /// Sorts the components by caption (the list itself is kept).
        /// </summary>
        public void OrderComponentsByCaption()
        {
            List<Obj3D> ordered = Components.OrderBy(c => c.Caption).ToList();
            Components.Clear();
            Components.AddRange(ordered);
        }

        public override string ToString()
        {
            return GetType().Name + " '" + Name + "'";
        }
        #endregion

        #region Tree
        /// <summary>
        /// The live list of direct components. Assigning swaps in the given list as it is, without
        /// setting the parents (used for temporary groupings).
        /// </summary>
        public virtual List<Obj3D> Components { get; set; } = new List<Obj3D>();

        public Obj3D this[int i] => Components[i];

        public int ComponentCount => Components.Count;

        public bool HasComponents()
        {
            return ComponentCount > 0;
        }

        /// <summary>
        /// All descendants depth-first, without this object itself. An object reached twice is
        /// returned twice.
        /// </summary>
        public IEnumerable<Obj3D> ComponentsRecursive
        {
            get
            {
                foreach (Obj3D component in Components)
                {
                    yield return component;

                    foreach (Obj3D subComponent in component.ComponentsRecursive)
                        yield return subComponent;
                }
            }
        }

        /// <summary>
        /// Number of all descendants.
        /// </summary>
        protected int ComponentCountRecursive => ComponentsRecursive.Count();

        /// <summary>
        /// Owner in the tree, set by adding as an owned component.
        /// </summary>
        public Obj3DContainer Parent { get; set; }

        /// <summary>
        /// Parent, grandparent, ... up to the root.
        /// </summary>
        public IEnumerable<Obj3DContainer> GetParentsRecursive()
        {
            for (Obj3DContainer p = Parent; p != null; p = p.Parent)
                yield return p;
        }

        /// <summary>
        /// True if this object is above o in the tree (following o's parents).
        /// </summary>
        public bool IsAncestorOf(Obj3D o)
        {
            return o != null && o.GetParentsRecursive().Contains(this);
        }

        /// <summary>
        /// Adds o as an owned component; null and a component already held are ignored.
        /// </summary>
        public void AddComponent(Obj3D o)
        {
            if (o != null && !Components.Contains(o))
                AddComponent2(o, true);
        }

        /// <summary>
        /// Appends o; with setParent this container becomes its parent, otherwise o is only listed
        /// (temporary grouping). null is ignored.
        /// </summary>
        public virtual void AddComponent2(Obj3D o, bool setParent)
        {
            if (o == null)
                return;

            Components.Add(o);

            if (setParent)
                o.Parent = this;
        }

        /// <summary>
        /// Inserts o as an owned component at index; null is ignored.
        /// </summary>
        public virtual void InsertComponent(int index, Obj3D o)
        {
            if (o == null)
                return;

            Components.Insert(index, o);
            o.Parent = this;
        }

        /// <summary>
        /// Removes o (see Obj3D.Remove) and takes it out of the components.
        /// </summary>
        public void RemoveComponent(Obj3D o, bool recursive, bool queue)
        {
            if (o == null)
                return;

            o.Remove(recursive, queue);
            Components.Remove(o);

            if (o.Parent == this)
                o.Parent = null;
        }

        public void RemoveComponents(bool recursive)
        {
            RemoveComponents(recursive, false);
        }

        /// <summary>
        /// Removes every component (see Obj3D.Remove) and clears the list.
        /// </summary>
        public void RemoveComponents(bool recursive, bool queue)
        {
            foreach (Obj3D o in Components.ToList())
            {
                o.Remove(recursive, queue);

                if (o.Parent == this)
                    o.Parent = null;
            }

            Components.Clear();
        }

        /// <summary>
        /// Puts newComp at the index of oldComp; nothing happens if oldComp is no component.
        /// </summary>
        public void ReplaceComponent(Obj3D oldComp, Obj3D newComp)
        {
            int index = Components.IndexOf(oldComp);
            if (index < 0)
                return;

            Components.RemoveAt(index);
            if (oldComp.Parent == this)
                oldComp.Parent = null;

            InsertComponent(index, newComp);
        }

        /// <summary>
        /// True if o is anywhere below this object.
        /// </summary>
        public bool Contains(Obj3D o)
        {
            return ComponentsRecursive.Contains(o);
        }

        /// <summary>
        /// Runs action on this object (if it is an Obj3D) and on every descendant.
        /// </summary>
        public void PerformRecursive(Action<Obj3D> action)
        {
            if (this is Obj3D self)
                action(self);

            foreach (Obj3D component in Components.ToList())
                component.PerformRecursive(action);
        }

        /// <summary>
        /// If condition holds, applies set to this object and, when recursive, to all descendants,
        /// each as far as it is a T.
        /// </summary>
        protected void TreeExecuteSet<T>(Action<Obj3DContainer> set, bool condition, bool recursive)
            where T : Obj3DContainer
        {
            if (!condition)
                return;

            if (this is T)
                set(this);

            if (recursive)
                foreach (T o in ComponentsRecursive.OfType<T>().ToList())
                    set(o);
        }

        /// <summary>
        /// Adds a deep copy of each component of original as an owned component.
        /// </summary>
        protected void CopyComponentsDeep(Obj3DContainer original)
        {
            foreach (Obj3D component in original.Components)
                AddComponent(component.CopyDeep());
        }

        protected void ResetComponentsToDefaultLocation()
        {
            foreach (Obj3D component in Components)
                component.ResetDefaultLocation();
        }

        /// <summary>
        /// The components (or this object alone, if it has none) plus their instances, see
        /// Topology.GetWithInstances. A plain container is wrapped in a temporary Obj3D.
        /// </summary>
        public Obj3DContainer GetWithInstances()
        {
            return Operations.Topology.GetWithInstances(this as Obj3D ?? new Obj3D { Components = Components });
        }
        #endregion

        #region Shapes and counts
        /// <summary>
        /// The shapes of all components, recursively.
        /// </summary>
        protected virtual IEnumerable<TopoDS_Shape> EnumerateShapes()
        {
            foreach (Obj3D component in Components)
                foreach (TopoDS_Shape shape in component.EnumerateShapes())
                    yield return shape;
        }

        /// <summary>
        /// A compound of all shapes of the tree (on an Obj3D including its own shape).
        /// </summary>
        public TopoDS_Compound CompoundShape()
        {
            TopoDS_Compound compound = new TopoDS_Compound();
            BRep_Builder builder = new BRep_Builder();
            builder.MakeCompound(ref compound);

            // The builder adds through a TopoDS_Shape reference; compound is the same object.
            TopoDS_Shape compoundShape = compound;
            foreach (TopoDS_Shape shape in EnumerateShapes())
                builder.Add(ref compoundShape, shape);

            return compound;
        }

        /// <summary>
        /// Diagonal of the bounding box of all shapes of the tree; 0 when there is none.
        /// </summary>
        public double GetBoundingBoxExtent()
        {
            Bnd_Box box = new Bnd_Box();
            foreach (TopoDS_Shape shape in EnumerateShapes())
                BRepBndLib.BRepBndLib.Add(shape, ref box, true);

            return box.IsVoid() ? 0.0 : Math.Sqrt(box.SquareExtent());
        }

        public virtual int AisObjectCount => Components.Sum(c => c.AisObjectCount);

        public virtual int ShapeCount => Components.Sum(c => c.ShapeCount);

        /// <summary>
        /// Rotation axis of the geometry; none by default.
        /// </summary>
        protected virtual gp_Ax1 RotationAxisOfThis()
        {
            return null;
        }
        #endregion

        #region State: Visibility
        /// <summary>
        /// Own visibility flag (default true). Changing it does not draw.
        /// </summary>
        public bool Visible { get; private set; } = true;

        /// <summary>
        /// Sets the visibility of this object and, if recursive, of all descendants. Callers draw
        /// or erase afterwards.
        /// </summary>
        public void SetVisible(bool visible, bool recursive)
        {
            TreeExecuteSet<Obj3DContainer>(o => o.SetVisibleOfThis(visible, false), true, recursive);
        }

        protected virtual void SetVisibleOfThis(bool visible, bool performNow)
        {
            Visible = visible;
        }

        /// <summary>
        /// Visible on this object and on every ancestor.
        /// </summary>
        public bool IsPathVisible => Visible && GetParentsRecursive().All(p => p.Visible);

        /// <summary>
        /// Visible or Invisible if the whole subtree agrees, otherwise MixedVisibility.
        /// </summary>
        public VisibilityState GetVisibilityState()
        {
            bool anyHidden = !Visible || ComponentsRecursive.Any(c => !c.Visible);
            bool anyShown = Visible || ComponentsRecursive.Any(c => c.Visible);

            if (anyShown && anyHidden)
                return VisibilityState.MixedVisibility;

            return anyShown ? VisibilityState.Visible : VisibilityState.Invisible;
        }

        /// <summary>
        /// True if any component reports visible geometry.
        /// </summary>
        public virtual bool IsAnyGeometryVisible()
        {
            return Components.Any(c => c.IsAnyGeometryVisible());
        }

        /// <summary>
        /// Erases this object and all descendants from the viewer.
        /// </summary>
        public void Erase()
        {
            TreeExecuteSet<Obj3DContainer>(o => o.EraseThis(), true, true);
        }

        protected virtual void EraseThis()
        {
        }
        #endregion

        #region State: Active, Selected, Highlighted, Error
        /// <summary>
        /// Inactive objects are drawn in the default material and the inactive colour and are not
        /// exported.
        /// </summary>
        public bool IsActive { get; private set; } = true;

        public virtual void SetActive(bool active, bool recursive)
        {
            IsActive = active;

            if (recursive)
                foreach (Obj3D component in Components)
                    component.SetActive(active, true);
        }

        public bool Selected { get; private set; }

        public virtual void SetSelected(bool select, bool recursive)
        {
            Selected = select;

            if (recursive)
                foreach (Obj3D component in Components)
                    component.SetSelected(select, true);
        }

        public bool Highlighted { get; private set; }

        public virtual void SetHighlighted(bool highlight, bool recursive)
        {
            Highlighted = highlight;

            if (recursive)
                foreach (Obj3D component in Components)
                    component.SetHighlighted(highlight, true);
        }

        /// <summary>
        /// Brought up to date on every read.
        /// </summary>
        public ErrorState ErrorState
        {
            get
            {
                UpdateErrorStateOfThis();
                return errorState;
            }
            protected set { errorState = value; }
        }

        /// <summary>
        /// Propagated if any component is in error, otherwise NoError.
        /// </summary>
        protected virtual void UpdateErrorStateOfThis()
        {
            errorState = Components.Any(c => c.ErrorState != ErrorState.NoError) ? ErrorState.Propagated : ErrorState.NoError;
        }

        /// <summary>
        /// False for objects shown without a mesh (INonTriangulated), whose display mode is fixed.
        /// </summary>
        public bool IsDisplayModeChangeable()
        {
            return !(this is INonTriangulated);
        }
        #endregion

        #region Display Properties
        public Quantity_Color GetColor()
        {
            return GetColorOfThis();
        }

        public void SetColor(Quantity_Color c)
        {
            SetColor(c, true);
        }

        /// <summary>
        /// null removes the colour.
        /// </summary>
        public void SetColor(Quantity_Color c, bool recursive)
        {
            TreeExecuteSet<Obj3DContainer>(o => o.SetColorOfThis(c), true, recursive);
        }

        protected virtual Quantity_Color GetColorOfThis()
        {
            return null;
        }

        protected virtual void SetColorOfThis(Quantity_Color c)
        {
        }

        public double GetTransparency()
        {
            return GetTransparencyOfThis();
        }

        public void SetTransparency(double t, bool recursive)
        {
            TreeExecuteSet<Obj3DContainer>(o => o.SetTransparencyOfThis((float)t), true, recursive);
        }

        protected virtual float GetTransparencyOfThis()
        {
            return 0;
        }

        protected virtual void SetTransparencyOfThis(float t)
        {
        }

        public DisplayMode GetDisplayMode()
        {
            return GetDisplayModeOfThis();
        }

        public void SetDisplayMode(DisplayMode d)
        {
            SetDisplayMode(d, true);
        }

        public void SetDisplayMode(DisplayMode d, bool recursive)
        {
            TreeExecuteSet<Obj3DContainer>(o => o.SetDisplayModeOfThis(d), true, recursive);
        }

        protected virtual DisplayMode GetDisplayModeOfThis()
        {
            return DisplayMode.Undefined;
        }

        protected virtual void SetDisplayModeOfThis(DisplayMode d)
        {
        }

        public NameOfMaterial GetMaterial()
        {
            return GetMaterialOfThis();
        }

        public void SetMaterial(NameOfMaterial m)
        {
            SetMaterial(m, true);
        }

        public void SetMaterial(NameOfMaterial m, bool recursive)
        {
            TreeExecuteSet<Obj3DContainer>(o => o.SetMaterialOfThis(m), true, recursive);
        }

        protected virtual NameOfMaterial GetMaterialOfThis()
        {
            return NameOfMaterial.DEFAULT;
        }

        protected virtual void SetMaterialOfThis(NameOfMaterial m)
        {
        }

        /// <summary>
        /// Point width of this object and all descendants.
        /// </summary>
        public void SetPointWidth(double width)
        {
            TreeExecuteSet<Obj3DContainer>(o => o.SetPointWidthOfThis(width), true, true);
        }

        /// <summary>
        /// Curve width of this object and all descendants.
        /// </summary>
        public void SetCurveWidth(double width)
        {
            TreeExecuteSet<Obj3DContainer>(o => o.SetCurveWidthOfThis(width), true, true);
        }

        /// <summary>
        /// Number of u and v iso lines of this object and all descendants.
        /// </summary>
        public void SetIsoLineCount(int isoLineCount)
        {
            TreeExecuteSet<Obj3DContainer>(o => o.SetIsoLineCountOfThis(isoLineCount), true, true);
        }

        protected virtual void SetPointWidthOfThis(double width)
        {
        }

        protected virtual void SetCurveWidthOfThis(double width)
        {
        }

        protected virtual void SetIsoLineCountOfThis(int isoLineCount)
        {
        }
        #endregion

        #region Colour conversion
        /// <summary>
        /// 0..255 channels to an RGB colour, e.g. 128 becomes about 0.502.
        /// </summary>
        public static Quantity_Color RgbToColor(int r, int g, int b)
        {
            return new Quantity_Color(r / 255.0, g / 255.0, b / 255.0, Quantity_TypeOfColor.Quantity_TOC_RGB);
        }

        /// <summary>
        /// Inverse of RgbToColor; the channels are rounded to 0..255.
        /// </summary>
        public static void ColorToRgb(Quantity_Color c, out int r, out int g, out int b)
        {
            r = (int)Math.Round(c.Red() * 255.0);
            g = (int)Math.Round(c.Green() * 255.0);
            b = (int)Math.Round(c.Blue() * 255.0);
        }
        #endregion
    }
}
