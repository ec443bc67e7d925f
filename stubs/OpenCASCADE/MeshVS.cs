// Stand-in for OpenCASCADE's MeshVS package (.NET binding): nothing is drawn; the mesh object keeps
// its data source, builders, drawer settings and selection method.
using System.Collections.Generic;
using AIS;
using Graphic3d;
using Quantity;
using Standard;

namespace MeshVS
{
    public enum MeshVS_EntityType
    {
        MeshVS_ET_NONE = 0x00, MeshVS_ET_Node = 0x01, MeshVS_ET_0D = 0x02, MeshVS_ET_Link = 0x04, MeshVS_ET_Face = 0x08,
        MeshVS_ET_Volume = 0x10, MeshVS_ET_Element = MeshVS_ET_0D | MeshVS_ET_Link | MeshVS_ET_Face | MeshVS_ET_Volume,
        MeshVS_ET_All = MeshVS_ET_Element | MeshVS_ET_Node
    }

    public enum MeshVS_MeshSelectionMethod { MeshVS_MSM_PRECISE, MeshVS_MSM_NODES, MeshVS_MSM_BOX }

    public partial class MeshVS_DataSource : Standard_Transient { }

    public partial class MeshVS_Drawer : Standard_Transient
    {
        /// <summary>
        /// One map holds every value type, so reusing a key across SetDouble and SetBoolean keeps
        /// only the last value; OCCT keeps a separate map per value type.
        /// </summary>
        internal readonly Dictionary<int, object> Values = new Dictionary<int, object>();
        public void SetBoolean(int key, bool value) => Values[key] = value;
        public void SetColor(int key, Quantity_Color value) => Values[key] = value;
        public void SetDouble(int key, double value) => Values[key] = value;
        public void SetMaterial(int key, Graphic3d_MaterialAspect value) => Values[key] = value;
    }

    public partial class MeshVS_MeshPrsBuilder : Standard_Transient
    {
        internal readonly MeshVS_Mesh Parent;
        public MeshVS_MeshPrsBuilder(MeshVS_Mesh parent) { Parent = parent; }
    }

    public partial class MeshVS_Mesh : AIS_InteractiveObject
    {
        MeshVS_DataSource dataSource;
        readonly MeshVS_Drawer drawer = new MeshVS_Drawer();
        internal readonly List<MeshVS_MeshPrsBuilder> Builders = new List<MeshVS_MeshPrsBuilder>();
        internal MeshVS_MeshSelectionMethod SelectionMethod = MeshVS_MeshSelectionMethod.MeshVS_MSM_NODES;
        internal bool AutoHilight = true;

        public MeshVS_Mesh() { }
        public static MeshVS_Mesh DownCast(AIS_InteractiveObject o) => o as MeshVS_Mesh;
        public MeshVS_DataSource GetDataSource() => dataSource;
        public void SetDataSource(MeshVS_DataSource ds) => dataSource = ds;
        public MeshVS_Drawer GetDrawer() => drawer;
        /// <summary>
        /// treatAsHilighter is ignored here, whereas OCCT then uses this builder for highlighted
        /// and selected owners.
        /// </summary>
        public void AddBuilder(MeshVS_MeshPrsBuilder builder, bool treatAsHilighter = false) => Builders.Add(builder);
        public void SetMeshSelMethod(MeshVS_MeshSelectionMethod m) => SelectionMethod = m;
        public void SetAutoHilight(bool on) => AutoHilight = on;
    }
}
