namespace torneTec.PlatformManagement.CoreAdapter
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Drawing;
    using System.Windows.Forms;
    using torneTec.Common.BasicDotNetControls;
    using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
    using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
    using torneTec.Common.MessageHandler;
    using torneTec.Common.MessageHandler.MessageWrapper;
    using torneTec.Common.ServiceProviderInterfaces;
    using torneTec.HostCoreServer.DeviceListProvider;
    using torneTec.HostCoreServer.DeviceListProvider.Constants;
    using torneTec.PlatformManagement.CoreAdapter.Messages;
    using torneTec.PlatformManagement.CoreAdapter.Resources;
    using torneTec.PlatformManagement.PlatformObjects;
    using torneTec.PlatformManagement.Automation;
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using ColumnSorter;

    public class RapidProAdapter : BasePlatform,
        INavigatorNodes3, IDevicePreferences,
        IPlatformTreeItem, IPlaformObjectEvents
    {
        private ITraybarProvider m_TraybarProvider;

        private DiagnosisView m_DiagnosticDialog;

        private Dictionary<RapidProStackStates, int> m_StackStateIcons;

        private Form frameIOCircuit;

        private Dictionary<PlatformProperty, object> m_Properties = new Dictionary<PlatformProperty, object>();

        private DevicePreferencesControl m_DevicePrefCtrl;

        private int m_DeviceID;

        private ProcessorStates m_ProcessorState;

        private String m_PlatformObjectName;

        private GripperControl m_Gripper;

        private bool toBeRemoved;

        private String serial;

        private MethodInvoker refreshListviewDelegater;

        private MethodInvoker closeDiagnosisDialogDelegater;

        private MethodInvoker closeIOCircuitDelegater;

        private MethodInvoker listViewItemsClearDelegater;

        private MethodInvoker listViewRefreshDelegater;

        private MethodInvoker disableIOCircuitDelegater;

        private MethodInvoker disableDelButtonListViewDelegater;

        private ListViewAddDelegate listViewAddDelegater;

        private ListViewColumnSorter lvwColumnSorter;

        private bool hasCpu;

        private bool firmwareUpToDate;

        private CoreAdapterDeviceNode deviceNode;

        private IGlobalStateProvider m_GlobalStateProvider;

        private MyListView diagnosisListview;

        private FlowLayoutPanel diagnosisButtons;

        private MenuItem deleteMenuItem;

        private object lockObject;

        private IRpDeviceHandle deviceHandleToUse;

        private CoreAdapterDeviceTree m_DeviceTree;

        private CoreAdapterXML xmlParser;

        private List<CoreAdapterContextMenuTree> contextTrees;

        private IObjectFactory m_ObjFactory;

        public RapidProAdapter(IRpDeviceHandle handle, String platformName, int ID)
        {
            if (handle == null)
            {
                throw new ArgumentNullException("handle");
            }
            this.deviceHandleToUse = handle;

            this.m_PlatformObjectName = platformName;
            this.m_DeviceID = ID;
        }

        private enum ActiveDialogs
        {
            none,
            diagnosisDialog,
            ioCircuitDialog,
            propertyDialog
        }

        private enum ProcessorStates
        {
            stopped,
            running
        }

        private delegate void ListViewAddDelegate(ListViewItem i);

        #region Methoden
        #region Core Adapter Implementation
        public override bool Create(object featureManager, object configuration)
        {
            base.Create(featureManager, configuration);

            this.m_ObjFactory = base.FeatureManager as IObjectFactory;
            ISpServiceProvider serviceProvider = this.m_ObjFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider);
            if (typeof(IGlobalStateProvider).GUID != Guid.Empty)
            {
                try
                {
                    this.m_GlobalStateProvider = serviceProvider.GetService(typeof(IGlobalStateProvider).GUID) as IGlobalStateProvider;
                }
                catch (SystemException)
                {
                    this.m_GlobalStateProvider = null;
                }
            }
            else
            {
                this.m_GlobalStateProvider = null;
            }

            xmlParser = new CoreAdapterXML(Contents.PlatformManagementCoreAdapter);
            if (xmlParser.Doc != null)
            {
                contextTrees = CoreAdapterContextMenuTree.InitContextTrees(xmlParser);
            }

            if (this.deviceHandleToUse != null)
            {
                serial = null;
                lockObject = new object();
                toBeRemoved = false;

                deviceHandleToUse.OnSystemInvisible += this.handle_OnSystemInvisible;

                disableIOCircuitDelegater = DisableIOCircuit;
                refreshListviewDelegater = RefreshListView;
                closeDiagnosisDialogDelegater = closeDiagnosisDialog;
                closeIOCircuitDelegater = closeIOCircuitDialog;
                listViewAddDelegater = ListViewAdd;
                listViewItemsClearDelegater = ListViewClear;
                listViewRefreshDelegater = ListViewRefresh;
                disableDelButtonListViewDelegater = disableDelButton;

                Application.EnableVisualStyles();
                m_DevicePrefCtrl = new DevicePreferencesControl();
                m_DevicePrefCtrl.Control.BorderStyle = BorderStyle.None;
                m_DevicePrefCtrl.Control.SetBounds(0, 0, 170, 60);

                CheckBox chb = new CheckBox();
                chb.Dock = DockStyle.Top;
                chb.Name = "Checkbox_IOCircuit";
                chb.Text = Contents.ID_DevicePrefrences_IOCircuitCheckbox_Text;
                chb.AutoCheck = true;
                chb.Checked = m_DevicePrefCtrl.Check_IOCircuit;
                m_DevicePrefCtrl.Control.Controls.Add(chb);
                lvwColumnSorter = new ListViewColumnSorter();
                hasCpu = false;
                firmwareUpToDate = true;

                m_ProcessorState = ProcessorStates.stopped;

                deviceHandleToUse.OnProcessorModeChanged += new EventHandler(OnProcessorStateChange);

                serial = deviceHandleToUse.SerialNumber.ToString();
            }

            InitDeviceTree();

            return true;
        }

        private void handle_OnSystemInvisible(object sender, EventArgs e)
        {
            if (this.FeatureManager != null)
            {
                IPlatformObjectManager poMgr = (IPlatformObjectManager)this.FeatureManager.GetPlatformObjectAccess();
                poMgr.DestroyPlatform(m_PlatformObjectName);
            }
        }

        private void disableDelButton()
        {
            Control[] tmp;
            tmp = this.diagnosisButtons.Controls.Find("DEL_BTN", true);
            if (tmp != null)
            {
                Button deleteBtn = (Button)tmp[0];
                deleteBtn.Enabled = false;
            }
        }


        private void DisableIOCircuit()
        {
            this.m_DevicePrefCtrl.Control.Enabled = false;
        }

        private void ListViewAdd(ListViewItem i)
        {
            this.diagnosisListview.Items.Add(i);
        }

        private void ListViewClear()
        {
            this.diagnosisListview.Clear();
        }

        private void ListViewRefresh()
        {
            this.diagnosisListview.Refresh();
        }

        private void closeDiagnosisDialog()
        {
            this.m_DiagnosticDialog.Close();
            this.m_DiagnosticDialog.Dispose();
        }

        private void closeIOCircuitDialog()
        {
            this.frameIOCircuit.Close();
            this.frameIOCircuit.Dispose();
        }

        /// <summary>
        /// EventHandler im Falle der Änderung des Namens einzelner Komponenten, im DetailView kann der originale Name geändert werden; die Änderung muss auch im 
        /// DeviceTreeView vermerkt werden.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventHandler_NameChanged(object sender, EventArgs e)
        {
            lock (lockObject)
            {
                if (this.m_DeviceTree != null)
                {
                    IHardwareItem senderItem = sender as IHardwareItem;
                    if (senderItem != null)
                    {
                        int i;
                        String s;
                        CoreAdapterDeviceNode current = m_DeviceTree.SearchNode(senderItem, m_DeviceTree.Root);
                        if (current != null)
                        {
                            switch (current.CoreTreeItem.Type)
                            {
                                case "Board":
                                    UInt32 layerNr = current.CoreTreeItem.Layer;
                                    i = current.Text.LastIndexOf(" (" + Contents.IDS_Layer + ": " + layerNr.ToString() + ")");
                                    s = current.CoreTreeItem.Name + current.Text.Substring(i, current.Text.Length - i);
                                    if (current.Text != s)
                                    {
                                        String oldName = current.Text;
                                        current.Text = s;
                                        this.UpdateOverlaysAndIcons(current);
                                        this.OnUpdateNode(this, new UpdatePlatformEventArgs(oldName, current.Name));
                                    }
                                    else
                                    {
                                        this.UpdateOverlaysAndIcons(current);
                                        this.OnUpdateNode(this, new UpdatePlatformEventArgs(current.Text, current.Name));
                                    }
                                    break;
                                case "Channel":
                                    if (current.Text != current.CoreTreeItem.Name)
                                    {
                                        String oldName = current.Text;
                                        current.Text = current.CoreTreeItem.Name;
                                        this.UpdateOverlaysAndIcons(current);
                                        this.OnUpdateNode(this, new UpdatePlatformEventArgs(oldName, current.Name));
                                    }
                                    else
                                    {
                                        this.UpdateOverlaysAndIcons(current);
                                        this.OnUpdateNode(this, new UpdatePlatformEventArgs(current.Text, current.Name));
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        private void OnProcessorStateChange(object sender, EventArgs e)
        {
            if (this.m_DeviceTree != null)
            {

                if (this.deviceNode != null)
                {
                    Int32 iconNo = -1;
                    try
                    {
                        switch (this.deviceHandleToUse.ReadProcessorMode() & 0x000000FF)
                        {
                            case 0x00000001://CORE_PROCESSOR_MODE_STOP:
                                if (this.firmwareUpToDate)
                                {
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.Stop, out iconNo);
                                    this.deviceNode.Icon = iconNo; iconNo = -1;
                                }
                                else
                                {
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.Stop_oldFW, out iconNo);
                                    this.deviceNode.Icon = iconNo; iconNo = -1;
                                }
                                this.deviceNode.ActiveIcon = this.deviceNode.Icon;
                                this.m_ProcessorState = ProcessorStates.stopped;
                                ResetOverlays(deviceNode);
                                break;
                            case 0x00000004://CORE_PROCESSOR_MODE_FLASH_RUN:
                                if (this.firmwareUpToDate)
                                {
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.FlashRun, out iconNo);
                                    this.deviceNode.Icon = iconNo; iconNo = -1;
                                }
                                else
                                {
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.FlashRun_oldFW, out iconNo);
                                    this.deviceNode.Icon = iconNo; iconNo = -1;
                                }
                                this.m_ProcessorState = ProcessorStates.running;
                                this.deviceNode.ActiveIcon = this.deviceNode.Icon;
                                break;
                            case 0x00000008://CORE_PROCESSOR_MODE_RAM_RUN:
                                if (this.firmwareUpToDate)
                                {
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.RamRun, out iconNo);
                                    this.deviceNode.Icon = iconNo; iconNo = -1;
                                }
                                else
                                {
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.RamRun_oldFW, out iconNo);
                                    this.deviceNode.Icon = iconNo; iconNo = -1;
                                }
                                this.deviceNode.ActiveIcon = this.deviceNode.Icon;
                                this.m_ProcessorState = ProcessorStates.running;
                                break;
                            case 0x00000020://CORE_PROCESSOR_MODE_ERROR_FATAL:
                                m_StackStateIcons.TryGetValue(RapidProStackStates.errorMode, out iconNo);
                                this.deviceNode.Icon = iconNo; iconNo = -1;
                                this.deviceNode.ActiveIcon = this.deviceNode.Icon;
                                this.m_ProcessorState = ProcessorStates.running;
                                break;
                            case 0x00000040://CORE_PROCESSOR_MODE_ERROR_RECOVERABLE:
                                m_StackStateIcons.TryGetValue(RapidProStackStates.errorMode, out iconNo);
                                this.deviceNode.Icon = iconNo; iconNo = -1;
                                this.deviceNode.ActiveIcon = this.deviceNode.Icon;
                                this.m_ProcessorState = ProcessorStates.running;
                                break;
                            default:
                                if (this.firmwareUpToDate)
                                {
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.noMC, out iconNo);
                                    this.deviceNode.Icon = iconNo; this.deviceNode.ActiveIcon = this.deviceNode.Icon; iconNo = -1;
                                }
                                else
                                {
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.noMC_oldFW, out iconNo);
                                    this.deviceNode.Icon = iconNo; this.deviceNode.ActiveIcon = this.deviceNode.Icon; iconNo = -1;
                                }
                                break;
                        }
                        OnUpdateNode(this, new UpdatePlatformEventArgs(deviceNode.Text, deviceNode.Name));
                        if (this.m_ProcessorState == ProcessorStates.running)
                        {
                            Int32 oldStatus = deviceNode.Overlay;
                            UpdateTreeDiagnosisStates(deviceNode, true);
                            if (deviceNode.Overlay != oldStatus && this.m_TraybarProvider != null)
                            {
                                this.m_TraybarProvider.ShowTrayNotification(GetDeviceName(), Contents.ID_BalloonToolTip_Diagnosis_Text);
                            }
                        }

                    }
                    catch (SystemException)
                    {
                        this.MessageWrapper.Submit(new Error_Reading_Processor_Mode());
                    }
                }

            }
        }

        private void ShowDiagnosisMessages(CoreAdapterDeviceNode current, IHWDiagnosis diagCoreTree)
        {
            this.m_DiagnosticDialog = new DiagnosisView();

            this.m_DiagnosticDialog.HelpRequested += new HelpEventHandler(diagnosisDialog_HelpRequested);

            this.m_DiagnosticDialog.DiagnoseNode = diagCoreTree;
            this.m_DiagnosticDialog.MinimumSize = new Size(350, 200);
            this.m_DiagnosticDialog.SetBounds(0, 0, 500, 400); 
            this.m_DiagnosticDialog.Name = current.Name;
            this.m_DiagnosticDialog.Text = Contents.ID_Diagnose_ListView_Title + ": " + current.Text;
            this.m_DiagnosticDialog.ShowIcon = false;
            this.m_DiagnosticDialog.DiagnoseNode = (IHWDiagnosis)current.CoreTreeItem;
            this.m_DiagnosticDialog.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.m_DiagnosticDialog.ShowInTaskbar = false;
            this.m_DiagnosticDialog.StartPosition = FormStartPosition.CenterScreen;
            this.m_DiagnosticDialog.SizeChanged += new EventHandler(diagnosisFrame_SizeChanged);
            this.m_DiagnosticDialog.MinimizeBox = false;
            this.m_DiagnosticDialog.MaximizeBox = false;

            this.m_Gripper = new GripperControl(false, this.m_DiagnosticDialog);
            this.m_Gripper.TabIndex = 0;

            this.diagnosisListview = new MyListView();
            this.diagnosisListview.HideSelection = false;
            this.diagnosisListview.Name = "listViewDiagnose";
            this.diagnosisListview.View = View.Details;

            this.diagnosisListview.Columns.Add(Contents.ID_Diagnose_ListView_Module_Column, 100);
            this.diagnosisListview.Columns.Add(Contents.ID_Diagnose_ListView_Type_Column, 100);
            this.diagnosisListview.Columns.Add(Contents.ID_Diagnose_ListView_Message_Column, 335);

            this.diagnosisListview.Scrollable = true;
            this.diagnosisListview.GridLines = true;
            this.diagnosisListview.MultiSelect = true;
            this.diagnosisListview.FullRowSelect = true;
            this.diagnosisListview.ListViewItemSorter = lvwColumnSorter;

            this.diagnosisListview.ColumnClick += new ColumnClickEventHandler(listView_ColumnClick);
            this.diagnosisListview.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(listView_RowClick);

            deleteMenuItem = new MenuItem();
            this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
            this.deleteMenuItem.Text = "Delete Message";
            this.deleteMenuItem.Name = "delete";

            this.diagnosisListview.ContextMenu = new ContextMenu();
            this.diagnosisListview.ContextMenu.Popup += new System.EventHandler(this.ContextMenu_Popup);

            this.RefreshListView();

            this.diagnosisListview.Parent = this.m_DiagnosticDialog;

            Button deleteBtn = new Button();
            deleteBtn.DialogResult = DialogResult.None;
            deleteBtn.Margin = new Padding(5, 0, 5, 0);
            deleteBtn.Size = new Size(75, 23);
            deleteBtn.Text = Contents.ID_Diagnose_ListView_Delete_Button;
            deleteBtn.Name = "DEL_BTN";
            deleteBtn.Click += new EventHandler(listView_del_Btn_Click);
            deleteBtn.Enabled = false;

            Button okBtn = new Button();
            okBtn.DialogResult = DialogResult.None;
            okBtn.Margin = new Padding(5, 0, 5, 0);
            okBtn.Size = new Size(75, 23);
            okBtn.Click += new System.EventHandler(listView_ok_Btn_Click);
            okBtn.Text = Contents.ID_Diagnose_ListView_Close_Button;
            okBtn.Name = "OK_BTN";

            this.m_DiagnosticDialog.CancelButton = okBtn;

            Button helpBtn = new Button();
            helpBtn.Margin = new Padding(5, 0, 5, 0);
            helpBtn.Size = new Size(75, 23);
            helpBtn.DialogResult = DialogResult.None;
            helpBtn.Text = Contents.ID_Diagnose_ListView_Help_Button;
            helpBtn.Name = "HELP_BTN";
            helpBtn.Click += diagnosisDialog_HelpRequested;

            this.diagnosisButtons = new FlowLayoutPanel();
            this.diagnosisButtons.FlowDirection = FlowDirection.RightToLeft;
            this.diagnosisButtons.Controls.Add(helpBtn);
            this.diagnosisButtons.Controls.Add(deleteBtn);
            this.diagnosisButtons.Controls.Add(okBtn);
            this.diagnosisButtons.Dock = DockStyle.Bottom;
            this.diagnosisButtons.Height = okBtn.Height * 2;
            this.diagnosisButtons.Parent = this.m_DiagnosticDialog;

            this.diagnosisListview.TabIndex = 0;
            okBtn.TabIndex = 1;
            deleteBtn.TabIndex = 2;
            helpBtn.TabIndex = 3;
            m_Gripper.TabIndex = 4;

            using (this.m_DiagnosticDialog)
            {
                this.m_DiagnosticDialog.ShowDialog();
            }
        }

        private void diagnosisDialog_HelpRequested(object sender, EventArgs hlpevent)
        {
            if (this.FeatureManager != null)
            {
                this.FeatureManager.DisplayHelpMessage("", PlatformManagementHelpIDs.IDS_HELP_DIAGNOSTICDIALOG, this.m_DiagnosticDialog.Handle);
            }
        }

        private void ContextMenu_Popup(object sender, EventArgs e)
        {
            if (!toBeRemoved)
            {
                this.diagnosisListview.ContextMenu.MenuItems.Clear();

                Boolean ackPossible = false;

                foreach (ListViewItem lvi in this.diagnosisListview.SelectedItems)
                {
                    if (lvi.SubItems[1].Text.Equals(DiagnosticTriggerStatus.eDiagnosticStatusTriggered.ToString()))
                    {
                        ackPossible = true;
                    }
                }

                if (ackPossible == false)
                {
                    this.diagnosisListview.ContextMenu.MenuItems.Add(this.deleteMenuItem);
                }
            }
            else
            {
                this.diagnosisListview.ContextMenu.MenuItems.Clear();
            }
        }

        private void deleteMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                IHWDiagnosis currentSubItem = (IHWDiagnosis)deviceNode.CoreTreeItem;
                foreach (DiagnosisListViewItem item in this.diagnosisListview.SelectedItems)
                {
                    currentSubItem.ClearAcknowlegedMessage(item.Diagnose);
                }

                UpdateTreeDiagnosisStates(deviceNode, true);

                this.RefreshListView();

                this.m_DiagnosticDialog.Refresh();
            }
            catch (SystemException ex)
            {
#if DEBUG
                Trace.WriteLine("Exception caught @Memberfunction 'deleteMenuItem_Click' in Class '" + this.GetType().Name + "': " + ex.Message);
#endif
                this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
            }
        }

        private void ShowIOCircuitSetup()
        {
            this.m_DevicePrefCtrl.Control.Dock = DockStyle.None;

            this.frameIOCircuit = new Form();
            this.frameIOCircuit.StartPosition = FormStartPosition.CenterScreen;
            this.frameIOCircuit.ShowIcon = false;
            this.frameIOCircuit.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.frameIOCircuit.SetBounds(0, 0, 230, 150);
            this.frameIOCircuit.ShowInTaskbar = false;

            Button okBtn = new Button();
            okBtn.DialogResult = DialogResult.OK;
            okBtn.Size = new Size(75, 23);
            okBtn.Text = Contents.ID_DevicePrefrences_OK_Button;
            okBtn.Click += new System.EventHandler(iOCircuitDlg_Ok_Btn_Click);
            this.frameIOCircuit.AcceptButton = okBtn;

            Button cancelBtn = new Button();
            cancelBtn.DialogResult = DialogResult.Cancel;
            cancelBtn.Size = new Size(75, 23);
            cancelBtn.Text = Contents.ID_DevicePrefrences_Cancel_Button;
            cancelBtn.Click += new System.EventHandler(ioCircuitDlg_Cancel_Btn_Click);
            this.frameIOCircuit.CancelButton = cancelBtn;

            this.frameIOCircuit.Controls.Add(okBtn);
            this.frameIOCircuit.Controls.Add(cancelBtn);

            this.m_DevicePrefCtrl.Control.Location = new Point(15, 15);

            okBtn.Location = new Point(55, this.m_DevicePrefCtrl.Control.Height + 25);
            cancelBtn.Location = new Point(140, this.m_DevicePrefCtrl.Control.Height + 25);

            this.frameIOCircuit.Controls.Add(this.m_DevicePrefCtrl.Control);
            this.frameIOCircuit.MinimizeBox = false;
            this.frameIOCircuit.MaximizeBox = false;

            this.frameIOCircuit.Text = Contents.ID_DevicePrefrences_Title;

            this.frameIOCircuit.ShowDialog();
        }

        private void iOCircuitDlg_Ok_Btn_Click(object sender, EventArgs e)
        {
            Button currentButton = sender as Button;
            Form currentForm = currentButton.Parent as Form;

            Control[] tmp;
            tmp = currentForm.Controls.Find("IOCircuitControl", true);
            UserControl ctrl = tmp[0] as UserControl;

            this.CommitDevicePreferences();
        }

        private void ioCircuitDlg_Cancel_Btn_Click(object sender, EventArgs e)
        {
            Button currentButton = sender as Button;
            Form currentForm = currentButton.Parent as Form;

            Control[] tmp;
            tmp = currentForm.Controls.Find("IOCircuitControl", true);
            UserControl ctrl = tmp[0] as UserControl;

            this.CancelDevicePreferences();
        }

        private void listView_RowClick(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            Control[] tmp;
            tmp = this.diagnosisButtons.Controls.Find("DEL_BTN", true);
            if (tmp != null)
            {
                Button deleteBtn = (Button)tmp[0];
                bool ackPossible = true;

                if (this.diagnosisListview.SelectedItems.Count == 0)
                {
                    deleteBtn.Enabled = false;
                }
                else
                {
                    foreach (DiagnosisListViewItem lvi in this.diagnosisListview.SelectedItems)
                    {
                        if (lvi.Diagnose.State != DiagnosticTriggerStatus.eDiagnosticStatusAcknowledged)
                        {
                            ackPossible = false;
                        }
                    }
                    if (ackPossible == false)
                    {
                        deleteBtn.Enabled = false;
                    }
                    else
                    {
                        if (!toBeRemoved)
                        {
                            deleteBtn.Enabled = true;
                        }
                        else
                        {
                            deleteBtn.Enabled = false;
                        }

                    }
                }
            }
        }

        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ListViewFormatHeader header = new ListViewFormatHeader();
            if (e.Column == this.lvwColumnSorter.SortColumn)
            {
                if (this.lvwColumnSorter.Order == SortOrder.Ascending)
                {
                    this.lvwColumnSorter.Order = SortOrder.Descending;
                    header.FormatHeader(e.Column, this.diagnosisListview);
                }
                else
                {
                    this.lvwColumnSorter.Order = SortOrder.Ascending;
                    header.FormatHeader(e.Column, this.diagnosisListview);
                }
            }
            else
            {
                this.lvwColumnSorter.SortColumn = e.Column;
                this.lvwColumnSorter.Order = SortOrder.Ascending;
                header.FormatHeader(e.Column, this.diagnosisListview);
            }
            this.diagnosisListview.Sort();
        }

        // aktualisiere die DiagnosisListview, z.B. nach einer Löschaktion
        private void RefreshListView()
        {
            if (diagnosisListview == null)
            {
                return; // the dialog was closed before a refresh posted by OnDiagnosis came
            }

            if (diagnosisListview.InvokeRequired)
            {
                diagnosisListview.Invoke(listViewItemsClearDelegater);
            }
            else
            {
                diagnosisListview.Items.Clear();
            }

            // Für jede Meldung muss auch in der MeldungsListView ein LVI vorhanden sein
            foreach (IDiagnosticEntry item in m_DiagnosticDialog.DiagnoseNode.DiagnosticEntries)
            {
                DiagnosisListViewItem lvi = new DiagnosisListViewItem(item, m_DiagnosticDialog.DiagnoseNode.Name);

                lvi.SubItems.Add(item.State.ToString());
                lvi.SubItems.Add(item.Message);

                if (diagnosisListview.InvokeRequired)
                {
                    diagnosisListview.Invoke(listViewAddDelegater, new object[] { lvi });
                }
                else
                {
                    diagnosisListview.Items.Add(lvi);
                }
            }
            IDictionary<IDiagnosticEntry, DiagnosisType> virtualEntries = this.m_DiagnosticDialog.DiagnoseNode.GetVirtualDiagnosisEntries();
            foreach (IDiagnosticEntry item in virtualEntries.Keys)
            {
                DiagnosisListViewItem lvi = new DiagnosisListViewItem(item, item.Parent.Name);

                lvi.SubItems.Add(item.State.ToString());
                lvi.SubItems.Add(item.Message);

                if (diagnosisListview.InvokeRequired)
                {
                    diagnosisListview.Invoke(listViewAddDelegater, new object[] { lvi });
                }
                else
                {
                    diagnosisListview.Items.Add(lvi);
                }
            }
            if (diagnosisListview.InvokeRequired)
            {
                diagnosisListview.Invoke(listViewRefreshDelegater);
            }
            else
            {
                this.m_DiagnosticDialog.Refresh();
            }
        }



        // Framegrößenänderung --> möglichst grosses anzeigen
        private void diagnosisFrame_SizeChanged(object sender, EventArgs e)
        {

            Size sizeClient = this.m_DiagnosticDialog.ClientSize;

            this.m_DiagnosticDialog.ResumeLayout();

            this.diagnosisListview.Width = sizeClient.Width - 5;
            this.diagnosisListview.Height = sizeClient.Height - 45;

            this.diagnosisButtons.Width = sizeClient.Width - 5;
            this.diagnosisButtons.Height = 40;

            this.m_DiagnosticDialog.PerformLayout();
        }

        // Event für den Ok-Button aus dem Messagedialog; schliesst den DiagnosisDialog
        private void listView_ok_Btn_Click(object sender, EventArgs e)
        {
            this.m_DiagnosticDialog.Close();
            this.m_DiagnosticDialog = null;
            this.diagnosisButtons = null;
            this.diagnosisListview = null;
        }

        // Löschen einer Zeile, also einer Meldung, im hardware-Tree: es wird die passende Board-Component aufgerufen und die ausgewählten Messages gelöscht
        private void listView_del_Btn_Click(object sender, EventArgs e)
        {            
            try
            {
                Button delButton = sender as Button;
                delButton.Enabled = false;
                IHWDiagnosis currentSubItem = (IHWDiagnosis)deviceNode.CoreTreeItem;

                foreach (DiagnosisListViewItem item in this.diagnosisListview.SelectedItems)
                {
                    currentSubItem.ClearAcknowlegedMessage(item.Diagnose);
                }

                UpdateTreeDiagnosisStates(deviceNode, true);

                this.RefreshListView();

                this.m_DiagnosticDialog.Refresh();

            }
            catch (SystemException ex)
            {
#if DEBUG
                Trace.WriteLine("Exception caught @Memberfunction 'listView_del_Btn_Click' in Class '" + this.GetType().Name + "': " + ex.Message);
#endif
                this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
            }
        }

        private void ResetOverlays(CoreAdapterDeviceNode node)
        {
            if (node.Status != DiagnosticStatus.Unset || node.StatusForeign != DiagnosticStatus.Unset)
            {

                node.Status = DiagnosticStatus.Unset;
                node.StatusForeign = DiagnosticStatus.Unset;
                UpdateOverlaysAndIcons(node);
                this.OnUpdateNode(this, new UpdatePlatformEventArgs(node.Text, node.Name));



            }
            if (node.Children != null)
            {
                foreach (CoreAdapterDeviceNode childNodes in node.Children)
                {
                    ResetOverlays(childNodes);
                }
            }
        }

        private void UpdateOverlaysAndIcons(CoreAdapterDeviceNode node)
        {
            if (node.HasDiagnosis)
            {
                switch (node.Status)
                {
                    case DiagnosticStatus.Unset:
                        IHWDiagnosis diagCoreTree = (IHWDiagnosis)node.CoreTreeItem;
                        if (diagCoreTree.DiagnosisInfo.Prio2Disabled || !diagCoreTree.DiagnosisInfo.Prio2Possible)
                        {
                            node.Overlay = 3;
                            node.ActiveIcon = node.Icon;
                        }
                        else
                        {
                            node.Overlay = 6;
                            node.ActiveIcon = node.Icon;
                        }

                        break;
                    case DiagnosticStatus.Ack:
                        node.Overlay = 9;
                        node.ActiveIcon = node.Icon;
                        break;
                    case DiagnosticStatus.Triggered:
                        node.Overlay = 0;
                        node.ActiveIcon = node.Icon;
                        break;
                    case DiagnosticStatus.Shutdown:
                        node.ActiveIcon = node.AlternativeIconA;
                        node.Overlay = 0;
                        break;
                }
            }
            else
            {
                node.Overlay = -1;
            }

            if (node.StatusForeign != DiagnosticStatus.Unset)
            {
                switch (node.StatusForeign)
                {
                    case DiagnosticStatus.Ack:
                        if (node.HasDiagnosis)
                        {
                            node.Overlay++;
                        }
                        else
                        {
                            node.Overlay = 12;
                        }
                        break;
                    case DiagnosticStatus.ShutdownFromChild:
                        if (node.HasDiagnosis)
                        {
                            node.Overlay += 2;
                        }
                        else
                        {
                            node.Overlay = 13;
                        }
                        break;
                    case DiagnosticStatus.Triggered:
                        if (node.HasDiagnosis)
                        {
                            node.Overlay += 2;
                        }
                        else
                        {
                            node.Overlay = 13;
                        }
                        break;
                    case DiagnosticStatus.Shutdown:
                        if (node.ActiveIcon != node.AlternativeIconA)
                        {
                            node.ActiveIcon = node.AlternativeIconA;
                            if (!node.HasDiagnosis)
                            {
                                node.ActiveIcon = node.AlternativeIconA;
                            }
                        }
                        break;
                }

            }
            else
            {
                if (node.Status != DiagnosticStatus.Shutdown)
                {
                    if (node.ActiveIcon == node.AlternativeIconA)
                    {
                        node.ActiveIcon = node.Icon;
                    }
                }
            }
        }

        /// <summary>
        /// Funktion zur Aktualisierung des Diagnosezustandes eines Knotens
        /// </summary>
        /// <param name="knoten"></param>
        /// <param name="fireUpdateEvent"></param>
        private void UpdateTreeDiagnosisStates(CoreAdapterDeviceNode knoten, Boolean fireUpdateEvent)
        {

            if (this.m_DeviceTree != null)
            {
                if (knoten != null)
                {
                    Boolean newOverlayNeeded = false;
                    DiagnosticStatus foreignDiagState = DiagnosticStatus.Unset;
                    IHWDiagnosis diagCoreTree = (IHWDiagnosis)knoten.CoreTreeItem;

                    IDictionary<IDiagnosticEntry, DiagnosisType> virtualEntries = diagCoreTree.GetVirtualDiagnosisEntries();
                    if (virtualEntries != null)
                    {
                        foreach (IDiagnosticEntry entr in virtualEntries.Keys)
                        {
                            DiagnosisType t;
                            switch (foreignDiagState)
                            {
                                case DiagnosticStatus.ShutdownFromChild:
                                    if (entr.State == DiagnosticTriggerStatus.eDiagnosticStatusTriggered && entr.ErrorCode == 1 && virtualEntries.TryGetValue(entr, out t) && t == DiagnosisType.errorExternCausesServiceMode)
                                    {
                                        foreignDiagState = DiagnosticStatus.Shutdown;
                                    }
                                    break;
                                case DiagnosticStatus.Triggered:
                                    if (entr.State == DiagnosticTriggerStatus.eDiagnosticStatusTriggered && entr.ErrorCode == 1 && virtualEntries.TryGetValue(entr, out t))
                                    {
                                        switch (t)
                                        {
                                            case DiagnosisType.errorExternCausesServiceMode:
                                                foreignDiagState = DiagnosticStatus.Shutdown;
                                                break;
                                            case DiagnosisType.errorFromChildCausesServiceMode:
                                                foreignDiagState = DiagnosticStatus.ShutdownFromChild;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    break;
                                case DiagnosticStatus.Ack:
                                    if (entr.State == DiagnosticTriggerStatus.eDiagnosticStatusTriggered)
                                    {
                                        if (entr.ErrorCode == 1)
                                        {
                                            if (virtualEntries.TryGetValue(entr, out t))
                                            {
                                                switch (t)
                                                {
                                                    case DiagnosisType.errorExternCausesServiceMode:
                                                        foreignDiagState = DiagnosticStatus.Shutdown;
                                                        break;
                                                    case DiagnosisType.errorFromChildCausesServiceMode:
                                                        foreignDiagState = DiagnosticStatus.ShutdownFromChild;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (virtualEntries.TryGetValue(entr, out t))
                                            {
                                                if (t == DiagnosisType.errorFromChildCausesServiceMode)
                                                {
                                                    foreignDiagState = DiagnosticStatus.Triggered;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case DiagnosticStatus.Unset:
                                    switch (entr.State)
                                    {
                                        case DiagnosticTriggerStatus.eDiagnosticStatusTriggered:
                                            if (entr.ErrorCode == 1)
                                            {
                                                if (virtualEntries.TryGetValue(entr, out t))
                                                {
                                                    switch (t)
                                                    {
                                                        case DiagnosisType.errorExternCausesServiceMode:
                                                            foreignDiagState = DiagnosticStatus.Shutdown;
                                                            break;
                                                        case DiagnosisType.errorFromChildCausesServiceMode:
                                                            foreignDiagState = DiagnosticStatus.ShutdownFromChild;
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (virtualEntries.TryGetValue(entr, out t))
                                                {
                                                    if (t == DiagnosisType.errorFromChildCausesServiceMode)
                                                    {
                                                        foreignDiagState = DiagnosticStatus.Triggered;
                                                    }
                                                }
                                            }
                                            break;
                                        case DiagnosticTriggerStatus.eDiagnosticStatusAcknowledged:
                                            if (virtualEntries.TryGetValue(entr, out t) && t == DiagnosisType.errorFromChildCausesServiceMode)
                                            {
                                                foreignDiagState = DiagnosticStatus.Ack;
                                            }
                                            break;
                                    }
                                    break;
                            }

                        }
                    }

                    if (knoten.StatusForeign != foreignDiagState)
                    {
                        newOverlayNeeded = true;
                        knoten.StatusForeign = foreignDiagState;
                    }

                    DiagnosticStatus tmpDiagState = DiagnosticStatus.Unset;
                    foreach (IDiagnosticEntry iEntry in diagCoreTree.DiagnosticEntries)
                    {
                        switch (tmpDiagState)
                        {
                            case DiagnosticStatus.Triggered:
                                if (iEntry.State == DiagnosticTriggerStatus.eDiagnosticStatusTriggered && iEntry.ErrorCode == 1)
                                {
                                    tmpDiagState = DiagnosticStatus.Shutdown;
                                }
                                break;

                            case DiagnosticStatus.Ack:
                                if (iEntry.State == DiagnosticTriggerStatus.eDiagnosticStatusTriggered)
                                {
                                    if (iEntry.ErrorCode == 1)
                                    {
                                        tmpDiagState = DiagnosticStatus.Shutdown;
                                    }
                                    else
                                    {
                                        tmpDiagState = DiagnosticStatus.Triggered;
                                    }
                                }
                                break;

                            case DiagnosticStatus.Unset:
                                switch (iEntry.State)
                                {
                                    case DiagnosticTriggerStatus.eDiagnosticStatusTriggered:
                                        if (iEntry.ErrorCode == 1)
                                        {
                                            tmpDiagState = DiagnosticStatus.Shutdown;
                                        }
                                        else
                                        {
                                            tmpDiagState = DiagnosticStatus.Triggered;
                                        }
                                        break;
                                    case DiagnosticTriggerStatus.eDiagnosticStatusAcknowledged:
                                        tmpDiagState = DiagnosticStatus.Ack;
                                        break;
                                    default:
                                        break;
                                }
                                break;

                            case DiagnosticStatus.Shutdown:
                                break;
                        }
                    }

                    if (knoten.Status != tmpDiagState)
                    {
                        newOverlayNeeded = true;
                        knoten.Status = tmpDiagState;
                    }

                    if (newOverlayNeeded == true)
                    {
                        UpdateOverlaysAndIcons(knoten);
                        if (fireUpdateEvent)
                        {
                            if (OnUpdateNode != null)
                                OnUpdateNode(this, new UpdatePlatformEventArgs(knoten.Text, knoten.Name));
                        }
                    }

                    foreach (CoreAdapterDeviceNode node in knoten.Children)
                    {
                        UpdateTreeDiagnosisStates(node, true);
                    }
                }
            }
        }

        private void OnDiagnosis(object sender, DiagnosisEventArgs args)
        {
            lock (this.lockObject)
            {
                if (this.m_DeviceTree != null)
                {
                    if (this.m_ProcessorState == ProcessorStates.running)
                    {
                        IHardwareItem senderItem = sender as IHardwareItem;
                        if (senderItem != null)
                        {
                            // Nachricht betrifft stets den aktuell verwalten Frame
                            CoreAdapterDeviceNode senderNode = this.m_DeviceTree.SearchNode(senderItem, this.m_DeviceTree.Root);

                            if (this.m_TraybarProvider != null)
                            {
                                this.m_TraybarProvider.ShowTrayNotification(GetDeviceName(), Contents.ID_BalloonToolTip_Diagnosis_Text);
                            }

                            if (this.deviceNode != null)
                            {
                                IHWDiagnosis diagCoreTree = senderItem as IHWDiagnosis;
                                if (diagCoreTree != null)
                                {
                                    this.UpdateTreeDiagnosisStates(deviceNode, true);

                                    #region View Diagnostic
                                    if (this.m_DiagnosticDialog != null)
                                    {
                                        if (this.m_DiagnosticDialog.DiagnoseNode == diagCoreTree)
                                        {
                                            if (this.diagnosisListview.InvokeRequired)
                                            {
                                                this.diagnosisListview.BeginInvoke(this.refreshListviewDelegater);
                                            }
                                            else
                                            {
                                                this.RefreshListView();
                                            }
                                        }
                                        else
                                        {
                                            CoreAdapterDeviceNode diagnosedNode = m_DeviceTree.SearchNode(m_DiagnosticDialog.DiagnoseNode, m_DeviceTree.Root);
                                            if (diagnosedNode != null)
                                            {
                                                // dann dürfte es sich bei diagnoseNode um ein ChildHardware handeln, das in der Diagnosedialog-Listview erscheint
                                                while (senderNode.Parent != null && senderNode != diagnosedNode)
                                                {
                                                    senderNode = senderNode.Parent;
                                                    if (senderNode == diagnosedNode)
                                                    {
                                                        if (diagnosisListview.InvokeRequired)
                                                        {
                                                            diagnosisListview.BeginInvoke(refreshListviewDelegater);
                                                        }
                                                        else
                                                        {
                                                            RefreshListView();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    #endregion
                                }
                            }
                        }
                    }
                }
            }
        }

        private void UnlockMountingParameters(CoreAdapterDeviceNode node, bool unlock)
        {
            IMountingParameters mp = node.CoreTreeItem as IMountingParameters;
            if (mp != null)
            {
                if (unlock)
                {
                    mp.MakeWriteable();
                }
                else
                {
                    mp.SetReadOnly(); 
                }
            }
        }

        private void ConfigureMountingParameters(CoreAdapterDeviceNode current)
        {
            if (current != null)
            {
                IHWDiagnosis currentSubItem = current.CoreTreeItem as IHWDiagnosis;
                if (currentSubItem != null)
                {
                    if (this.firmwareUpToDate)
                    {
                        Int32 state;
                        if (this.m_GlobalStateProvider != null)
                        {
                            this.m_GlobalStateProvider.GetGlobalState(GlobalState.ioCircuitReady, out state);
                        }
                        else
                        {
                            state = 1;
                        }

                        if (!m_DevicePrefCtrl.Check_IOCircuit && state == 0)
                        {
                            UnlockMountingParameters(current, true);
                        }
                        else
                        {
                            UnlockMountingParameters(current, false);
                        }

                        if (this.m_GlobalStateProvider != null)
                        {
                            this.m_GlobalStateProvider.GetGlobalState(GlobalState.eMeasurementState, out state);
                        }
                        else
                        {
                            state = 1;
                        }

                        if (state == 0)
                        {
                            currentSubItem.ChangeWriteAccessTo(false);
                        }
                        else
                        {
                            currentSubItem.ChangeWriteAccessTo(true);
                        }

                    }
                    else
                    {
                        UnlockMountingParameters(current, false);
                        currentSubItem.ChangeWriteAccessTo(true);
                    }
                }
            }


        }

        private void BuildDeviceTree(CoreAdapterDeviceNode currentNode, IHardwareItem currentTreeItem)
        {
            Int32 i = 0;
            Int32 iconNo = -1;
            String name = "";
            currentTreeItem.NameChanged += new EventHandler(EventHandler_NameChanged);
            IHWDiagnosis diagnosisTreeItem = currentTreeItem as IHWDiagnosis;
            if (diagnosisTreeItem != null && diagnosisTreeItem.DiagnosisInfo.DiagnosePossible)
            {
                diagnosisTreeItem.HWDiagnosis += new EventHandler<DiagnosisEventArgs>(OnDiagnosis);
            }

            if (currentTreeItem.Children.Count > 0)
            {
                foreach (IHardwareItem item in currentTreeItem.Children)
                {
                    m_DeviceTree.LatestID++;
                    switch (item.Type)
                    {
                        case "Board":
                            name = " (" + Contents.IDS_Layer + ": " + item.Layer.ToString() + ")";
                            break;
                        case "PS":
                            name = " (" + Contents.IDS_Slot + ": " + item.Slot + ")";
                            break;
                        case "SC":
                            name = " (" + Contents.IDS_Slot + ": " + item.Slot + ")";
                            break;
                        default:
                            name = "";
                            break;
                    }

                    bool itemUpToDate = true;
                    if (item != null)
                    {
                        if (item.UpdateRequired)
                        {
                            itemUpToDate = false;
                        }
                    }
                    if (itemUpToDate == false)
                    {
                        this.firmwareUpToDate = false;
                    }

                    if (item.Type.Equals("Rack"))
                    {

                        try
                        {
                            switch (this.deviceHandleToUse.ReadProcessorMode() & 0x000000FF)
                            {
                                case 0x00000001://CORE_PROCESSOR_MODE_STOP:
                                    if (this.firmwareUpToDate)
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.Stop, out iconNo);
                                    }
                                    else
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.Stop_oldFW, out iconNo);
                                    }
                                    this.m_ProcessorState = ProcessorStates.stopped;
                                    break;
                                case 0x00000004://CORE_PROCESSOR_MODE_FLASH_RUN:
                                    if (this.firmwareUpToDate)
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.FlashRun, out iconNo);
                                    }
                                    else
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.FlashRun_oldFW, out iconNo);
                                    }
                                    this.m_ProcessorState = ProcessorStates.running;
                                    break;
                                case 0x00000008://CORE_PROCESSOR_MODE_RAM_RUN:
                                    if (this.firmwareUpToDate)
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.RamRun, out iconNo);
                                    }
                                    else
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.RamRun_oldFW, out iconNo);
                                    }
                                    this.m_ProcessorState = ProcessorStates.running;
                                    break;
                                case 0x00000020://CORE_PROCESSOR_MODE_ERROR_FATAL:
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.errorMode, out iconNo);
                                    this.m_ProcessorState = ProcessorStates.running;
                                    break;
                                case 0x00000040://CORE_PROCESSOR_MODE_ERROR_RECOVERABLE:
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.errorMode, out iconNo);
                                    this.m_ProcessorState = ProcessorStates.running;
                                    break;
                                default:
                                    if (this.firmwareUpToDate)
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.noMC, out iconNo);
                                    }
                                    else
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.noMC_oldFW, out iconNo);
                                    }
                                    break;
                            }

                        }
                        catch (SystemException)
                        {
                            this.MessageWrapper.Submit(new Error_Reading_Processor_Mode());
                            if (itemUpToDate)
                            {
                                m_StackStateIcons.TryGetValue(RapidProStackStates.noMC, out iconNo);
                            }
                            else
                            {
                                m_StackStateIcons.TryGetValue(RapidProStackStates.noMC_oldFW, out iconNo);
                            }
                        }
                    }

                    CoreAdapterDeviceNode newNode = new CoreAdapterDeviceNode(item,
                        item.Name,
                        item.Name + name,
                        currentNode,
                        m_DeviceTree.LatestID,
                        iconNo,
                        this.xmlParser,
                        m_DeviceID,
                        this.MessageWrapper);
                    currentNode.AddChild(newNode);
                    if (item.Type.Equals("Rack"))
                    {
                        this.deviceNode = newNode;
                    }
                    name = "";
                    BuildDeviceTree(currentNode.Children[i], item);
                    i++;
                }
            }
        }

        private void InitDeviceTree()
        {
            if (m_DeviceID != -1)
            {
                this.m_StackStateIcons = new Dictionary<RapidProStackStates, int>();
                if (this.xmlParser.Doc != null)
                {
                    this.m_StackStateIcons = xmlParser.getStackIcons();
                }

                IHardwareItem hardwareItem = null;
                if (this.deviceHandleToUse != null)
                {
                    try
                    {
                        hardwareItem = this.deviceHandleToUse.Inventory;
                    }
                    catch (SystemException ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                    }
                }

                if (hardwareItem != null)
                {
                    this.MessageWrapper.Submit(new Succ_Core_Connection());

                    IHWTopology dev = hardwareItem as IHWTopology;
                    this.hasCpu = dev.HasCpu;
                    this.m_DeviceTree = new CoreAdapterDeviceTree(null, "Interface", "Host", -1, this.xmlParser, this.m_DeviceID, this.MessageWrapper);
                    this.m_DeviceTree.Root.AddChild(new CoreAdapterDeviceNode(hardwareItem,
                        hardwareItem.Name,
                        hardwareItem.Name,
                        this.m_DeviceTree.Root,
                        1,
                        -1,
                        this.xmlParser,
                        this.m_DeviceID,
                        this.MessageWrapper));
                    BuildDeviceTree(m_DeviceTree.Root.Children[0], hardwareItem);
                    if (!this.firmwareUpToDate)
                    {
                        this.m_DevicePrefCtrl.Control.Enabled = false;

                        deviceNode.FirmwareOK = false;
                        Int32 iconNo = -1;
                        try
                        {
                            switch (this.deviceHandleToUse.ReadProcessorMode() & 0x000000FF)
                            {
                                case 0x00000001://CORE_PROCESSOR_MODE_STOP:
                                    if (this.firmwareUpToDate)
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.Stop, out iconNo);
                                        this.deviceNode.Icon = iconNo; iconNo = -1;

                                    }
                                    else
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.Stop_oldFW, out iconNo);
                                        this.deviceNode.Icon = iconNo; iconNo = -1;

                                    }
                                    this.m_ProcessorState = ProcessorStates.stopped;
                                    break;
                                case 0x00000004://CORE_PROCESSOR_MODE_FLASH_RUN:
                                    if (this.firmwareUpToDate)
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.FlashRun, out iconNo);
                                        this.deviceNode.Icon = iconNo; iconNo = -1;

                                    }
                                    else
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.FlashRun_oldFW, out iconNo);
                                        this.deviceNode.Icon = iconNo; iconNo = -1;
                                    }
                                    this.m_ProcessorState = ProcessorStates.running;
                                    break;
                                case 0x00000008://CORE_PROCESSOR_MODE_RAM_RUN:
                                    if (this.firmwareUpToDate)
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.RamRun, out iconNo);
                                        this.deviceNode.Icon = iconNo; iconNo = -1;

                                    }
                                    else
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.RamRun_oldFW, out iconNo);
                                        this.deviceNode.Icon = iconNo; iconNo = -1;
                                    }
                                    this.m_ProcessorState = ProcessorStates.running;
                                    break;
                                case 0x00000020://CORE_PROCESSOR_MODE_ERROR_FATAL:
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.errorMode, out iconNo);
                                    this.deviceNode.Icon = iconNo; iconNo = -1;
                                    this.m_ProcessorState = ProcessorStates.running;
                                    break;
                                case 0x00000040://CORE_PROCESSOR_MODE_ERROR_RECOVERABLE:
                                    m_StackStateIcons.TryGetValue(RapidProStackStates.errorMode, out iconNo);
                                    this.deviceNode.Icon = iconNo; iconNo = -1;
                                    this.m_ProcessorState = ProcessorStates.running;
                                    break;
                                default:
                                    if (this.firmwareUpToDate)
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.noMC, out iconNo);
                                        this.deviceNode.Icon = iconNo; iconNo = -1;

                                    }
                                    else
                                    {
                                        m_StackStateIcons.TryGetValue(RapidProStackStates.noMC_oldFW, out iconNo);
                                        this.deviceNode.Icon = iconNo; iconNo = -1;

                                    }
                                    break;
                            }

                        }
                        catch (SystemException)
                        {
                            this.MessageWrapper.Submit(new Error_Reading_Processor_Mode());
                            if (this.firmwareUpToDate)
                            {
                                m_StackStateIcons.TryGetValue(RapidProStackStates.noMC, out iconNo);
                                this.deviceNode.Icon = iconNo; iconNo = -1;

                            }
                            else
                            {
                                m_StackStateIcons.TryGetValue(RapidProStackStates.noMC_oldFW, out iconNo);
                                this.deviceNode.Icon = iconNo; iconNo = -1;

                            }
                        }

                        deviceNode.ActiveIcon = deviceNode.Icon;
                    }
                }
                else
                {
                    this.m_DeviceTree = null;
                    this.MessageWrapper.Submit(new Error_Core_Connection());
                }
            }
        }

        #endregion

        #region INavigatorNodes3
        // Objektmodellaufbau:
        // Zunächst die Indizierung der ObjectRootNodes

        // returns all root objects names and their corresponding id's (next Call of 'GetNextRootNode') 
        public int GetNextRootNode(ref Int64 plNodePosition, out String pbstrNodeName)
        {
            plNodePosition = -1;
            pbstrNodeName = "";
            return 0;
        }

        // returns all sub node names (next call in 'GetFirstSubNode') 
        //
        // bstrParentNodeName   = Known parent node from where child node related from                      
        // plNodePosition       = Actual node position; binary Coding or treebased Coding
        //                        in pl plNodePosition is the actual node Id (unset id = -1, in player is the pl
        //                        binary coded plPath in which path to go in future)
        //                        while traversing the model the following plNodePosition will be passed in
        //                        there will be the logic on Object side what to do      
        //
        // pbstrNodeName        = Returns the next node name  
        public int GetNextSubNode(string bstrParentNodeName, ref long plNodePosition, out string pbstrNodeName)
        {
            CoreAdapterDeviceNode currentNode = null;
            if (bstrParentNodeName.Length > 0)
            {
                if (bstrParentNodeName.Length > 2)
                {
                    currentNode = m_DeviceTree.SearchNode(bstrParentNodeName, this.m_DeviceTree.Root);
                }
                else
                {
                    currentNode = this.m_DeviceTree.SearchNode(Int32.Parse(bstrParentNodeName), m_DeviceTree.Root);
                }

                if (currentNode != null)
                {
                    if (currentNode.Children.Count > plNodePosition + 1)
                    {
                        currentNode = currentNode.Children[(int)plNodePosition + 1];
                        if (currentNode != null)
                        {
                            pbstrNodeName = currentNode.Name;
                            plNodePosition = plNodePosition + 1;
                        }
                        else
                        {
                            pbstrNodeName = "";
                            plNodePosition = -1;
                        }
                    }
                    else
                    {
                        pbstrNodeName = "";
                        plNodePosition = -1;
                    }
                }
                else
                {
                    pbstrNodeName = "";
                    plNodePosition = -1;
                }
            }
            else
            {
                pbstrNodeName = "";
                plNodePosition = -1;
            }
            return 0;
        }

        public int GetFirstRootNode(out long plNodeId, out string pbstrNodeName)
        {
            if (this.m_DeviceTree != null)
            {
                if (this.deviceNode.FirmwareOK)
                {
                    UpdateTreeDiagnosisStates(deviceNode, false);
                }

                plNodeId = 0;
                pbstrNodeName = this.m_DeviceTree.Root.Name;
            }
            else
            {
                plNodeId = -1;
                pbstrNodeName = "";
            }
            return 0;
        }

        /// <summary>
        /// return the first sub node of a specified node.  
        /// </summary>
        /// <param name="bstrParentNodeName">The parent node name from where to look for a first child</param>
        /// <param name="plNodeId">the first child node id</param>
        /// <param name="pbstrNodeName">the first child node name</param>
        /// <returns>HR value</returns>
        public int GetFirstSubNode(string bstrParentNodeName, out long plNodeId, out string pbstrNodeName)
        {
            plNodeId = -1;
            pbstrNodeName = "";

            if (bstrParentNodeName.Length > 0)
            {
                CoreAdapterDeviceNode currentNode = null;
                if (bstrParentNodeName.Length > 2)
                {
                    currentNode = m_DeviceTree.SearchNode(bstrParentNodeName, this.m_DeviceTree.Root);
                }
                else
                {
                    currentNode = this.m_DeviceTree.SearchNode(Int32.Parse(bstrParentNodeName), m_DeviceTree.Root);
                }

                if (currentNode != null)
                {
                    if (currentNode.Children.Count > 0)
                    {
                        plNodeId = 0;
                        pbstrNodeName = currentNode.Children[0].Name;
                    }
                }
            }
            return 0;
        }

        public int GetNodeText(string bstrNodeName, out string pbstrNodeText)
        {
            pbstrNodeText = "";

            if (this.m_DeviceTree != null)
            {
                CoreAdapterDeviceNode currentNode = null;
                if (bstrNodeName.Length > 2)
                {
                    currentNode = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);
                }
                else
                {
                    currentNode = this.m_DeviceTree.SearchNode(Int32.Parse(bstrNodeName), m_DeviceTree.Root);
                }

                if (currentNode != null)
                {
                    pbstrNodeText = currentNode.Text;
                }
            }
            return 0;
        }

        // Other functions required by Player -> not used for this plugin at this place, but part of the Interface
        public Object GetIconList(String bstrNodeName)
        {
            return null;
        }

        public int GetNodeStateOverlay(string bstrNodeName, out int plStateOverlayId)
        {
            CoreAdapterDeviceNode currentNode = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);
            if (currentNode != null)
            {
                plStateOverlayId = currentNode.Overlay + Int32.Parse(Contents.State_Icons_Offset);
            }
            else
            {
                plStateOverlayId = -1;
            }

            return 0;
        }

        public int GetNodeTreeIcon(string bstrNodeName, out int plIconId)
        {
            CoreAdapterDeviceNode currentNode;
            if (bstrNodeName.Length > 2)
            {
                currentNode = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);
            }
            else
            {
                currentNode = this.m_DeviceTree.SearchNode(Int32.Parse(bstrNodeName), m_DeviceTree.Root);
            }
            if (currentNode != null)
            {
                plIconId = currentNode.ActiveIcon + Int32.Parse(Contents.Icons_Offset);
            }
            else
            {
                plIconId = -1;
            }

            return 0;
        }

        public int CallMenuItemHandler(string iname, Int32 lMenuItemId, ref Object parameter1, ref Object parameter2, ref Object parameter3, ref Object parameter4)
        {
            CoreAdapterContextMenuTree tree = null;
            PlatformManagerCoreAdapterContextMenuNode node = null;
            RpAccessRestriction ar = RpAccessRestriction.eAccessFullyRestricted;
            Int32 cmdId = -1;

            CoreAdapterDeviceNode current = m_DeviceTree.SearchNode(iname, this.m_DeviceTree.Root);
            IHWDiagnosis currentSubItem = (IHWDiagnosis)current.CoreTreeItem;
            tree = CoreAdapterContextMenuTree.SearchContextMenuByDeviceNodeName(contextTrees, this.m_DeviceTree, iname);
            node = tree.SearchNodeByID(lMenuItemId, tree.Root);
            cmdId = node.CmdId;

            switch (cmdId)
            {
                case 0:
                    try
                    {
                        currentSubItem.SetDiagnosis(false);
                    }
                    catch (SystemException ex)
                    {
                        this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
                    }
                    break;
                case 3:
                    try
                    {
                        currentSubItem.SetDiagnosis(true);
                    }
                    catch (SystemException ex)
                    {
                        this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
                    }
                    break;


                case 1:
                    try
                    {
                        ar = deviceHandleToUse.GetAccessRestriction();

                    }
                    catch (SystemException)
                    {
                        this.MessageWrapper.Submit(new Error_Reading_Accesslevel());
                    }

                    if (ar <= RpAccessRestriction.eAccessModifyRestricted)
                    {
                        try
                        {
                            this.deviceHandleToUse.EnterRunMode();
                        }
                        catch (IOException ex)
                        {
                            this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
                        }
                    }
                    else
                    {
                        this.MessageWrapper.Submit(new Processor_Change_Failed());
                    }

                    break;

                case 2:
                    try
                    {
                        ar = deviceHandleToUse.GetAccessRestriction();
                    }
                    catch (SystemException)
                    {
                        this.MessageWrapper.Submit(new Error_Reading_Accesslevel());
                    }

                    if (ar <= RpAccessRestriction.eAccessModifyRestricted)
                    {
                        object ret1 = this.MessageWrapper.Submit(new Set_To_Idle_Mode());
                        try
                        {
                            DialogResultCode rc = (DialogResultCode)ret1;
                            if (rc == DialogResultCode.DRC_YES)
                            {
                                this.deviceHandleToUse.EnterIdleMode();
                            }
                        }
                        catch (InvalidCastException ex)
                        {
                            this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
                        }
                        catch (IOException ex)
                        {
                            this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
                        }
                    }
                    else
                    {
                        this.MessageWrapper.Submit(new Processor_Change_Failed());
                    }
                    break;
                case 4:
                    try
                    {
                        ShowDiagnosisMessages(current, currentSubItem);
                    }
                    catch (SystemException ex)
                    {
                        this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
                    }
                    break;
                case 6:
                    try
                    {
                        currentSubItem.ResetModule();
                    }
                    catch (Exception ex)
                    {
                        this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
                    }
                    break;
                case 7:
                    try
                    {
                        currentSubItem.ResetAllModules();
                    }
                    catch (Exception ex)
                    {
                        this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
                    }
                    break;
                case 8:
                    try
                    {
                        ShowIOCircuitSetup();
                    }
                    catch (SystemException ex)
                    {
                        this.MessageWrapper.Submit(new Error_Internal_Exception(ex.ToString()));
                    }
                    break;
                case 9:
                    foreach (IDiagnosticEntry iEntry in currentSubItem.DiagnosticEntries)
                    {
                        currentSubItem.ClearAcknowlegedMessage(iEntry);
                    }
                    IDictionary<IDiagnosticEntry, DiagnosisType> virtualEntries = currentSubItem.GetVirtualDiagnosisEntries();
                    if (virtualEntries != null)
                    {
                        foreach (IDiagnosticEntry entr in virtualEntries.Keys)
                        {
                            currentSubItem.ClearAcknowlegedMessage(entr);
                        }
                    }
                    UpdateTreeDiagnosisStates(deviceNode, true);
                    break;
            }




            return 0;
        }

        public int GetFirstMenuItem(string bstrNodeName, out Int32 plMenuItemId)
        {
            plMenuItemId = -1;
            CoreAdapterContextMenuTree tree = null;
            tree = CoreAdapterContextMenuTree.SearchContextMenuByDeviceNodeName(contextTrees, this.m_DeviceTree, bstrNodeName);
            CoreAdapterDeviceNode current = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);

            if (tree != null)
            {
                if (tree.Root.Children[0].Text.Equals("ID_ContextMenu_Prio2Diagnosis") || tree.Root.Children[0].Text.Equals("ID_ContextMenu_Diagnosis") || tree.Root.Children[0].Text.Equals("ID_ContextMenu_Application"))
                {

                    if (tree.Root.Children[0].Text.Equals("ID_ContextMenu_Prio2Diagnosis"))
                    {
                        if (!current.HasPrio2Diagnosis && !current.ChildHasPrio2Diagnosis)
                        {

                            if (tree.Root.Children.Count >= 2)
                            {
                                plMenuItemId = tree.Root.Children[1].Id;
                            }
                            else
                            {
                                plMenuItemId = -1;
                            }
                        }
                        else
                        {
                            plMenuItemId = tree.Root.Children[0].Id;
                        }
                    }

                    if (tree.Root.Children[0].Text.Equals("ID_ContextMenu_Application"))
                    {
                        if (!this.hasCpu)
                        {

                            if (tree.Root.Children.Count >= 2)
                            {
                                plMenuItemId = tree.Root.Children[1].Id;
                            }
                            else
                            {
                                plMenuItemId = -1;
                            }
                        }
                        else
                        {
                            plMenuItemId = tree.Root.Children[0].Id;
                        }
                    }

                    if (tree.Root.Children[0].Text.Equals("ID_ContextMenu_Diagnosis"))
                    {
                        if (!current.HasDiagnosis && !current.ChildHasDiagnosis && deviceNode.FirmwareOK == true)
                        {

                            if (tree.Root.Children.Count >= 2)
                            {
                                plMenuItemId = tree.Root.Children[1].Id;
                            }
                            else
                            {
                                plMenuItemId = -1;
                            }
                        }
                        else
                        {
                            if (deviceNode.FirmwareOK == true)
                            {
                                plMenuItemId = tree.Root.Children[0].Id;
                            }
                            else
                            {
                                if (current.CoreTreeItem.Type.Equals("Rack"))
                                {
                                    plMenuItemId = tree.Root.Children[0].Id;
                                }
                                else
                                {
                                    if (tree.Root.Children.Count >= 2)
                                    {
                                        plMenuItemId = tree.Root.Children[1].Id;
                                    }
                                    else
                                    {
                                        plMenuItemId = -1;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    plMenuItemId = tree.Root.Children[0].Id;
                }
            }
            else
            {
                plMenuItemId = -1;
            }

            return 0;
        }

        public int GetNextMenuItem(string bstrNodeName, ref Int32 plMenuItemId)
        {
            CoreAdapterContextMenuTree tree = null;
            PlatformManagerCoreAdapterContextMenuNode currentNode, nextNode;
            CoreAdapterDeviceNode current = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);
            Int32 i = 1;

            tree = CoreAdapterContextMenuTree.SearchContextMenuByDeviceNodeName(contextTrees, this.m_DeviceTree, bstrNodeName);
            if (tree != null)
            {
                nextNode = tree.SearchNodeByID(plMenuItemId + i, tree.Root);
                if (nextNode != null)
                {
                    bool found = false;
                    if (current != null)
                    {
                        if (nextNode.Text.Equals("ID_ContextMenu_Application") && !this.hasCpu)
                        {
                            i = i + 1;
                            nextNode = tree.SearchNodeByID(plMenuItemId + i, tree.Root);
                        }

                        while (!found && nextNode != null && (nextNode.Text.Equals("ID_ContextMenu_Prio2Diagnosis") || nextNode.Text.Equals("ID_ContextMenu_Diagnosis")))
                        {
                            if (nextNode.Text.Equals("ID_ContextMenu_Prio2Diagnosis"))
                            {
                                if (!current.HasPrio2Diagnosis && !current.ChildHasPrio2Diagnosis)
                                {
                                    i = i + 1;
                                    nextNode = tree.SearchNodeByID(plMenuItemId + i, tree.Root);
                                    found = false;
                                }
                                else
                                {
                                    found = true;
                                }
                            }

                            if (nextNode != null)
                            {
                                if (nextNode.Text.Equals("ID_ContextMenu_Diagnosis"))
                                {
                                    if (!current.HasDiagnosis && !current.ChildHasDiagnosis && this.deviceNode.FirmwareOK == true)
                                    {
                                        found = false;
                                        i = i + 1;
                                        nextNode = tree.SearchNodeByID(plMenuItemId + i, tree.Root);
                                    }
                                    else
                                    {
                                        if (this.deviceNode.FirmwareOK == true)
                                            found = true;
                                        else
                                        {
                                            if (current.CoreTreeItem.Type.Equals("Rack"))
                                            {
                                                found = true;
                                            }
                                            else
                                            {
                                                found = false;
                                                i = i + 1;
                                                nextNode = tree.SearchNodeByID(plMenuItemId + i, tree.Root);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (nextNode != null)
                        {
                            currentNode = tree.SearchNodeByID(plMenuItemId, tree.Root);
                            if (currentNode != null && nextNode.Parent == currentNode.Parent)
                            {
                                plMenuItemId = plMenuItemId + i;
                            }
                            else
                            {
                                plMenuItemId = -1;
                            }
                        }
                        else
                        {
                            plMenuItemId = -1;
                        }
                    }
                    else
                    {
                        plMenuItemId = -1;
                    }

                }
                else
                {
                    plMenuItemId = -1;
                }
            }
            else
            {
                plMenuItemId = -1;
            }

            return 0;
        }

        public int GetFirstSubMenuItem(string bstrNodeName, Int32 lParentMenuItemId, out Int32 plSubMenuItemId)
        {
            CoreAdapterContextMenuTree tree = null;
            PlatformManagerCoreAdapterContextMenuNode node;
            CoreAdapterDeviceNode current = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);

            tree = CoreAdapterContextMenuTree.SearchContextMenuByDeviceNodeName(contextTrees, this.m_DeviceTree, bstrNodeName);
            if (tree != null)
            {
                node = tree.SearchNodeByID(lParentMenuItemId, tree.Root);
                if (node != null)
                {
                    if (node.Children.Count >= 1)
                    {
                        Int32 i = 0;
                        if (node.Children[0].Text.Equals("ID_ContextMenu_Diagnosis") || node.Children[i].Text.Equals("ID_ContextMenu_Prio2Diagnosis") || node.Children[0].Text.Equals("ID_ContextMenu_Application"))
                        {
                            plSubMenuItemId = -1;
                            if (node.Children[0].Text.Equals("ID_ContextMenu_Application"))
                            {
                                if (!this.hasCpu)
                                {
                                    plSubMenuItemId = -1;
                                }
                                else
                                {
                                    plSubMenuItemId = node.Children[0].Id;
                                }
                            }
                            if (node.Children[0].Text.Equals("ID_ContextMenu_Diagnosis") || node.Children[i].Text.Equals("ID_ContextMenu_Prio2Diagnosis"))
                            {
                                bool found = false;
                                while (!found && i <= node.Children.Count - 1 && (node.Children[i].Text.Equals("ID_ContextMenu_Diagnosis") || node.Children[i].Text.Equals("ID_ContextMenu_Prio2Diagnosis")))
                                {
                                    if (node.Children[i].Text.Equals("ID_ContextMenu_Prio2Diagnosis"))
                                    {
                                        if (!current.HasPrio2Diagnosis && !current.ChildHasPrio2Diagnosis)
                                        {
                                            found = false;
                                            i = i + 1;
                                        }
                                        else
                                        {
                                            found = true;
                                        }
                                    }

                                    if (i <= node.Children.Count - 1 && node.Children[i].Text.Equals("ID_ContextMenu_Diagnosis"))
                                    {
                                        if (!current.HasDiagnosis && !current.ChildHasDiagnosis && this.deviceNode.FirmwareOK == true)
                                        {
                                            found = false;
                                            i = i + 1;
                                        }
                                        else
                                        {
                                            if (this.deviceNode.FirmwareOK == true)
                                                found = true;
                                            else
                                            {
                                                if (current.CoreTreeItem.Type.Equals("Rack"))
                                                {
                                                    found = true;
                                                }
                                                else
                                                {
                                                    found = false;
                                                    i = i + 1;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (node == null)
                                {
                                    plSubMenuItemId = -1;
                                }
                                else
                                {
                                    plSubMenuItemId = node.Children[i].Id;
                                }
                            }
                        }
                        else
                        {
                            plSubMenuItemId = node.Children[0].Id;
                        }
                    }
                    else
                    {
                        plSubMenuItemId = -1;
                    }
                }
                else
                {
                    plSubMenuItemId = -1;
                }
            }
            else
            {
                plSubMenuItemId = -1;
            }

            return 0;
        }

        public int GetMenuItemAttribute(string bstrNodeName, Int32 lMenuItemId, Int32 lItemAttribute, out object vaAttribute)
        {
            CoreAdapterContextMenuTree tree = CoreAdapterContextMenuTree.SearchContextMenuByDeviceNodeName(contextTrees, this.m_DeviceTree, bstrNodeName);
            CoreAdapterDeviceNode current = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);
            if (tree != null)
            {
                PlatformManagerCoreAdapterContextMenuNode node = tree.SearchNodeByID(lMenuItemId, tree.Root);
                if (node != null)
                {
                    switch (lItemAttribute)
                    {
                        case 0:
                            string res = Resources.Contents.ResourceManager.GetString(node.Text);
                            if (res != null)
                            {
                                vaAttribute = res;
                            }
                            else
                            {
                                vaAttribute = node.Text;
                            }
                            break;
                        case 1:
                            if (this.firmwareUpToDate)
                            {
                                if (node.Text == "ID_ContextMenu_Prio2Diagnosis")
                                {
                                    Int32 state;
                                    this.m_GlobalStateProvider.GetGlobalState(GlobalState.eMeasurementState, out state);
                                    if (state == 1)
                                    {
                                        node.State = 0;
                                    }
                                    else
                                    {
                                        if (current.CoreTreeItem.Type == "Channel")
                                        {
                                            IHWDiagnosis currentSubItem = current.CoreTreeItem as IHWDiagnosis;
                                            if (currentSubItem != null)
                                            {
                                                if (currentSubItem.DiagnosisInfo.Prio2Possible)
                                                {
                                                    node.State = 1;
                                                }
                                                else
                                                {
                                                    node.State = 0;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            node.State = 1;
                                        }
                                    }
                                }
                                if (node.CmdId == 4 || node.CmdId == 6 || node.CmdId == 7)
                                {
                                    if (current.Status != DiagnosticStatus.Unset || current.StatusForeign != DiagnosticStatus.Unset)
                                    {
                                        node.State = 1;
                                    }
                                    else
                                    {
                                        node.State = 0;
                                    }
                                }
                                if (node.CmdId == 6 || node.CmdId == 7)
                                {
                                    if (current.Status == DiagnosticStatus.Shutdown || current.StatusForeign == DiagnosticStatus.ShutdownFromChild)
                                    {
                                        node.State = 1;
                                    }
                                    else
                                    {
                                        node.State = 0;
                                    }
                                }
                                if (node.CmdId == 1)
                                {
                                    try
                                    {
                                        int mode = this.deviceHandleToUse.ReadProcessorMode() & 0x000000FF;
                                        if (mode == 1)
                                        {
                                            node.State = 1;
                                        }
                                        else
                                        {
                                            node.State = 0;
                                        }
                                    }
                                    catch (SystemException)
                                    {
                                        this.MessageWrapper.Submit(new Error_Reading_Processor_Mode());
                                        node.State = 0;
                                    }
                                }
                                if (node.CmdId == 2)
                                {
                                    try
                                    {
                                        int mode = this.deviceHandleToUse.ReadProcessorMode() & 0x000000FF;
                                        switch (mode)
                                        {
                                            case 0x00000004://CORE_PROCESSOR_MODE_FLASH_RUN:
                                                node.State = 1;
                                                break;
                                            case 0x00000008://CORE_PROCESSOR_MODE_RAM_RUN:
                                                node.State = 1;
                                                break;
                                            default:
                                                node.State = 0;
                                                break;
                                        }
                                    }
                                    catch (SystemException)
                                    {
                                        this.MessageWrapper.Submit(new Error_Reading_Processor_Mode());
                                        node.State = 0;
                                    }
                                }

                                if ((node.CmdId == 0 || node.CmdId == 3) && current != null && current.CoreTreeItem.Type == "Channel")
                                {
                                    if (node.CmdId == 0)
                                    {
                                        IHWDiagnosis currentSubItem = current.CoreTreeItem as IHWDiagnosis;
                                        if (currentSubItem != null)
                                        {
                                            if (currentSubItem.DiagnosisInfo.Prio2Disabled)
                                            {
                                                node.State = 0;
                                            }
                                            else
                                            {
                                                node.State = 1;
                                            }
                                        }
                                        else
                                        {
                                            node.State = 0;
                                        }
                                    }

                                    if (node.CmdId == 3)
                                    {
                                        IHWDiagnosis currentSubItem = current.CoreTreeItem as IHWDiagnosis;
                                        if (currentSubItem != null)
                                        {
                                            if (currentSubItem.DiagnosisInfo.Prio2Disabled)
                                            {
                                                node.State = 1;
                                            }
                                            else
                                            {
                                                node.State = 0;
                                            }
                                        }
                                        else
                                        {
                                            node.State = 0;
                                        }
                                    }
                                }

                            }
                            else
                            {

                                //Menüs sind gecheckt
                                node.State = 0;
                                if (node.CmdId == 7)
                                {
                                    node.State = 1;
                                }
                                if (node.CmdId == 5)
                                {
                                    node.State = 1;
                                }
                                if (node.Text.Equals("ID_ContextMenu_Processor_Mode"))
                                {
                                    node.State = 1;
                                }
                                if (current != null)
                                {
                                    if (current.Type.Equals("Device"))
                                    {
                                        if (node.Text.Equals("ID_ContextMenu_Diagnosis"))
                                        {
                                            node.State = 1;
                                        }
                                    }
                                }
                                if (node.CmdId == 1 || node.CmdId == 2)
                                {
                                    if (node.CmdId == 1)
                                    {
                                        try
                                        {
                                            int mode = this.deviceHandleToUse.ReadProcessorMode() & 0x000000FF;
                                            if (mode == 1)
                                            {
                                                node.State = 1;
                                            }
                                            else
                                            {
                                                node.State = 0;
                                            }
                                        }
                                        catch (SystemException)
                                        {
                                            this.MessageWrapper.Submit(new Error_Reading_Processor_Mode());
                                            node.State = 0;
                                        }
                                    }
                                    if (node.CmdId == 2)
                                    {
                                        try
                                        {
                                            int mode = this.deviceHandleToUse.ReadProcessorMode() & 0x000000FF;
                                            switch (mode)
                                            {
                                                case 0x00000004://CORE_PROCESSOR_MODE_FLASH_RUN:
                                                    node.State = 1;
                                                    break;
                                                case 0x00000008://CORE_PROCESSOR_MODE_RAM_RUN:
                                                    node.State = 1;
                                                    break;
                                                default:
                                                    node.State = 0;
                                                    break;
                                            }
                                        }
                                        catch (SystemException)
                                        {
                                            this.MessageWrapper.Submit(new Error_Reading_Processor_Mode());
                                            node.State = 0;
                                        }
                                    }
                                }
                            }
                            vaAttribute = node.State;
                            break;
                        case 2:
                            vaAttribute = node.Id;
                            break;
                        case 3:
                            vaAttribute = node.Type;
                            break;
                        case 4:
                            vaAttribute = node.Guid;
                            break;
                        case 5:
                            vaAttribute = 1;
                            break;
                        case 6:
                            if (current != null)
                            {
                                if (current.DefaultMethodCmdID == node.CmdId)
                                {
                                    vaAttribute = 1;
                                }
                                else
                                {
                                    vaAttribute = 0;
                                }
                            }
                            else
                            {
                                vaAttribute = 0;
                            }
                            break;
                        default:
                            vaAttribute = -1;
                            break;
                    }
                }
                else
                {
                    vaAttribute = -1;
                }
            }
            else
            {
                vaAttribute = -1;
            }

            return 0;
        }

        public int GetNextSubMenuItem(string bstrNodeName, Int32 lParentMenuItemId, ref Int32 plSubMenuItemId)
        {
            CoreAdapterContextMenuTree tree = CoreAdapterContextMenuTree.SearchContextMenuByDeviceNodeName(contextTrees, this.m_DeviceTree, bstrNodeName);
            if (tree != null)
            {
                PlatformManagerCoreAdapterContextMenuNode node = tree.SearchNodeByID(lParentMenuItemId, tree.Root);
                if (node != null)
                {
                    int next = node.Children.IndexOf(tree.SearchNodeByID(plSubMenuItemId, tree.Root)) + 1;
                    if (next > 0 && node.Children.Count > next)
                    {
                        plSubMenuItemId = node.Children[next].Id;
                    }
                    else
                    {
                        plSubMenuItemId = -1;
                    }
                }
                else
                {
                    plSubMenuItemId = -1;
                }
            }
            else
            {
                plSubMenuItemId = -1;
            }
            return 0;
        }

        // Returns node attributes
        //
        // bstrNodeName         = Node name from which attributes have to set 
        // lNodeAttribute       = value of nodeattribute
        // pvaAttribute         = value of attribute
        public int GetNodeAttribute(string bstrNodeName, Int32 lNodeAttribute, out object pvaAttribute)
        {
            pvaAttribute = null;
            switch ((NodeAttribute)lNodeAttribute)
            {
                case NodeAttribute.lTreeMenuItemIcon:
                    CoreAdapterDeviceNode current = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);
                    if (current != null)
                    {
                        //sets the StateOverlay
                        pvaAttribute = current.Overlay + Int32.Parse(Contents.State_Icons_Offset);
                    }
                    break;
                case NodeAttribute.lNodeToolTipText:
                    CoreAdapterDeviceNode currentNode = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);
                    if (currentNode != null)
                    {
                        pvaAttribute = " ";

                        if (currentNode.HasDiagnosis)
                        {
                            switch (currentNode.Status)
                            {
                                case DiagnosticStatus.Shutdown:
                                    pvaAttribute = "Status: " + DiagnosticStatus.Shutdown.ToString();
                                    break;
                                case DiagnosticStatus.Ack:
                                    pvaAttribute = "Status: Acknowledged";
                                    break;
                                case DiagnosticStatus.Triggered:
                                    pvaAttribute = "Status: " + DiagnosticStatus.Triggered.ToString();
                                    break;
                                case DiagnosticStatus.Unset:
                                    if (currentNode.StatusForeign != DiagnosticStatus.Unset)
                                    {
                                        switch (currentNode.StatusForeign)
                                        {
                                            case DiagnosticStatus.ShutdownFromChild:
                                                {
                                                    pvaAttribute = "Status: Child in Shutdown";
                                                    break;
                                                }
                                            case DiagnosticStatus.Shutdown:
                                                {
                                                    pvaAttribute = "Status: Parent-Module in Shutdown";
                                                    break;
                                                }
                                            case DiagnosticStatus.Ack:
                                                {
                                                    pvaAttribute = "Status: Child Acknowledged";
                                                    break;
                                                }
                                            case DiagnosticStatus.Triggered:
                                                {
                                                    pvaAttribute = "Status: Child Triggered";
                                                    break;
                                                }
                                        }
                                    }
                                    else
                                    {
                                        pvaAttribute = "Status: OK";
                                    }

                                    break;
                            }
                        }
                        else
                        {
                            if (currentNode.StatusForeign != DiagnosticStatus.Unset)
                            {
                                switch (currentNode.StatusForeign)
                                {
                                    case DiagnosticStatus.ShutdownFromChild:
                                        {
                                            pvaAttribute = "Status: Child in Shutdown";
                                            break;
                                        }
                                    case DiagnosticStatus.Ack:
                                        {
                                            pvaAttribute = "Status: Child Acknowledged";
                                            break;
                                        }
                                    case DiagnosticStatus.Triggered:
                                        {
                                            pvaAttribute = "Status: Child Triggered";
                                            break;
                                        }
                                    case DiagnosticStatus.Shutdown:
                                        {
                                            pvaAttribute = "Status: Parent-Module in Shutdown";
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                pvaAttribute = "Status: No Diagnosis available";
                            }
                        }
                        if (!currentNode.FirmwareOK)
                        {
                            pvaAttribute = pvaAttribute + " Warning: Firmware out-of-date!";
                        }

                    }
                    break;
                case NodeAttribute.lExpanded:
                    pvaAttribute = "0";
                    CoreAdapterDeviceNode current2 = m_DeviceTree.SearchNode(bstrNodeName, this.m_DeviceTree.Root);
                    if (current2 != null)
                    {
                        if (current2.IsExpanded)
                            pvaAttribute = "1";

                    }
                    break;
                }
            return 0;
        }

        public void GetNodeContextMenu(string bstrNodeName, out Int32 plCobtextMenuId)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Int32 GetNodePropertyPageArray(string bstrNodeName, out Object pvaGuidArray)
        {
            pvaGuidArray = null;
            return 0;
        }

        public void SetIconList(string bstrNodeName, object pVal)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int SetMenuItemAttribute(string bstrNodeName, Int32 lMenuItemId, Int32 lItemAttribute, object vaAttribute)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Int32 SetNodeAttribute(string bstrNodeName, Int32 lNodeAttribute, Object vaAttribute)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion

        #region IDevicePreferences
        public void CancelDevicePreferences()
        {
            if (this.m_DevicePrefCtrl.Control.Controls.Count > 0)
            {
                Control[] tmp;
                tmp = this.m_DevicePrefCtrl.Control.Controls.Find("Checkbox_IOCircuit", true);
                CheckBox chb = (CheckBox)tmp[0];
                if (chb != null)
                {
                    chb.Checked = m_DevicePrefCtrl.Check_IOCircuit;
                }
            }
        }

        public void CommitDevicePreferences()
        {
            if (this.m_DevicePrefCtrl.Control.Controls.Count > 0)
            {
                Control[] tmp;
                tmp = this.m_DevicePrefCtrl.Control.Controls.Find("Checkbox_IOCircuit", true);
                CheckBox chb = (CheckBox)tmp[0];
                if (chb != null)
                {
                    m_DevicePrefCtrl.Check_IOCircuit = chb.Checked;
                }
            }
        }

        public Object GetDevicePreferencesDialog()
        {
            return m_DevicePrefCtrl.Control;
        }
        #endregion

        #region BasePlatform
        public string GetDeviceName()
        {
            if (m_DeviceTree != null)
            {
                return m_DeviceTree.Root.Children[0].Text;
            }
            return Contents.IDS_ERROR_PFNAME;
        }

        private void UnregisterHardwareItemEvents(CoreAdapterDeviceNode node)
        {
            if (node.CoreTreeItem != null)
            {
                try
                {
                    node.CoreTreeItem.NameChanged -= EventHandler_NameChanged;
                    IHWDiagnosis diagnosisTreeItem = (node.CoreTreeItem as IHWDiagnosis);
                    if (diagnosisTreeItem != null && diagnosisTreeItem.DiagnosisInfo.DiagnosePossible)
                    {
                        diagnosisTreeItem.HWDiagnosis -= OnDiagnosis;
                    }
                }
                catch (Exception)
                {
                }
            }
            foreach (CoreAdapterDeviceNode child in node.Children)
            {
                UnregisterHardwareItemEvents(child);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                lock (SyncRoot)
                {
                    this.m_GlobalStateProvider = null;

                    this.contextTrees = null;

                    this.lvwColumnSorter = null;

                    xmlParser = null;

                    if (this.deviceHandleToUse != null)
                    {
                        try
                        {
                            this.deviceHandleToUse.OnProcessorModeChanged -= new EventHandler(this.OnProcessorStateChange);
                            this.deviceHandleToUse.OnSystemInvisible -= this.handle_OnSystemInvisible;
                            UnregisterHardwareItemEvents(this.m_DeviceTree.Root);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    this.m_DeviceTree = null;

                    if (this.deviceHandleToUse != null)
                    {
                        if (this.deviceHandleToUse.Owner.Equals(PlatformManagementConstants.s_ManagedByPlatform))
                        {
                            this.deviceHandleToUse.Dispose();
                        }

                        this.deviceHandleToUse = null;
                    }

                    if (this.frameIOCircuit != null)
                    {
                        if (this.frameIOCircuit.InvokeRequired)
                        {
                            this.frameIOCircuit.Invoke(this.closeIOCircuitDelegater);
                            this.frameIOCircuit = null;
                            this.m_DevicePrefCtrl = null;
                        }
                        else
                        {
                            this.frameIOCircuit.Close();
                            this.frameIOCircuit = null;
                            this.m_DevicePrefCtrl = null;
                        }
                    }

                    if (this.m_DiagnosticDialog != null)
                    {
                        if (this.m_DiagnosticDialog.InvokeRequired)
                        {
                            this.m_DiagnosticDialog.Invoke(this.closeDiagnosisDialogDelegater);
                            this.m_DiagnosticDialog = null;
                            this.diagnosisButtons = null;
                            this.diagnosisListview = null;
                        }
                        else
                        {
                            this.m_DiagnosticDialog.Close();
                            this.m_DiagnosticDialog = null;
                            this.diagnosisButtons = null;
                            this.diagnosisListview = null;
                        }
                    }

                    if (this.MessageWrapper != null)
                    {
                        this.MessageWrapper.Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region IPlatformTreeItem Members

        public int AddSubNode(string bstrParentNodeName, object punkChild)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public string GetPlatformName()
        {
            return m_PlatformObjectName;
        }

        public int RemoveSubNode(string bstrParentNodeName, object punkChild, int bRemoveChilds)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int SetPlatformName(string bstrPlatformName)
        {
            m_PlatformObjectName = bstrPlatformName;
            return 0;
        }
        #endregion

        #region IPlaformObjectEvents
        public override event EventHandler<EventArgs> OnRecreate;

        public override bool AddProperty(PlatformProperty propertyType, object property)
        {
            if (this.m_Properties != null)
            {
                this.m_Properties.Add(propertyType, property);
                return true;
            }
            return false;
        }

        public override bool Deserialize(object stream)
        {
            return false;
        }

        public override bool GetProperty(PlatformProperty propertyType, out object property)
        {
            property = null;
            if (m_Properties.ContainsKey(propertyType))
            {
                property = m_Properties[propertyType];
                return true;
            }
            return false;
        }

        protected override int GetSubModuleNumber()
        {
            return Int32.Parse(Contents.SUB_MODUL_NUMBER);
        }

        public override object PoInternalInterfaces
        {
            get
            {
                return this;
            }
        }

        public override PlatformType ProvidedPlatformType
        {
            get
            {
                return PlatformType.RAPID_PRO_PLATFORM;
            }
        }

        public override string PoName
        {
            get
            {
                return m_PlatformObjectName;
            }
            set
            {
                m_PlatformObjectName = value;
            }
        }

        public override event EventHandler<EventArgs> OnUpdate;

        public override event EventHandler<UpdatePlatformEventArgs> OnUpdateNode;

        public override bool RemoveProperty(PlatformProperty propertyType)
        {
            if (m_Properties.ContainsKey(propertyType))
            {
                m_Properties.Remove(propertyType);
                return true;
            }
            return false;
        }

        public override bool Serialize(object stream)
        {
            return false;
        }

        public override bool SetProperty(PlatformProperty propertyType, object property)
        {
            if (m_Properties.ContainsKey(propertyType))
            {
                m_Properties[propertyType] = property;
                return true;
            }
            return false;
        }
        #endregion

        public override string PoDisplayName { get => GetDeviceName(); set { } }

        public override object[] ProvideWizardPages(WizardPurpose purpose, int commandID)
        {
            return new object[] { this };
        }

        public object GetConfigTreeItem(string selectedNode, out bool bReadonly)
        {
            bReadonly = false;
            return null;
        }

        public object GetTreeItem(string selectedNode, out bool bReadonly)
        {
            Int32 state;
            if (this.m_GlobalStateProvider != null)
            {
                this.m_GlobalStateProvider.GetGlobalState(GlobalState.eMeasurementState, out state);
            }
            else
            {
                state = 1;
            }
            if (state == 1)
            {
                bReadonly = true;
            }
            else
            {
                bReadonly = false;
            }
            CoreAdapterDeviceNode node = m_DeviceTree.SearchNode(selectedNode, this.m_DeviceTree.Root);

            ConfigureMountingParameters(node);
            if (node != null)
            {
                return node.CoreTreeItem;
            }

            return null;
        }

        public void ConfigurationIsDirty(object sender, object arguments)
        {
            if (this.m_DeviceTree != null)
            {
                Int32 state;
                if (this.m_GlobalStateProvider != null)
                {
                    this.m_GlobalStateProvider.GetGlobalState(GlobalState.ioCircuitReady, out state);
                }
                else
                {
                    state = 1;
                }
                if (!this.m_DevicePrefCtrl.Check_IOCircuit || state != 0)
                {
                    IMountingParameters mp = arguments as IMountingParameters;
                    if (mp != null)
                    {
                        mp.WriteMountingParameters();
                        mp.SetReadOnly();
                    }
                }

                IHardwareItem Item = arguments as IHardwareItem;

                Item.WriteConfiguration();

                CoreAdapterDeviceNode node = this.m_DeviceTree.SearchNode(Item, this.m_DeviceTree.Root);
                switch (node.CoreTreeItem.Type)
                {
                    case "System":
                        {
                            if (node.Text != node.CoreTreeItem.Name)
                            {
                                String oldName = node.Text;
                                node.Text = node.CoreTreeItem.Name;
                                OnUpdateNode.Invoke(this, new UpdatePlatformEventArgs(oldName, node.Name));
                            }
                        }
                        break;
                    case "Rack":
                        {
                            if (node.Text != node.CoreTreeItem.Name)
                            {
                                String oldName = node.Text;
                                node.Text = node.CoreTreeItem.Name;
                                OnUpdateNode.Invoke(this, new UpdatePlatformEventArgs(oldName, node.Name));
                            }
                        }
                        break;
                    case "Board":
                        {
                            Int32 i = node.Text.LastIndexOf(" (" + Contents.IDS_Layer + ": " + node.CoreTreeItem.Layer.ToString() + ")");
                            String s = node.CoreTreeItem.Name + node.Text.Substring(i, node.Text.Length - i);
                            if (node.Text != s)
                            {
                                String oldName = node.Text;
                                node.Text = s;
                                OnUpdateNode.Invoke(this, new UpdatePlatformEventArgs(oldName, node.Name));
                            }
                        }
                        break;
                    case "Channel":
                        {
                            if(node.Text != node.CoreTreeItem.Name)
                            {
                                String oldName = node.Text;
                                node.Text = node.CoreTreeItem.Name;
                                OnUpdateNode.Invoke(this, new UpdatePlatformEventArgs(oldName, node.Name));
                            }
                        }
                        break;
                }
            }
        }



        public object GetTreeItemParent(object TreeItem)
        {
            Object parent = null;
            IHardwareItem hwItem = TreeItem as IHardwareItem;
            if (hwItem != null)
            {
                parent = hwItem.Parent;
            }
            return parent;
        }

        public void SetTraybarProvider(ITraybarProvider trayProvider)
        {
            this.m_TraybarProvider = trayProvider;
        }

        #endregion

    }
}
