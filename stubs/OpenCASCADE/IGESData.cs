// Stand-in for OpenCASCADE's IGESData package (.NET binding): entities and the model keep what is added to them;
// an entity carries the names of its name properties.
using System.Collections.Generic;
using System.Linq;
using Standard;

namespace IGESData
{
    public partial class IGESData_IGESEntity : Standard_Transient
    {
        internal readonly List<IGESData_IGESEntity> Properties = new List<IGESData_IGESEntity>();
        public static Standard_Type TypeOf() => Standard_Type.Of<IGESData_IGESEntity>();
        public static IGESData_IGESEntity DownCast(Standard_Transient t) => t?.StandIn_As<IGESData_IGESEntity>();
        public void AddProperty(IGESData_IGESEntity entity) => Properties.Add(entity);
        internal override IEnumerable<string> StandIn_Names() => Properties.SelectMany(p => p.StandIn_Names());
    }

    public partial class IGESData_IGESModel : Standard_Transient
    {
        internal readonly List<IGESData_IGESEntity> Entities = new List<IGESData_IGESEntity>();
        public void AddEntity(IGESData_IGESEntity entity) => Entities.Add(entity);
    }
}
