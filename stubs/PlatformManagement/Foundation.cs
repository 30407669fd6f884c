// Stand-in for the maker's torneTec.PlatformManagement.Foundation (+ .PlatformNodes, .PlatformNodes.Filters, .Utils),
// Platform Management's base implementations (not served by any registry): only what CoreAdapter calls.
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformManagement.Foundation
{
    // The data a platform is registered with.
    public class PlatformRegisterInfo : IPlatformRegisterInfo
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public virtual string PlatformType { get; set; }

        public string SerialNumber { get; set; }

        public string BoardName { get; set; }

        public string AliasName { get; set; }

        public string IPAddress { get; set; }

        public virtual InterfaceConnectionType ConnectionType { get; set; }

        public virtual int PortAddress
        {
            get { return 0; }
        }
    }
}

namespace torneTec.PlatformManagement.Foundation.PlatformNodes
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    // A context menu item of a platform node; its command id, text, image and enabled state are computed by the
    // functions the platform sets, and invoking it runs InvokeMenuHandler.
    public class PlatformMenuItem<T> : IPlatformMenuItem
    {
        private Func<PlatformMenuItem<T>, int> m_CommandId;
        private Func<PlatformMenuItem<T>, string> m_DisplayText;
        private Func<PlatformMenuItem<T>, Image> m_MenuImage;
        private Func<PlatformMenuItem<T>, bool> m_Enabled;

        public PlatformMenuItem(T item)
        {
            this.Item = item;
            this.SubItems = new List<PlatformMenuItem<T>>();
        }

        public T Item { get; }

        public List<PlatformMenuItem<T>> SubItems { get; }

        IEnumerable<IPlatformMenuItem> IPlatformMenuItem.SubItems
        {
            get { return this.SubItems; }
        }

        public Func<PlatformMenuItem<T>, object, object> InvokeMenuHandler { get; set; }

        public int CommandId
        {
            get { return this.m_CommandId != null ? this.m_CommandId(this) : 0; }
        }

        public string DisplayText
        {
            get { return this.m_DisplayText != null ? this.m_DisplayText(this) : null; }
        }

        public Image MenuImage
        {
            get { return this.m_MenuImage != null ? this.m_MenuImage(this) : null; }
        }

        public bool Enabled
        {
            get { return this.m_Enabled != null && this.m_Enabled(this); }
        }

        public void SetCommandId(Func<PlatformMenuItem<T>, int> commandId)
        {
            this.m_CommandId = commandId;
        }

        public void SetDisplayText(Func<PlatformMenuItem<T>, string> displayText)
        {
            this.m_DisplayText = displayText;
        }

        public void SetMenuImage(Func<PlatformMenuItem<T>, Image> menuImage)
        {
            this.m_MenuImage = menuImage;
        }

        public void SetEnabled(Func<PlatformMenuItem<T>, bool> enabled)
        {
            this.m_Enabled = enabled;
        }

        public object Invoke(object parameter)
        {
            return this.InvokeMenuHandler != null ? this.InvokeMenuHandler(this, parameter) : null;
        }
    }
}

namespace torneTec.PlatformManagement.Foundation.PlatformNodes.Filters
{
    // Selects the nodes a tree search returns.
    public delegate bool NodeFilter<in T>(T node);
}

namespace torneTec.PlatformManagement.Foundation.Utils
{
    // Indices of the platform tree icons in the host's icon list.
    public enum TreeIcons
    {
        TREE_ICON_SWITCHBOARD = 0,
        TREE_ICON_SCALEXIO = 1
    }

    // Indices of the state overlays of a platform tree node.
    public enum TreeStateIndicators
    {
        TREE_OVERLAY_RUNNING = 14,
        TREE_OVERLAY_STOPPED = 15,
        TREE_OVERLAY_UNLOADED = 16
    }
}
