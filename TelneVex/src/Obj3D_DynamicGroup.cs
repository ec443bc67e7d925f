using System.Collections.Generic;

namespace TelneVex
{
    /// <summary>
    /// Category group that the object manager maintains (Points, Curves, Surfaces, Solid faces,
    /// Solids). Its members are registered objects that are listed without being parented.
    /// </summary>
    public class Obj3D_DynamicGroup : Obj3D
    {
        private List<Obj3D> members = new List<Obj3D>();
        private bool onlyVisible;

        public Obj3D_DynamicGroup()
        {
            base.Components = members;
        }

        /// <summary>
        /// When set, the group shows only its visible members.
        /// </summary>
        public bool OnlyVisible
        {
            get { return onlyVisible; }
            set
            {
                onlyVisible = value;
                UpdateShownComponents();
            }
        }

        /// <summary>
        /// All members, also the invisible ones, as a live list. Reassigning it registers the
        /// changed list: the components the group shows are then updated.
        /// </summary>
        public new List<Obj3D> Components
        {
            get { return members; }
            set
            {
                members = value;
                UpdateShownComponents();
            }
        }

        private void UpdateShownComponents()
        {
            base.Components = onlyVisible ? members.FindAll(o => o.Visible) : members;
        }
    }
}
