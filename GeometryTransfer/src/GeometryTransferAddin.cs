/*
 * Add-in entry class deriving from AddinBase; its Load and Unload overrides are empty, so loading
 * or unloading runs none of its own code.
 */
using Ansys.Addins.Infrastructure;
using Ansys.Addins.Infrastructure.StaticHelpers;
using Ansys.Core.Addins;
using Ansys.Core.Commands;
using Ansys.Core.DataModel;
using Ansys.Core.DataModel.DataObjects;

namespace GeometryTransfer
{
    public class GeometryTransferAddin : Ansys.Core.Addins.AddinBase
    {
        public override void Load(AddinLoadContext context)
        {

        }

        public override void Unload(AddinUnloadContext context)
        {

        }
    }
}
