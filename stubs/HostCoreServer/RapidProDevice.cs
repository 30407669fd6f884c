// Stand-in for the maker's RapidPro device behind torneTec.HostCoreServer.DeviceListProvider (not served by any
// registry): a RapidPro stack read from a device file; processor mode, access restriction, inventory, names and
// diagnosis are plain state, and the events are raised when they change.
// Device file: <RapidPro serial="" owner="" mode="" access="" [ip=""]> holding at most one item element, the inventory.
// An item element is named by its type (System, Rack, Board, PS, SC, Channel) and holds its child items; attributes:
// name, layer, slot, cpu (System: 1 = the stack has a CPU), update (1 = firmware out of date),
// diagnosis, prio2 (1 = priority 2 diagnosis possible), prio2Off (1 = priority 2 diagnosis disabled).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;

namespace torneTec.HostCoreServer.DeviceListProvider
{
    public sealed class RapidProDevice : IRpDeviceHandle
    {
        // Processor mode names of the device file (bits as RapidProAdapter decodes them); "Unreadable" = null.
        public static readonly Dictionary<string, int> Modes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "None", 0 }, { "Stop", 0x01 }, { "FlashRun", 0x04 }, { "RamRun", 0x08 }, { "ErrorFatal", 0x20 }, { "ErrorRecoverable", 0x40 },
        };

        private int? m_ProcessorMode;

        private RapidProDevice(XElement root)
        {
            this.SerialNumber = (uint?)root.Attribute("serial") ?? 0;
            this.Owner = (string)root.Attribute("owner") ?? string.Empty;
            this.m_ProcessorMode = ParseMode((string)root.Attribute("mode") ?? "Stop");
            this.AccessRestriction = ParseAccess((string)root.Attribute("access") ?? "None");
            this.LinkInfo = root.Attribute("ip") != null ? new Ipv4Info((string)root.Attribute("ip")) : null;
            XElement inventory = root.Elements().FirstOrDefault();
            this.Inventory = inventory != null ? new RapidProItem(inventory, null) : null;
        }

        public event EventHandler OnSystemInvisible;

        public event EventHandler OnProcessorModeChanged;

        public IDeviceLinkInfo LinkInfo { get; }

        public IHardwareItem Inventory { get; }

        public uint SerialNumber { get; }

        public object Owner { get; }

        public bool IsDisposed { get; private set; }

        // null: the access level cannot be read.
        public RpAccessRestriction? AccessRestriction { get; set; }

        public static RapidProDevice Load(string file)
        {
            return Parse(File.ReadAllText(file));
        }

        public static RapidProDevice Parse(string xml)
        {
            return new RapidProDevice(XElement.Parse(xml));
        }

        // A mode name, "Unreadable" (null) or a number (0x.. hex).
        public static int? ParseMode(string text)
        {
            int mode;
            if (Modes.TryGetValue(text, out mode))
            {
                return mode;
            }

            if (text.Equals("Unreadable", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return text.StartsWith("0x") ? int.Parse(text.Substring(2), NumberStyles.HexNumber) : int.Parse(text);
        }

        // None, Modify, Full or Unreadable (null).
        public static RpAccessRestriction? ParseAccess(string text)
        {
            switch (text.ToLowerInvariant())
            {
                case "none": return (RpAccessRestriction)0;
                case "modify": return RpAccessRestriction.eAccessModifyRestricted;
                case "full": return RpAccessRestriction.eAccessFullyRestricted;
                case "unreadable": return null;
                default: throw new ArgumentException("unknown access restriction " + text);
            }
        }

        public int ReadProcessorMode()
        {
            if (this.m_ProcessorMode == null)
            {
                throw new IOException("The processor mode cannot be read.");
            }

            return this.m_ProcessorMode.Value;
        }

        // Changes the processor mode (null: no longer readable) and raises OnProcessorModeChanged when it changed.
        public void SetProcessorMode(int? mode)
        {
            if (this.m_ProcessorMode != mode)
            {
                this.m_ProcessorMode = mode;
                this.OnProcessorModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public RpAccessRestriction GetAccessRestriction()
        {
            if (this.AccessRestriction == null)
            {
                throw new IOException("The access level cannot be read.");
            }

            return this.AccessRestriction.Value;
        }

        public void EnterRunMode()
        {
            this.SetProcessorMode(Modes["RamRun"]);
        }

        public void EnterIdleMode()
        {
            this.SetProcessorMode(Modes["Stop"]);
        }

        // The device is no longer seen (unplugged, switched off).
        public void Vanish()
        {
            this.OnSystemInvisible?.Invoke(this, EventArgs.Empty);
        }

        public RapidProItem Find(string name)
        {
            return this.Inventory == null ? null : ((RapidProItem)this.Inventory).Find(name);
        }

        public void Dispose()
        {
            this.IsDisposed = true;
        }
    }

    public sealed class RapidProItem : IHWDiagnosis, IDiagnosisInfo, IMountingParameters, IHWTopology
    {
        private readonly List<RapidProDiagnosticEntry> m_Entries = new List<RapidProDiagnosticEntry>();

        internal RapidProItem(XElement element, RapidProItem parent)
        {
            this.Type = element.Name.LocalName;
            this.Name = (string)element.Attribute("name") ?? this.Type;
            this.Layer = (uint?)element.Attribute("layer") ?? 0;
            this.Slot = (string)element.Attribute("slot") ?? string.Empty;
            this.HasCpu = (bool?)element.Attribute("cpu") ?? false;
            this.UpdateRequired = (bool?)element.Attribute("update") ?? false;
            this.DiagnosePossible = (bool?)element.Attribute("diagnosis") ?? false;
            this.Prio2Possible = (bool?)element.Attribute("prio2") ?? false;
            this.Prio2Disabled = (bool?)element.Attribute("prio2Off") ?? false;
            this.Parent = parent;
            this.Children = element.Elements().Select(e => (IHardwareItem)new RapidProItem(e, this)).ToList();
        }

        public event EventHandler NameChanged;

        public event EventHandler<ChildrenModifiedEventArgs> ChildrenModified;

        public event EventHandler<DiagnosisEventArgs> HWDiagnosis;

        public string Name { get; private set; }

        public string Type { get; }

        public string Slot { get; }

        public uint Layer { get; }

        public string DSNumber => null;

        public bool UpdateRequired { get; }

        public bool HasCpu { get; }

        public IHardwareItem Parent { get; }

        public IList<IHardwareItem> Children { get; }

        public IDiagnosisInfo DiagnosisInfo => this;

        public bool DiagnosePossible { get; }

        public bool Prio2Possible { get; }

        public bool Prio2Disabled { get; private set; }

        // A copy: clearing entries while the caller iterates them is allowed.
        public IEnumerable<IDiagnosticEntry> DiagnosticEntries => this.m_Entries.ToArray();

        // Set by ChangeWriteAccessTo; the mounting parameters' write state; how often each was written.
        public bool DiagnosisReadOnly { get; private set; }

        public bool MountingParametersWriteable { get; private set; }

        public int MountingParametersWritten { get; private set; }

        public int ConfigurationWritten { get; private set; }

        public RapidProItem Find(string name)
        {
            return this.Name == name ? this : this.Children.Cast<RapidProItem>().Select(c => c.Find(name)).FirstOrDefault(c => c != null);
        }

        public void Rename(string name)
        {
            if (this.Name != name)
            {
                this.Name = name;
                this.NameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void WriteConfiguration()
        {
            this.ConfigurationWritten++;
        }

        // The module reports a diagnosis (error code 1: the module shuts down).
        public RapidProDiagnosticEntry Trigger(int errorCode, string message)
        {
            if (!this.DiagnosePossible)
            {
                throw new InvalidOperationException(this.Name + " has no diagnosis.");
            }

            RapidProDiagnosticEntry entry = new RapidProDiagnosticEntry(this, errorCode, message);
            this.m_Entries.Add(entry);
            this.RaiseDiagnosis();
            return entry;
        }

        // Acknowledges the triggered entries of the module.
        public void Acknowledge()
        {
            bool changed = false;
            foreach (RapidProDiagnosticEntry entry in this.m_Entries.Where(e => e.State == DiagnosticTriggerStatus.eDiagnosticStatusTriggered))
            {
                entry.State = DiagnosticTriggerStatus.eDiagnosticStatusAcknowledged;
                changed = true;
            }

            if (changed)
            {
                this.RaiseDiagnosis();
            }
        }

        // Entries of other modules that concern this one: the children's, and the parents' shutdown errors (code 1).
        public IDictionary<IDiagnosticEntry, DiagnosisType> GetVirtualDiagnosisEntries()
        {
            Dictionary<IDiagnosticEntry, DiagnosisType> entries = new Dictionary<IDiagnosticEntry, DiagnosisType>();
            foreach (RapidProDiagnosticEntry entry in this.Below().SelectMany(c => c.m_Entries))
            {
                entries[entry] = DiagnosisType.errorFromChildCausesServiceMode;
            }

            for (RapidProItem parent = (RapidProItem)this.Parent; parent != null; parent = (RapidProItem)parent.Parent)
            {
                foreach (RapidProDiagnosticEntry entry in parent.m_Entries.Where(e => e.ErrorCode == 1))
                {
                    entries[entry] = DiagnosisType.errorExternCausesServiceMode;
                }
            }

            return entries;
        }

        // Switches priority 2 diagnosis of this module and the modules below it.
        public void SetDiagnosis(bool prio2Enabled)
        {
            if (this.Prio2Possible)
            {
                this.Prio2Disabled = !prio2Enabled;
            }

            foreach (RapidProItem child in this.Children)
            {
                child.SetDiagnosis(prio2Enabled);
            }
        }

        // A reset brings the module back: its triggered entries become acknowledged.
        public void ResetModule()
        {
            this.Acknowledge();
        }

        public void ResetAllModules()
        {
            this.ResetModule();
            foreach (RapidProItem child in this.Children)
            {
                child.ResetAllModules();
            }
        }

        // Removes an acknowledged entry from the module that holds it.
        public void ClearAcknowlegedMessage(IDiagnosticEntry entry)
        {
            RapidProItem owner = entry.Parent as RapidProItem;
            if (entry.State == DiagnosticTriggerStatus.eDiagnosticStatusAcknowledged && owner != null && owner.m_Entries.Remove((RapidProDiagnosticEntry)entry))
            {
                owner.RaiseDiagnosis();
            }
        }

        public void ChangeWriteAccessTo(bool readOnly)
        {
            this.DiagnosisReadOnly = readOnly;
        }

        public void MakeWriteable()
        {
            this.MountingParametersWriteable = true;
        }

        public void SetReadOnly()
        {
            this.MountingParametersWriteable = false;
        }

        public void WriteMountingParameters()
        {
            this.MountingParametersWritten++;
        }

        private IEnumerable<RapidProItem> Below()
        {
            return this.Children.Cast<RapidProItem>().SelectMany(c => new[] { c }.Concat(c.Below()));
        }

        private void RaiseDiagnosis()
        {
            this.HWDiagnosis?.Invoke(this, new DiagnosisEventArgs());
        }
    }

    public sealed class RapidProDiagnosticEntry : IDiagnosticEntry
    {
        internal RapidProDiagnosticEntry(RapidProItem parent, int errorCode, string message)
        {
            this.Parent = parent;
            this.ErrorCode = errorCode;
            this.Message = message;
            this.State = DiagnosticTriggerStatus.eDiagnosticStatusTriggered;
        }

        public DiagnosticTriggerStatus State { get; internal set; }

        public int ErrorCode { get; }

        public string Message { get; }

        public IHardwareItem Parent { get; }
    }
}
