// Stand-in for OpenCASCADE's Transfer package (.NET binding): the finder process maps each shape a
// writer transferred to the exchange entities made for it, and finds them again for a shape mapper.
using System;
using System.Collections.Generic;
using System.Linq;
using Standard;
using TopoDS;
using TransferBRep;

namespace Transfer
{
    public partial class Transfer_FinderProcess : Standard_Transient
    {
        readonly List<Tuple<TopoDS_Shape, Standard_Transient>> bound = new List<Tuple<TopoDS_Shape, Standard_Transient>>();

        /// <summary>Records the entity made for the shape.</summary>
        internal void StandIn_Bind(TopoDS_Shape shape, Standard_Transient entity) => bound.Add(Tuple.Create(shape, entity));

        /// <summary>Each name the recorded entities carry, with the shape it belongs to.</summary>
        internal IEnumerable<Tuple<TopoDS_Shape, string>> StandIn_Names() =>
            bound.SelectMany(b => b.Item2.StandIn_Names().Select(n => Tuple.Create(b.Item1, n)));

        /// <summary>Finds the entity of that type made for the mapper's shape and fills the result handle with it.</summary>
        public bool FindTypedTransient(TransferBRep_ShapeMapper mapper, Standard_Type type, Standard_Transient result)
        {
            var found = bound.FirstOrDefault(b => mapper != null && b.Item1.IsSame(mapper.Shape) && b.Item2.IsKind(type));
            if (found == null || result == null) return false;
            result.StandIn_Held = found.Item2;
            return true;
        }
    }
}
