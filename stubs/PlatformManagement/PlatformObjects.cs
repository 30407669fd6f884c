// Stand-in for the maker's torneTec.PlatformManagement.PlatformObjects (+ .DownloadManager), Platform Management's
// platform base class and helper objects (not served by any registry): only what CoreAdapter calls.
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Categorization;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;
using Wrapper = torneTec.Common.MessageHandler.MessageWrapper.MessageWrapper;

namespace torneTec.PlatformManagement.PlatformObjects
{
    // Base of every platform object: keeps the host's feature manager and the message wrapper that Create makes for
    // the platform's module numbers; Dispose releases the wrapper.
    public abstract class BasePlatform : IDisposable
    {
        protected bool disposed;

        protected string m_PlatformName;

        public bool Disposed
        {
            get { return this.disposed; }
        }

        protected object SyncRoot { get; } = new object();

        protected IFeatureManager FeatureManager { get; private set; }

        protected Wrapper MessageWrapper { get; private set; }

        public virtual bool Create(object featureManager, object configuration)
        {
            this.FeatureManager = featureManager as IFeatureManager;
            this.MessageWrapper = new Wrapper(
                PlatformManagementConstants.s_PlatformManagement, this.GetSubModuleNumber(), PlatformManagementConstants.GetComponentName());
            return true;
        }

        protected abstract int GetSubModuleNumber();

        public abstract string PoName { get; set; }

        public abstract string PoDisplayName { get; set; }

        public virtual string PoExperimentName
        {
            get { return this.PoName; }
            set { }
        }

        public abstract object PoInternalInterfaces { get; }

        public abstract PlatformType ProvidedPlatformType { get; }

        public virtual PlatformType PlatformType
        {
            get { return this.ProvidedPlatformType; }
        }

        public virtual string PlatformName
        {
            get { return this.PoName; }
        }

        public virtual IPlatformRegistrationInfo RegistrationInfo
        {
            get { return null; }
        }

        public virtual IPlatformTree PlatformTree
        {
            get { return null; }
        }

        public virtual ChildNodesSort<IPlatformNode> ChildNodesSorter
        {
            get { return null; }
        }

        public virtual bool RefreshPlatformTree()
        {
            return false;
        }

        public abstract object[] ProvideWizardPages(WizardPurpose purpose, int commandID);

        public abstract bool AddProperty(PlatformProperty propertyType, object property);

        public abstract bool GetProperty(PlatformProperty propertyType, out object property);

        public abstract bool SetProperty(PlatformProperty propertyType, object property);

        public abstract bool RemoveProperty(PlatformProperty propertyType);

        public abstract bool Serialize(object stream);

        public abstract bool Deserialize(object stream);

        public abstract event EventHandler<EventArgs> OnRecreate;

        public abstract event EventHandler<EventArgs> OnUpdate;

        public abstract event EventHandler<UpdatePlatformEventArgs> OnUpdateNode;

        public event EventHandler<PlatformDirtyEventArgs> OnPlatformDirty;

        public event EventHandler<PlatformTreeEventArgs> OnCreatePlatformTree;

        public event EventHandler<PlatformTreeEventArgs> OnRemovePlatformTree;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing && this.MessageWrapper != null)
            {
                this.MessageWrapper.Dispose();
                this.MessageWrapper = null;
            }

            this.disposed = true;
        }
    }

    // The real-time applications loaded on a platform.
    public class RealTimeApplications : IRealTimeApplications
    {
        public RealTimeApplications()
        {
            this.RTApplications = new List<IRealTimeApplication>();
        }

        public List<IRealTimeApplication> RTApplications { get; }

        public int Count
        {
            get { return this.RTApplications.Count; }
        }

        public IEnumerator<IRealTimeApplication> GetEnumerator()
        {
            return this.RTApplications.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class AssignmentInfo : IAssignmentInfo
    {
        public AssignmentInfo(AssignmentMode mode, IPlatformRegisterInfo registerInfo)
        {
            this.Mode = mode;
            this.RegisterInfo = registerInfo;
        }

        public AssignmentMode Mode { get; }

        public IPlatformRegisterInfo RegisterInfo { get; }
    }
}

namespace torneTec.PlatformManagement.PlatformObjects.DownloadManager
{
    using torneTec.HostCoreServer.DownloadManagement;

    // Steers one download: "AutoStart" is answered from the load options (Restart), every other question by the
    // platform's own steerer.
    public class DownloadSteerer : ISteerer
    {
        private readonly ISteerer m_Platform;

        public DownloadSteerer(LoadOption options, Wrapper messageWrapper, ISteerer platform)
        {
            this.Options = options;
            this.m_Platform = platform;
        }

        public LoadOption Options { get; }

        public IMessageTopologyComparer MessageTopologyComparer { get; set; }

        public object Query(string name, params object[] args)
        {
            if (name == "AutoStart")
            {
                return this.Options.HasFlag(LoadOption.Restart);
            }

            return this.m_Platform != null ? this.m_Platform.Query(name, args) : null;
        }
    }

    public class RealTimeApplicationPart : IRealTimeApplicationPart
    {
        public RealTimeApplicationPart(ulong id, string name)
        {
            this.ID = id;
            this.Name = name;
        }

        public ulong ID { get; }

        public string Name { get; }
    }

    // The parts of a real-time application, read anew from the application on each access.
    public class RealTimeApplicationParts : IRealTimeApplicationParts
    {
        private readonly Func<IEnumerable<IRealTimeApplicationPart>> m_Parts;

        public RealTimeApplicationParts(Func<IEnumerable<IRealTimeApplicationPart>> parts)
        {
            this.m_Parts = parts;
        }

        public int Count
        {
            get { return new List<IRealTimeApplicationPart>(this.m_Parts()).Count; }
        }

        public IEnumerator<IRealTimeApplicationPart> GetEnumerator()
        {
            return this.m_Parts().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
