// Stand-in for OpenCASCADE's Message package (.NET binding): messenger, printers and alert
// reports. Real: messages sent go to the printers (standard output or a file); reports hold the
// alerts added to them.
using System;
using System.Collections.Generic;
using System.IO;
using Standard;
using TColStd;

namespace Message
{
    public enum Message_Gravity { Message_Trace, Message_Info, Message_Warning, Message_Alarm, Message_Fail }

    public static partial class Message
    {
        static readonly Message_Messenger defaultMessenger = new Message_Messenger(new Message_PrinterOStream());
        public static Message_Messenger DefaultMessenger() => defaultMessenger;
    }

    public abstract partial class Message_Printer : Standard_Transient
    {
        public abstract void Send(string message, Message_Gravity gravity, bool putEndl);
    }

    /// <summary>Writes messages to standard output, or appends them to a file.</summary>
    public partial class Message_PrinterOStream : Message_Printer
    {
        readonly string path;
        public Message_PrinterOStream() { }
        public Message_PrinterOStream(string fileName, bool doAppend)
        {
            path = fileName;
            if (!doAppend) File.WriteAllText(path, "");
        }
        /// <summary>
        /// Gravity is ignored, so every message is written, whereas OCCT printers drop messages
        /// below their trace level.
        /// </summary>
        public override void Send(string message, Message_Gravity gravity, bool putEndl)
        {
            string text = message + (putEndl ? Environment.NewLine : "");
            if (path == null) Console.Out.Write(text); else File.AppendAllText(path, text);
        }
    }

    public partial class Message_SequenceOfPrinters : StandIn_Sequence<Message_Printer>
    {
        public Message_SequenceOfPrinters() { }
    }

    public partial class Message_Messenger : Standard_Transient
    {
        readonly Message_SequenceOfPrinters printers = new Message_SequenceOfPrinters();
        public Message_Messenger() { }
        public Message_Messenger(Message_Printer printer) { printers.Append(printer); }
        public Message_SequenceOfPrinters Printers() => printers;
        public Message_SequenceOfPrinters ChangePrinters() => printers;
        /// <summary>False if the printer is already there.</summary>
        public bool AddPrinter(Message_Printer printer)
        {
            if (printers.Items.Contains(printer)) return false;
            printers.Append(printer); return true;
        }
        public bool RemovePrinter(Message_Printer printer) => printers.Items.Remove(printer);
        public void Send(string message, Message_Gravity gravity = Message_Gravity.Message_Warning, bool putEndl = true)
        {
            foreach (var p in printers) p.Send(message, gravity, putEndl);
        }
    }

    /// <summary>Base of alerts; the message key is the alert's type name, as in OCCT.</summary>
    public partial class Message_Alert : Standard_Transient
    {
        public Message_Alert() { }
        public virtual string GetMessageKey() => DynamicType().Name();
    }

    public partial class Message_ListOfAlert : Standard_Transient
    {
        internal readonly List<Message_Alert> Items = new List<Message_Alert>();
        public Message_ListOfAlert() { }
        public int Size() => Items.Count;
        public int Extent() => Items.Count;
        public bool IsEmpty() => Items.Count == 0;
        public void Append(Message_Alert a) => Items.Add(a);
    }

    public partial class Message_ListOfAlert_Iterator : Standard_Transient
    {
        readonly List<Message_Alert> items; int i;
        public Message_ListOfAlert_Iterator(Message_ListOfAlert list) { items = list.Items; }
        public bool More() => i < items.Count;
        public void Next() => i++;
        public Message_Alert Value() => items[i];
    }

    /// <summary>Alerts collected per gravity.</summary>
    public partial class Message_Report : Standard_Transient
    {
        readonly Dictionary<Message_Gravity, Message_ListOfAlert> alerts = new Dictionary<Message_Gravity, Message_ListOfAlert>();
        public Message_Report() { }
        /// <summary>
        /// Every alert is appended here, whereas OCCT's AddAlert first tries to merge the alert
        /// into an earlier alert of the same type in that gravity's list and does not add it if the
        /// merge succeeds.
        /// </summary>
        public void AddAlert(Message_Gravity gravity, Message_Alert alert) => GetAlerts(gravity).Append(alert);
        public Message_ListOfAlert GetAlerts(Message_Gravity gravity)
        {
            if (!alerts.TryGetValue(gravity, out var list)) alerts[gravity] = list = new Message_ListOfAlert();
            return list;
        }
        public bool HasAlert(Message_Gravity gravity) => alerts.TryGetValue(gravity, out var l) && l.Size() > 0;
        public void Clear() => alerts.Clear();
        public void Clear(Message_Gravity gravity) => alerts.Remove(gravity);
    }
}
