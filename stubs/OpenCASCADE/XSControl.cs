// Stand-in for OpenCASCADE's XSControl package (.NET binding): a work session with its transfer writer.
using Standard;
using Transfer;

namespace XSControl
{
    public partial class XSControl_WorkSession : Standard_Transient
    {
        readonly XSControl_TransferWriter writer = new XSControl_TransferWriter();
        public XSControl_TransferWriter TransferWriter() => writer;
        public void ComputeGraph(bool enforce = false) { }
    }

    public partial class XSControl_TransferWriter : Standard_Transient
    {
        readonly Transfer_FinderProcess fp = new Transfer_FinderProcess();
        public Transfer_FinderProcess FinderProcess() => fp;
    }
}
