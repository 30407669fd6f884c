/*
 * Describes a SCALEXIO platform for registration: it extends PlatformRegisterInfo with a fixed
 * Ethernet connection and port 0, and reports its platform type as SCALEXIO both as a string and
 * as an enum value. It also satisfies IPlatformObject, the platform-object events interface and
 * IDisposable with inert implementations. Create and VerifyConfiguration always succeed, name
 * setters discard their values, event accessors drop handlers, and Dispose does nothing. The
 * object can therefore be passed wherever a platform object is expected while carrying only its
 * registration data.
 */
using System.Runtime.InteropServices;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.Foundation;

namespace torneTec.PlatformManagement.CoreAdapter.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmSCALEXIORegisterInfo))]
    public class SCALEXIOPlatformRegisterInfo : PlatformRegisterInfo, IPmSCALEXIORegisterInfo,
        IPlatformObject, IPlaformObjectEvents, System.IDisposable
    {
        #region --- Constructors ---

        public SCALEXIOPlatformRegisterInfo()
            : base()
        {
            // Writes through the base setter; the ConnectionType override below returns Ethernet
            // regardless of what the base stores.
            ConnectionType = InterfaceConnectionType.Ethernet;
        }

        #endregion

        #region --- PlatformRegisterInfo overrides ---------------------
        public override string PlatformType
        {
            get
            {
                // Enum ToString yields the member name, so this reports "SCALEXIO".
                return torneTec.PlatformManagement.Automation.PlatformType.SCALEXIO.ToString();
            }
        }
        #endregion

        #region --- IPmSCALEXIORegisterInfo interface members ------------------------

        string IPmSCALEXIORegisterInfo.NetClient
        {
            // A null IPAddress is reported as an empty string; the setter stores the value
            // unchanged, including null, so a later read turns null back into an empty string.
            get { return (IPAddress == null) ? string.Empty : IPAddress; }
            set { IPAddress = value; }
        }

        torneTec.PlatformManagement.Automation.PlatformType IPmSCALEXIORegisterInfo.Type
        {
            // Routes through the explicit IPlatformObject implementation, so both interfaces
            // report the same SCALEXIO value from one place.
            get { return ((IPlatformObject)this).ProvidedPlatformType; }
        }

        #endregion

        #region --- IPlatformInterfacData ---------------------------

        public override InterfaceConnectionType ConnectionType
        {
            get { return InterfaceConnectionType.Ethernet; }
        }

        /// <summary>
        /// Fixed at 0 regardless of any value the base class holds.
        /// </summary>
        public override int PortAddress
        {
            get { return 0; }
        }

        #endregion

        #region --- IPlatformObject interface members ---

        bool IPlatformObject.Create(object featureManager, object configuration)
        {
            return true;
        }

        bool IPlatformObject.PoActive
        {
            get { return true; }
            // Assignments are accepted and discarded; the getter always reports true.
            set { }
        }

        string IPlatformObject.PoDisplayName
        {
            get { return string.Empty; }
            set { }
        }

        string IPlatformObject.PoExperimentName
        {
            get { return string.Empty; }
            set { }
        }

        object IPlatformObject.PoInternalInterfaces
        {
            // The object serves as its own internal-interfaces object.
            get { return this; }
        }
        string IPlatformObject.PoName
        {
            get { return string.Empty; }
            set { }
        }

        object[] IPlatformObject.ProvideWizardPages(WizardPurpose purpose, int commandID)
        {
            // No wizard pages for any purpose or command; callers receive null rather than an
            // empty array.
            return null;
        }

        torneTec.PlatformManagement.Automation.PlatformType IPlatformObject.ProvidedPlatformType
        {
            get { return torneTec.PlatformManagement.Automation.PlatformType.SCALEXIO; }
        }

        ErrorStates IPlatformObject.VerifyConfiguration()
        {
            return ErrorStates.NoError;
        }

        event System.EventHandler<PlatformDirtyEventArgs> IPlaformObjectEvents.OnPlatformDirty
        {
            // Handlers are neither stored nor raised, so subscribing to any of these events has no
            // effect.
            add { }
            remove { }
        }

        event System.EventHandler<System.EventArgs> IPlaformObjectEvents.OnRecreate
        {
            add { }
            remove { }
        }

        event System.EventHandler<System.EventArgs> IPlaformObjectEvents.OnUpdate
        {
            add { }
            remove { }
        }

        event System.EventHandler<UpdatePlatformEventArgs> IPlaformObjectEvents.OnUpdateNode
        {
            add { }
            remove { }
        }

        event System.EventHandler<PlatformTreeEventArgs> IPlaformObjectEvents.OnCreatePlatformTree
        {
            add { }
            remove { }
        }

        event System.EventHandler<PlatformTreeEventArgs> IPlaformObjectEvents.OnRemovePlatformTree
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Nothing to release; the object holds no resources of its own.
        /// </summary>
        void System.IDisposable.Dispose()
        {
        }
        #endregion
    }
}
