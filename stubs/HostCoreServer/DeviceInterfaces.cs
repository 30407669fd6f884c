// Stand-in for the maker's torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums and .DeviceInterfacesLib (not served by any registry): only what CoreAdapter calls.

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums
{
    public enum DiagnosticTriggerStatus
    {
        eDiagnosticStatusTriggered,
        eDiagnosticStatusAcknowledged
    }

    public enum DiagnosisType
    {
        errorExternCausesServiceMode,
        errorFromChildCausesServiceMode
    }

    public enum RpAccessRestriction
    {
        eAccessModifyRestricted = 1,
        eAccessFullyRestricted = 2
    }

    public enum NodeAttribute
    {
        lTreeMenuItemIcon,
        lNodeToolTipText,
        lExpanded
    }
}

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    public interface IHWTopology
    {
        bool HasCpu { get; }
    }

    public interface IMountingParameters
    {
        void MakeWriteable();
        void SetReadOnly();
        void WriteMountingParameters();
    }

    public interface INavigatorNodes3
    {
        int GetFirstRootNode(out long plNodeId, out string pbstrNodeName);
        int GetFirstSubNode(string bstrParentNodeName, out long plNodeId, out string pbstrNodeName);
        int GetNextSubNode(string bstrParentNodeName, ref long plNodePosition, out string pbstrNodeName);
        int GetNodeText(string bstrNodeName, out string pbstrNodeText);
        int GetNodeTreeIcon(string bstrNodeName, out int plIconId);
        int GetNodeStateOverlay(string bstrNodeName, out int plStateOverlayId);
        int GetNodeAttribute(string bstrNodeName, int lNodeAttribute, out object pvaAttribute);
        int GetFirstMenuItem(string bstrNodeName, out int plMenuItemId);
        int GetNextMenuItem(string bstrNodeName, ref int plMenuItemId);
        int GetFirstSubMenuItem(string bstrNodeName, int lParentMenuItemId, out int plSubMenuItemId);
        int GetNextSubMenuItem(string bstrNodeName, int lParentMenuItemId, ref int plSubMenuItemId);
        int GetMenuItemAttribute(string bstrNodeName, int lMenuItemId, int lItemAttribute, out object vaAttribute);
        int CallMenuItemHandler(string iname, int lMenuItemId, ref object parameter1, ref object parameter2, ref object parameter3, ref object parameter4);
    }
}
