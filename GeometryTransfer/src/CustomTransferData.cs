/*
 * Registers a TransferData data entity that subclasses DesignModeler's TransferData and adds only
 * a pass-through constructor.
 */
using Ansys.Core.DataModel;
using Ansys.Core.DataModel.DataObjects;

namespace GeometryTransfer
{
    [DataEntity("TransferData")]
    public class CustomTransferData : Ansys.DesignModeler.Core.DataModel.TransferData
    {
        public CustomTransferData(string name, DataObjectContainer container) : base(name, container)
        {

        }
    }

}
