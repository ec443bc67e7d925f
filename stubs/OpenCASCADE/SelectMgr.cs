// Stand-in for OpenCASCADE's SelectMgr package (.NET binding): owners and the selector hand back what
// the last AIS_InteractiveContext.MoveTo detected (see AIS.cs); nothing else is computed here.
using System.Collections.Generic;
using AIS;
using gp;
using Standard;

namespace SelectMgr
{
    public partial class SelectMgr_EntityOwner : Standard_Transient
    {
        internal readonly AIS_InteractiveObject StandIn_Object;
        public SelectMgr_EntityOwner() { }
        internal SelectMgr_EntityOwner(AIS_InteractiveObject obj) => StandIn_Object = obj;
    }

    public partial class SelectMgr_SelectionManager : Standard_Transient
    {
        readonly SelectMgr_ViewerSelector selector = new SelectMgr_ViewerSelector();
        public SelectMgr_ViewerSelector Selector() => selector;
    }

    public partial class SelectMgr_ViewerSelector : Standard_Transient
    {
        internal readonly List<gp_Pnt> StandIn_Picked = new List<gp_Pnt>();
        public int NbPicked() => StandIn_Picked.Count;
        public gp_Pnt PickedPoint(int rank) => rank >= 1 && rank <= StandIn_Picked.Count ? StandIn_Picked[rank - 1] : new gp_Pnt();
    }
}
