/*
 * A WinForms user control for building an ordered, checkable stack of channel processors. On load
 * it fills the left tree with processor types and their processors, fetched through MOMPortal.
 * When IsAppend is false, it also rebuilds the right-hand checked list from the XML in
 * sChannelProcessorsLinkXml. Each list entry is a NameValuePair whose Value is a Hashtable holding
 * a processor's row fields plus a "ProcessorRuntimeArgs" XML string; adding, reordering, checking
 * and property editing all work on that Hashtable. GetChannelProcessors serializes the list back
 * into one channelProcessors document and stores it in sChannelProcessorsLinkXml, so MOMPortal and
 * these public fields must be set before the control loads.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Xml;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using SelsaRo.AIF.MOM.MOMIntegrationPortal;

namespace SelsaRo.AIF.MOM.ChannelProcessorsConfiguration
{
	public class ProcessorsConfiguration : System.Windows.Forms.UserControl
	{
        
        ArrayList processors = new ArrayList();

        /// <summary>
        /// With this left null, LoadChannelProcessorsTypes returns at once and GetChannelProcessor
        /// returns null, so both the tree and the rebuilt list stay empty.
        /// </summary>
        public IMOMIntegrationPortalForClient MOMPortal = null;//AIF门户接口
        /// <summary>
        /// When true, Load and ReLoad leave the selected list empty instead of parsing
        /// sChannelProcessorsLinkXml.
        /// </summary>
        public bool IsAppend = true;
        /// <summary>
        /// Read by ParseChannelProcessorsXml as a channelProcessors root with processor children
        /// carrying id, name and enabled attributes; overwritten by every GetChannelProcessors
        /// call.
        /// </summary>
        public string sChannelProcessorsLinkXml = "";
        /// <summary>
        /// Combined with a processor's DesigntimeArgs by Common.BuildProcessorParams before a
        /// plugin is invoked.
        /// </summary>
        public Hashtable systemParams = null;//平台参数，用于传给处理器界面插件
        /// <summary>
        /// Passed unchanged to the plugin calls in butSel_Click and butProperty_Click.
        /// </summary>
        public string sChannelID = "";
        public bool IsIB = false;
        
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private GroupBox groupBox3;
        private GroupBox groupBox2;
        private Button butSel;
        private Button butUp;
        private Button butDown;
        private CheckedListBox chlSelectedProcessors;
        private Button butDel;
        private TreeView tvProcessors;
        private ImageList imageList1;
        private Button butProperty;

		public ProcessorsConfiguration()
		{
			// This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Assigned here because the designer code does not attach it; the node image indices
            // 0, 1 and 2 set while loading refer into this list.
            tvProcessors.ImageList = this.imageList1;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProcessorsConfiguration));
            this.butSel = new System.Windows.Forms.Button();
            this.butUp = new System.Windows.Forms.Button();
            this.butDown = new System.Windows.Forms.Button();
            this.chlSelectedProcessors = new System.Windows.Forms.CheckedListBox();
            this.butDel = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tvProcessors = new System.Windows.Forms.TreeView();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.butProperty = new System.Windows.Forms.Button();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // butSel
            // 
            this.butSel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.butSel.Location = new System.Drawing.Point(232, 24);
            this.butSel.Name = "butSel";
            this.butSel.Size = new System.Drawing.Size(32, 32);
            this.butSel.TabIndex = 13;
            this.butSel.Text = "-->";
            this.butSel.Click += new System.EventHandler(this.butSel_Click);
            // 
            // butUp
            // 
            this.butUp.Image = ((System.Drawing.Image)(resources.GetObject("butUp.Image")));
            this.butUp.Location = new System.Drawing.Point(312, 192);
            this.butUp.Name = "butUp";
            this.butUp.Size = new System.Drawing.Size(32, 24);
            this.butUp.TabIndex = 11;
            this.butUp.Click += new System.EventHandler(this.butUp_Click);
            // 
            // butDown
            // 
            this.butDown.Image = ((System.Drawing.Image)(resources.GetObject("butDown.Image")));
            this.butDown.Location = new System.Drawing.Point(280, 192);
            this.butDown.Name = "butDown";
            this.butDown.Size = new System.Drawing.Size(32, 24);
            this.butDown.TabIndex = 10;
            this.butDown.Click += new System.EventHandler(this.butDown_Click);
            // 
            // chlSelectedProcessors
            // 
            this.chlSelectedProcessors.Location = new System.Drawing.Point(280, 24);
            this.chlSelectedProcessors.Name = "chlSelectedProcessors";
            this.chlSelectedProcessors.Size = new System.Drawing.Size(200, 169);
            this.chlSelectedProcessors.TabIndex = 9;
            this.chlSelectedProcessors.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chlSelectedProcessors_ItemCheck);
            // 
            // butDel
            // 
            this.butDel.Image = ((System.Drawing.Image)(resources.GetObject("butDel.Image")));
            this.butDel.Location = new System.Drawing.Point(392, 192);
            this.butDel.Name = "butDel";
            this.butDel.Size = new System.Drawing.Size(32, 24);
            this.butDel.TabIndex = 14;
            this.butDel.Click += new System.EventHandler(this.butDel_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.butProperty);
            this.groupBox3.Location = new System.Drawing.Point(272, 8);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(216, 216);
            this.groupBox3.TabIndex = 16;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "通道处理器栈";
            // 
            // tvProcessors
            // 
            this.tvProcessors.ImageIndex = -1;
            this.tvProcessors.Location = new System.Drawing.Point(8, 16);
            this.tvProcessors.Name = "tvProcessors";
            this.tvProcessors.SelectedImageIndex = -1;
            this.tvProcessors.Size = new System.Drawing.Size(200, 192);
            this.tvProcessors.TabIndex = 12;
            this.tvProcessors.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvProcessors_MouseDown);
            this.tvProcessors.DoubleClick += new System.EventHandler(this.tvProcessors_DoubleClick);
            this.tvProcessors.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvProcessors_AfterSelect);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tvProcessors);
            this.groupBox2.Location = new System.Drawing.Point(8, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(216, 216);
            this.groupBox2.TabIndex = 15;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "处理器资源";
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // butProperty
            // 
            this.butProperty.Image = ((System.Drawing.Image)(resources.GetObject("butProperty.Image")));
            this.butProperty.Location = new System.Drawing.Point(80, 184);
            this.butProperty.Name = "butProperty";
            this.butProperty.Size = new System.Drawing.Size(32, 24);
            this.butProperty.TabIndex = 14;
            this.butProperty.Click += new System.EventHandler(this.butProperty_Click);
            // 
            // ProcessorsConfiguration
            // 
            this.Controls.Add(this.butDel);
            this.Controls.Add(this.butSel);
            this.Controls.Add(this.butUp);
            this.Controls.Add(this.butDown);
            this.Controls.Add(this.chlSelectedProcessors);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Name = "ProcessorsConfiguration";
            this.Size = new System.Drawing.Size(496, 232);
            this.Load += new System.EventHandler(this.ProcessorsConfiguration_Load);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
        /// <summary>
        /// Reads and writes the static Common.sPlugInDir, so a value set through one instance is
        /// seen by every user of Common.
        /// </summary>
        public string PlugInDir
        {
            get
            {
                return Common.sPlugInDir;
            }
            set
            {
                Common.sPlugInDir = value;
            }
        }
        /// <summary>
        /// The tree is always filled; the list is only rebuilt from saved XML when an existing
        /// configuration is being edited.
        /// </summary>
        private void ProcessorsConfiguration_Load(object sender, System.EventArgs e)
        {
            LoadChannelProcessorsTypes();

            if (!IsAppend)
            {
                LoadChannelProcessors();
            }
        }
        /// <summary>
        /// Adds one root node per row of the first returned table, tagged ChannelProcessorType, and
        /// loads that type's processors straight away, so there is one portal call per type. A null
        /// DataSet shows the portal's error text only if it is non-empty.
        /// </summary>
        private void LoadChannelProcessorsTypes()
        {

            if (MOMPortal == null)
            {
                return;
            }
            DataSet ds = MOMPortal.GetChannelProcessorTypes();
            if (ds == null)
            {
                string sErrMsg = MOMPortal.GetError("GetChannelProcessorTypes");
                if (sErrMsg != null && sErrMsg.Length > 0)
                {
                    MessageBox.Show(sErrMsg);
                }
                return;
            }
            DataTable dt = ds.Tables[0];

            if (dt == null)
            {
                return;
            }
            TreeNode node;
            Hashtable ht;
            CommonNodeTag nodeTag;
            TreeNodeTagInfo ti;
            foreach (DataRow dr in dt.Rows)
            {
                node = new TreeNode(dr["ProcessorTypeName"] as string);
                ht = Common.DataRowToHashtable(dr);
                nodeTag = new CommonNodeTag(ht);
                ti = new TreeNodeTagInfo(TreeNodeType.ChannelProcessorType, nodeTag);
                node.Tag = ti;
                // Type nodes show image 0 normally and image 1 while selected; processor nodes
                // below use image 2 for both.
                node.ImageIndex = 0;
                node.SelectedImageIndex = 1;
                this.tvProcessors.Nodes.Add(node);
                LoadChannelProcessors(node);
            }
        }

        /// <summary>
        /// Adds one child per processor row under a type node, tagged ChannelProcessor. The type's
        /// Hashtable comes from the node tag, and an empty or missing tag adds nothing.
        /// </summary>
        private void LoadChannelProcessors(TreeNode parentNode)
        {
            Hashtable ht = Common.GetRealNodeTagObject(parentNode);
            if (ht == null || ht.Count == 0)
            {
                return;
            }
            // The unboxing cast only succeeds if the type row's ID value is stored as an int.
            DataSet ds = MOMPortal.GetChannelProcessors((int)ht["ID"]);
            if (ds == null)
            {
                string sErrMsg = MOMPortal.GetError("GetChannelProcessors");
                if (sErrMsg != null && sErrMsg.Length > 0)
                {
                    MessageBox.Show(sErrMsg);
                }
                return;
            }
            DataTable dt = ds.Tables[0];

            if (dt == null)
            {
                return;
            }
            TreeNode node;
            Hashtable ht2;
            CommonNodeTag nodeTag;
            TreeNodeTagInfo ti;
            foreach (DataRow dr in dt.Rows)
            {
                node = new TreeNode(dr["ProcessorName"] as string);

                ht2 = Common.DataRowToHashtable(dr);
                nodeTag = new CommonNodeTag(ht2);
                ti = new TreeNodeTagInfo(TreeNodeType.ChannelProcessor, nodeTag);
                node.Tag = ti;
                node.ImageIndex = 2;
                node.SelectedImageIndex = 2;
                parentNode.Nodes.Add(node);

            }
        }

        /// <summary>
        /// Kept as a separate overload from the tree loader above; it only delegates to the XML
        /// parser.
        /// </summary>
        private void LoadChannelProcessors()
        {
            ParseChannelProcessorsXml();
        }
        /// <summary>
        /// For each processor element, fetches the processor's current row from the portal by id,
        /// attaches the element's own outer XML as ProcessorRuntimeArgs, and appends it to the list
        /// in document order. Ids that return no row are skipped. Any exception shows its message
        /// and ends the loop, but entries added before it stay in the list.
        /// </summary>
        private void ParseChannelProcessorsXml()
        {
            if (sChannelProcessorsLinkXml != null && sChannelProcessorsLinkXml.Trim().Length > 0)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, loading does not fetch DTDs or external entities named in
                    // the string.
                    doc.XmlResolver = null;
                    doc.LoadXml(sChannelProcessorsLinkXml);

                    // The absolute path only matches processor elements that sit directly under a
                    // channelProcessors root.
                    XmlNodeList list = doc.DocumentElement.SelectNodes("/channelProcessors/processor");
                    if (list != null)
                    {
                        string sPID;
                        string sPName;
                        string sProcessorRuntimeArgs;
                        Hashtable ht;
                        NameValuePair nvp;
                        string sEnabled;
                        bool bEnabled;
                        foreach (XmlNode node in list)
                        {
                            sPID = node.Attributes["id"].Value;
                            sPName = node.Attributes["name"].Value;
                            // The whole element, with all its attributes and children, becomes the
                            // runtime arguments later edited by ItemCheck and the property plugin.
                            sProcessorRuntimeArgs = node.OuterXml;
                            ht = GetChannelProcessor(sPID);
                            if (ht == null || ht.Count == 0)
                            {
                                continue;
                            }
                            ht.Add("ProcessorRuntimeArgs", sProcessorRuntimeArgs);
                            nvp = new NameValuePair();
                            nvp.Name = sPName;
                            nvp.Value = ht;
                            // An element without an enabled attribute throws here, and the catch
                            // below stops the parse.
                            sEnabled = node.Attributes["enabled"].Value;
                            bEnabled = false;
                            // The comparison is case-sensitive, so enabled="True" loads as
                            // unchecked.
                            if (sEnabled != null && sEnabled == "true")
                            {
                                bEnabled = true;
                            }
                            if (bEnabled)
                            {
                                this.chlSelectedProcessors.Items.Add(nvp, CheckState.Checked);
                            }
                            else
                            {
                                this.chlSelectedProcessors.Items.Add(nvp, CheckState.Unchecked);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// Returns the first row of the first table as a Hashtable. It returns null when MOMPortal
        /// is null, when the DataSet is null or has no tables (after showing the portal error), or
        /// silently when the table has no rows.
        /// </summary>
        private Hashtable GetChannelProcessor(string sProcessorID)
        {
            if (MOMPortal != null)
            {
                DataSet ds = MOMPortal.GetChannelProcessor(sProcessorID);
                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        return Common.DataRowToHashtable(dt.Rows[0]);
                    }
                }
                else
                {
                    MessageBox.Show(MOMPortal.GetError("GetChannelProcessor"));
                }
            }
            return null;
        }

        /// <summary>
        /// Clears only the list; the tree and sChannelProcessorsLinkXml are left as they are.
        /// </summary>
        public void Reset()
        {
            chlSelectedProcessors.Items.Clear();
        }
        /// <summary>
        /// Rebuilds from the current sChannelProcessorsLinkXml, so calling it after
        /// GetChannelProcessors restores the last serialized state.
        /// </summary>
        public void ReLoad()
        {
            chlSelectedProcessors.Items.Clear();
            if (!IsAppend)
            {
                LoadChannelProcessors();
            }
        }
        /// <summary>
        /// Set by AfterSelect. selectedItem keeps the last processor's Hashtable even after a type
        /// node clears selected, so butSel_Click tests both.
        /// </summary>
        bool selected = false;
        Hashtable selectedItem = null;

        /// <summary>
        /// Only processor nodes with a non-empty tag make the selection usable; selecting a type
        /// node disables the add button's effect.
        /// </summary>
        private void tvProcessors_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            TreeNodeTagInfo ti = Common.GetNodeTagObject(e.Node);

            if (ti.NodeType == TreeNodeType.ChannelProcessor)
            {
                Hashtable ht = Common.GetRealNodeTagObject(e.Node);
                if (ht == null || ht.Count == 0)
                {
                    selected = false;
                    return;
                }
                selectedItem = ht;
                selected = true;
            }
            else
            {
                selected = false;
            }
        }

        /// <summary>
        /// Adds the selected tree processor to the list once; a second add with the same ID does
        /// nothing. Without DesigntimeInvokingInfo the default parameters are used. Otherwise the
        /// user is asked: No also uses the defaults, and Yes runs the processor's plugin with the
        /// built parameters and keeps the XML it returns. The new entry is added checked and
        /// becomes the list selection.
        /// </summary>
        private void butSel_Click(object sender, System.EventArgs e)
        {
            if (selected && selectedItem != null)
            {
                // The processor's ID is cast to string here, while the type's ID is unboxed as an
                // int in LoadChannelProcessors.
                if (ContainsSelItem((string)selectedItem["ID"])==false)
                {
                    string sProcessorRuntimeArgs = "";
                    if (selectedItem["DesigntimeInvokingInfo"] == null || selectedItem["DesigntimeInvokingInfo"].ToString().Length == 0)
                    {
                        sProcessorRuntimeArgs = Common.GetDefaultProcessorParams((string)selectedItem["ID"], (string)selectedItem["ProcessorName"]);
                    }
                    else
                    {
                        string sParams = "";
                        if (selectedItem["DesigntimeArgs"] != null && selectedItem["DesigntimeArgs"].ToString().Length > 0)
                        {

                            sParams = Common.BuildProcessorParams((string)selectedItem["DesigntimeArgs"], systemParams);
                        }

                        if (MessageBox.Show("是否现在配置处理器?", "提示", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                        {

                            sProcessorRuntimeArgs = Common.GetDefaultProcessorParams((string)selectedItem["ID"], (string)selectedItem["ProcessorName"]);
                        }
                        else
                        {
                            string sErrorMsg;
                            sProcessorRuntimeArgs = Common.CallChannelProcessorPlugDll(selectedItem["DesigntimeInvokingInfo"].ToString(), selectedItem["ID"].ToString(), selectedItem["ProcessorName"].ToString(), sChannelID, sParams, out sErrorMsg);
                            // The plugin's error is only shown; the returned string is still
                            // stored and the entry is still added.
                            if (sErrorMsg != null && sErrorMsg.Trim().Length > 0)
                            {
                                MessageBox.Show(sErrorMsg);
                            }
                        }
                    }

                    // The key can already exist if this processor was added before, and
                    // Hashtable.Add would throw on a duplicate key, so the value is replaced
                    // instead.
                    if (selectedItem.ContainsKey("ProcessorRuntimeArgs"))
                    {
                        selectedItem["ProcessorRuntimeArgs"] = sProcessorRuntimeArgs;
                    }
                    else
                    {
                        selectedItem.Add("ProcessorRuntimeArgs", sProcessorRuntimeArgs);
                    }
                    NameValuePair nvp = new NameValuePair();
                    nvp.Name = selectedItem["ProcessorName"] as string;
                    nvp.Value = selectedItem;
                    this.chlSelectedProcessors.Items.Add(nvp, CheckState.Checked);
                    chlSelectedProcessors.SelectedItem = nvp;
                }
            }

        }
        /// <summary>
        /// Linear scan over the list that matches on string equality of each entry's ID; entries
        /// that are not NameValuePair or hold no Hashtable are ignored.
        /// </summary>
        private bool ContainsSelItem(string sProcessorID)
        {
            foreach (object o in chlSelectedProcessors.Items)
            {
                NameValuePair nvp = o as NameValuePair;
                if (nvp != null)
                {
                    Hashtable ht = nvp.Value as Hashtable;
                    if (ht != null)
                    {
                        if ((string)ht["ID"] == sProcessorID)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the list entry; the tree node is untouched, so the processor can be added
        /// again.
        /// </summary>
        private void butDel_Click(object sender, System.EventArgs e)
        {
            if (this.chlSelectedProcessors.SelectedItem != null)
            {
                chlSelectedProcessors.Items.Remove(chlSelectedProcessors.SelectedItem);
            }
        }

        /// <summary>
        /// Swaps the selected entry with the one below. Both check states are read first and
        /// reapplied after the items are rewritten, so each state moves with its item. For example,
        /// in [A, B, C] with A selected, A's index 0 gives idx 1, the list becomes [B, A, C] and
        /// the selection follows A to index 1; the last entry gives idx equal to Count and nothing
        /// moves.
        /// </summary>
        private void butDown_Click(object sender, System.EventArgs e)
        {
            if (this.chlSelectedProcessors.SelectedItem != null)
            {
                object item = chlSelectedProcessors.SelectedItem;
                int idxItem = chlSelectedProcessors.Items.IndexOf(item);
                CheckState state = chlSelectedProcessors.GetItemCheckState(idxItem);
                int idx = idxItem + 1;
                if (idx < this.chlSelectedProcessors.Items.Count)
                {
                    object oNext = this.chlSelectedProcessors.Items[idx];
                    System.Windows.Forms.CheckState stateNext = this.chlSelectedProcessors.GetItemCheckState(idx);

                    this.chlSelectedProcessors.Items[idxItem] = oNext;
                    this.chlSelectedProcessors.SetItemCheckState(idxItem, stateNext);

                    this.chlSelectedProcessors.Items[idx] = item;
                    this.chlSelectedProcessors.SetItemCheckState(idx, state);

                    this.chlSelectedProcessors.SelectedIndex = idx;
                }
            }
        }

        /// <summary>
        /// Mirror of butDown_Click. In [A, B, C] with C selected, idx is 1 and the list becomes [A,
        /// C, B]; the first entry gives idx -1 and stays put.
        /// </summary>
        private void butUp_Click(object sender, System.EventArgs e)
        {
            if (this.chlSelectedProcessors.SelectedItem != null)
            {
                object item = chlSelectedProcessors.SelectedItem;
                int idxItem = chlSelectedProcessors.Items.IndexOf(item);
                CheckState state = chlSelectedProcessors.GetItemCheckState(idxItem);
                int idx = idxItem - 1;
                if (idx >= 0)
                {
                    object oPre = this.chlSelectedProcessors.Items[idx];
                    System.Windows.Forms.CheckState statePre = this.chlSelectedProcessors.GetItemCheckState(idx);

                    this.chlSelectedProcessors.Items[idxItem] = oPre;
                    this.chlSelectedProcessors.SetItemCheckState(idxItem, statePre);

                    this.chlSelectedProcessors.Items[idx] = item;
                    this.chlSelectedProcessors.SetItemCheckState(idx, state);

                    this.chlSelectedProcessors.SelectedIndex = idx;
                }
            }
        }
        bool bLeft = false;
        System.Drawing.Point currentMousePoint = new System.Drawing.Point(0, 0);
        /// <summary>
        /// The press position is kept because DoubleClick carries no coordinates. Any other press
        /// zeroes it and clears bLeft, so a double-click acts only after a left press.
        /// </summary>
        private void tvProcessors_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                currentMousePoint.X = e.X;
                currentMousePoint.Y = e.Y;
                bLeft = true;
            }
            else
            {
                currentMousePoint.X = 0;
                currentMousePoint.Y = 0;
                bLeft = false;
            }
        }
        /// <summary>
        /// Resolves the node under the recorded left press, not under the current pointer. Setting
        /// SelectedNode raises AfterSelect when the node changes, which refreshes selectedItem
        /// before butSel_Click reads it. Type nodes fall through the switch and do nothing.
        /// </summary>
        private void tvProcessors_DoubleClick(object sender, System.EventArgs e)
        {
            if (bLeft)
            {
                TreeNode selectNode = tvProcessors.GetNodeAt(currentMousePoint);
                if (selectNode != null)
                {
                    tvProcessors.Capture = true;
                    tvProcessors.Focus();
                    tvProcessors.SelectedNode = selectNode;
                    TreeNodeTagInfo ti = selectNode.Tag as TreeNodeTagInfo;
                    if (ti == null)
                    {
                        return;
                    }
                    switch (ti.NodeType)
                    {
                        case TreeNodeType.ChannelProcessor:
                            butSel_Click(tvProcessors, null);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Appends each entry's runtime-args root element, in list order, inside one
        /// channelProcessors root. Unchecked entries are kept, carrying enabled="false" from
        /// ItemCheck. Entries whose args are missing or not well-formed are dropped without notice.
        /// An empty list returns "" and also clears sChannelProcessorsLinkXml.
        /// </summary>
        public string GetChannelProcessors()
        {
            if (chlSelectedProcessors.Items.Count > 0)
            {
                string sResult = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><channelProcessors>";
                foreach (object o in chlSelectedProcessors.Items)
                {
                    NameValuePair nvp = o as NameValuePair;
                    if (nvp != null)
                    {
                        Hashtable ht = nvp.Value as Hashtable;
                        if (ht != null)
                        {
                            try
                            {
                                string sProcessorRuntimeArgs = ht["ProcessorRuntimeArgs"].ToString();
                                XmlDocument doc = new XmlDocument();
                                doc.XmlResolver = null;
                                // Reparsing and taking only DocumentElement.OuterXml drops any XML
                                // declaration in the stored string, which would be invalid in the
                                // middle of the combined document.
                                doc.LoadXml(sProcessorRuntimeArgs);
                                sResult += doc.DocumentElement.OuterXml;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                sResult += "</channelProcessors>";
                sChannelProcessorsLinkXml = sResult;
                return sResult;
            }
			else
			{
                sChannelProcessorsLinkXml = "";
			}
            return "";
            
        }

        /// <summary>
        /// Fires before the check state changes, so e.NewValue is used rather than the list's
        /// current state. It rewrites the enabled attribute on the entry's processor root so the
        /// saved XML follows the checkbox; Indeterminate leaves it unchanged. A root other than
        /// processor leaves the args untouched, and a missing enabled attribute throws into the
        /// message box.
        /// </summary>
        private void chlSelectedProcessors_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            NameValuePair nvp = chlSelectedProcessors.Items[e.Index] as NameValuePair;
            Hashtable ht = nvp.Value as Hashtable;
            if (ht!=null && ht["ProcessorRuntimeArgs"] != null)
            {
                string s = ht["ProcessorRuntimeArgs"].ToString();
                if (s.Trim().Length > 0)
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(s);
                        XmlNode node = doc.DocumentElement.SelectSingleNode("/processor");
                        if (node != null)
                        {
                            if (e.NewValue == CheckState.Checked)
                            {
                                node.Attributes["enabled"].Value = "true";
                            }
                            else if (e.NewValue == CheckState.Unchecked)
                            {
                                node.Attributes["enabled"].Value = "false";
                            }
                            // The whole rewritten document, including any declaration, replaces
                            // the stored args; GetChannelProcessors strips the declaration again
                            // later.
                            ht["ProcessorRuntimeArgs"] = doc.OuterXml;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }

            }
        }

        /// <summary>
        /// Edits the first selected entry through its plugin, passing the current runtime args so
        /// the plugin can start from them. Processors without DesigntimeInvokingInfo cannot be
        /// edited. If the plugin reports an error, the old args are kept.
        /// </summary>
        private void butProperty_Click(object sender, System.EventArgs e)
        {
            if (this.chlSelectedProcessors.SelectedItems.Count>0)
            {
                NameValuePair nvp = this.chlSelectedProcessors.SelectedItems[0] as NameValuePair;
                if (nvp != null)
                {
                    Hashtable ht = nvp.Value as Hashtable;
                    if (ht != null)
                    {
                        //处理器的配置操作
                        if (ht["DesigntimeInvokingInfo"] == null || ht["DesigntimeInvokingInfo"].ToString().Length == 0)
                        {
                            return;
                        }
                        string sParams = "";
                        if (ht["DesigntimeArgs"] != null && ht["DesigntimeArgs"].ToString().Length > 0)
                        {

                            sParams = Common.BuildProcessorParams((string)ht["DesigntimeArgs"], systemParams);
                        }
                        string sErrorMsg;
                        string sNewRuntimeArgs = Common.ModifyChannelProcessorRuntimeParams(ht["DesigntimeInvokingInfo"].ToString(), ht["ID"].ToString(), ht["ProcessorName"].ToString(), sChannelID, sParams, ht["ProcessorRuntimeArgs"].ToString(), out sErrorMsg);
                        if (sErrorMsg != null && sErrorMsg.Trim().Length > 0)
                        {
                            MessageBox.Show(sErrorMsg);
                            return;
                        }
                        ht["ProcessorRuntimeArgs"] = sNewRuntimeArgs;
                    }
                }
            }
        }
	}

    /// <summary>
    /// DictionaryEntry是通用对象，所以显示时会出现异常，所以需要创建一个包装类
    /// </summary>
    public class NameValuePair
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Holds a processor's Hashtable for every entry this control creates.
        /// </summary>
        public object Value;
        /// <summary>
        /// CheckedListBox displays each item through ToString, so the list shows the processor
        /// name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
