/*
 * Turns a message report into plain text, grouped by severity level.
 */
using System.Text;


namespace TelneVex.Operations
{
    internal class ReportHandler
    {
        static public string ConvertReportToString(Message.Message_Report r)
        {
            var sb = new StringBuilder();
            // Levels 0 through 4 are visited in enum order. Each level that has alerts gets a
            // header with its name, followed by one message key per line.
            for(int i = 0; i < 5; i++)
            {
                var alerts = r.GetAlerts((Message.Message_Gravity)i);
                if(alerts.Size() > 0)
                {
                    sb.AppendLine(((Message.Message_Gravity)i).ToString() + ":");
                    var it = new Message.Message_ListOfAlert_Iterator(alerts);
                    while(it.More())
                    {
                        sb.AppendLine(it.Value().GetMessageKey());
                        it.Next();
                    }
                }
            }
            return sb.ToString();
        }
    }
}
