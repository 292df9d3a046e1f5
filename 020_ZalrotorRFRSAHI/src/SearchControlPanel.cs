/*
 * A WinForms panel for setting up a search over measurement results and the actions taken when it
 * matches. Setting SearchSystem binds the action checkboxes to the search's parameters and
 * subscribes, through helper, to changes in the source list and the node list. A node-list change
 * makes nodesHelper watch the first node's NodeChanged. That handler rebuilds the operation list,
 * reselects the source and operation, makes nodeHelper watch the node's ResultAvailable value, and
 * picks which limit editor to show. Combo-box selections write back to that same node, and Edit
 * limits opens a TableEditor over the node's limit mask.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    internal class SearchControlPanel : ControlPanel
    {
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageActions;
        private System.Windows.Forms.TabPage tabPageDefine;
        private System.Windows.Forms.Button buttonEditLimits;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxOperation;
        private System.Windows.Forms.ComboBox comboBoxSource;
        private System.Windows.Forms.Label label1;
        private ParameterCheckBox pcbSearchEnabled;
        private NumericEntryControl necScalarLimit;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private ParameterCheckBox pcbSavePicture;
        private ParameterCheckBox pcbSaveTrace;
        private ParameterCheckBox pcbSaveData;
        private ParameterCheckBox pcbStop;
        private ParameterCheckBox pcbBeep;
        private System.Windows.Forms.Label labelResultNotAvailable;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// helper watches the search system and its current search, nodesHelper the current node's
        /// NodeChanged, and nodeHelper that node's ResultAvailable value; each is emptied with
        /// RemoveAll before it is rebound and disposed in Dispose.
        /// </summary>
        IsdbNotifyHelper helper = new IsdbNotifyHelper();
        IsdbNotifyHelper nodesHelper = new IsdbNotifyHelper();
        IsdbNotifyHelper nodeHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Set only through SearchSystem; GetCurrentNode reads it without a null check, so the
        /// event handlers expect it to be assigned first.
        /// </summary>
        ISearchSystem search;
        /// <summary>
        /// True while node_NodeChanged reselects the combo boxes, so their SelectedIndexChanged
        /// handlers do not write the shown values back to the node.
        /// </summary>
        private bool initializing;

        /// <summary>
        /// One entry of comboBoxSource, displayed as "measurement: result", e.g. "Spectrum" and
        /// "Peak" give "Spectrum: Peak". A null Source marks a placeholder built only from names;
        /// displayCurrentSource removes it and comboBoxSource_SelectedIndexChanged never assigns
        /// it.
        /// </summary>
        private class SourceItem
        {
            private ResultLimitInformation rli;
            private string name;

            public SourceItem(ResultLimitInformation rli)
            {
                this.rli = rli;
                formatName(rli.MeasurementName, rli.Name);
            }

            public SourceItem(string measurement, string result)
            {
                this.rli = null;
                formatName(measurement, result);
            }

            public ResultLimitInformation Source
            {
                get
                {
                    return rli;
                }
            }

            public override string ToString()
            {
                return name;
            }

            private void formatName(string measurement, string result)
            {
                name = measurement + ": " + result;
            }
        }

        /// <summary>
        /// Helper class which is the receiver of the Load and Store delegate messages
        /// to handle persistence of tables from the mask editor.
        /// </summary>
        private class TableHelper
        {
            private ILimitMask mask;

            //
            // Constructor
            //
            public TableHelper(ILimitMask mask)
            {
                this.mask = mask;
            }

            //
            // Delegates
            //
            public void Apply(Table table)
            {
                // Each edited segment becomes a LimitMaskSegment in the mask's current units; the
                // mask then takes its X absoluteness from the table but keeps its own Y
                // absoluteness.
                LimitMaskSegment[] limitSegments = new LimitMaskSegment[table.Segments.Length];
                for (int i = 0; i < table.Segments.Length; i++)
                    limitSegments[i] = new LimitMaskSegment(mask.XUnits, mask.YUnits, table.Segments[i]);
                mask.SetSegments(table.Absolute, mask.AbsoluteY, mask.XUnits, mask.YUnits, limitSegments);
            }

            public void Store(string fileName, ITableInformation tableInfo, Table table)
            {
                // Tables are always saved in ASCII format.
                TableLoader.Store(fileName, tableInfo, table, TableLoader.Format.Ascii);
            }

            public void Load(string fileName, ITableInformation tableInfo, out Table table)
            {
                // Loading goes through LimitMaskLoader with the mask, so the file is read in the
                // context of that mask.
                LimitMaskLoader.Load(mask, fileName, tableInfo, TableLoader.Format.Ascii, out table);
            }
        }

        /// <summary>
        /// Helper class for the mask editor.  Used for both the upper and the
        /// lower masks.
        /// </summary>
        private class MaskTableInformation : ITableInformation
        {
            //
            // fields
            //
            private ILimitMask mask;

            private ValueInformation xValueInfo;

            private ValueInformation yValueInfo;

            //
            // Constructor
            //
            public MaskTableInformation(ILimitMask mask)
            {
                this.mask = mask;
                // X values follow the mask's X domain and Y values its Y domain.
                xValueInfo = new ValueInformation(mask.XDomainInformation, false, true);
                yValueInfo = new ValueInformation(mask.YDomainInformation, true, false);
            }

            //
            // ITableInformation implementation
            //
            public bool SupportRelative
            {
                // Together these tell the editor to accept relative values, two columns with no
                // third, and a single segment of 2 to 100 points.
                get { return true; }
            }
            bool ITableInformation.LimitSegments
            {
                get { return false; }
            }
            int ITableInformation.NumberColumns
            {
                get { return 2; }
            }
            int ITableInformation.MaxNumberPoints
            {
                get { return 100; }
            }
            int ITableInformation.MinNumberPoints
            {
                get { return 2; }
            }
            int ITableInformation.MaxNumberSegments
            {
                get { return 1; }
            }
            IValueInformation ITableInformation.Val1Information
            {
                get { return xValueInfo; }
            }
            IValueInformation ITableInformation.Val2Information
            {
                get { return yValueInfo; }
            }
            IValueInformation ITableInformation.Val3Information
            {
                get { return null; }
            }
        }

        /// <summary>
        /// Helper class to display the mask's segments in the mask editor.
        /// </summary>
        private class MaskSegment : ISegment
        {
            private Triplet[] points;

            /// <summary>
            /// Both constructors overwrite this default and the NA type.
            /// </summary>
            private int number = -1;

            WhichLimit type = WhichLimit.NA;

            /// <summary>
            /// Only each point's x and yMaximum are carried into Val1 and Val2.
            /// </summary>
            public MaskSegment(LimitMaskSegment segment, int number)
            {
                this.number = number;
                type = segment.SegmentType;
                points = new Triplet[segment.Points.Count];
                for (int i = 0; i < points.Length; i++)
                {
                    points[i].Val1 = segment.Points[i].x;
                    points[i].Val2 = segment.Points[i].yMaximum;
                }
            }

            /// <summary>
            /// Keeps the caller's array as it is.
            /// </summary>
            public MaskSegment(Triplet[] points, WhichLimit type, int number)
            {
                this.number = number;
                this.type = type;
                this.points = points;
            }

            // ISegment implementation
            int ISegment.Number
            {
                get { return number; }
            }

            WhichLimit ISegment.LimitType
            {
                get { return type; }
            }

            Triplet[] ISegment.Points
            {
                get { return points; }
            }
        }

        //
        // Constructor
        //
        public SearchControlPanel()
        {
            InitializeComponent();
        }

        //
        // Finalization
        //
        protected override void Dispose( bool disposing )
        {
            // The three subscription helpers are released only on explicit disposal, together with
            // the designer components.
            if( disposing )
            {
                helper.Dispose();
                nodesHelper.Dispose();
                nodeHelper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageDefine = new System.Windows.Forms.TabPage();
            this.labelResultNotAvailable = new System.Windows.Forms.Label();
            this.buttonEditLimits = new System.Windows.Forms.Button();
            this.necScalarLimit = new NumericEntryControl();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxOperation = new System.Windows.Forms.ComboBox();
            this.comboBoxSource = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageActions = new System.Windows.Forms.TabPage();
            this.pcbSavePicture = new ParameterCheckBox();
            this.pcbSaveTrace = new ParameterCheckBox();
            this.pcbSaveData = new ParameterCheckBox();
            this.pcbStop = new ParameterCheckBox();
            this.pcbBeep = new ParameterCheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pcbSearchEnabled = new ParameterCheckBox();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageDefine.SuspendLayout();
            this.tabPageActions.SuspendLayout();
            this.SuspendLayout();
            //
            // panelControlArea
            //
            this.panelControlArea.Controls.Add(this.tabControl1);
            //
            // labelControlPanelName
            //
            this.labelControlPanelName.Text = "Search";
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabPageDefine);
            this.tabControl1.Controls.Add(this.tabPageActions);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 0;
            //
            // tabPageDefine
            //
            this.tabPageDefine.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageDefine.Controls.Add(this.labelResultNotAvailable);
            this.tabPageDefine.Controls.Add(this.buttonEditLimits);
            this.tabPageDefine.Controls.Add(this.necScalarLimit);
            this.tabPageDefine.Controls.Add(this.label2);
            this.tabPageDefine.Controls.Add(this.comboBoxOperation);
            this.tabPageDefine.Controls.Add(this.comboBoxSource);
            this.tabPageDefine.Controls.Add(this.label1);
            this.tabPageDefine.Location = new System.Drawing.Point(4, 23);
            this.tabPageDefine.Name = "tabPageDefine";
            this.tabPageDefine.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDefine.Size = new System.Drawing.Size(608, 141);
            this.tabPageDefine.TabIndex = 0;
            this.tabPageDefine.Text = "Define";
            //
            // labelResultNotAvailable
            //
            this.labelResultNotAvailable.AutoSize = true;
            this.labelResultNotAvailable.BackColor = System.Drawing.Color.Yellow;
            this.labelResultNotAvailable.Location = new System.Drawing.Point(414, 43);
            this.labelResultNotAvailable.Name = "labelResultNotAvailable";
            this.labelResultNotAvailable.Size = new System.Drawing.Size(111, 14);
            this.labelResultNotAvailable.TabIndex = 5;
            this.labelResultNotAvailable.Text = "Result not available";
            //
            // buttonEditLimits
            //
            this.buttonEditLimits.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonEditLimits.Location = new System.Drawing.Point(417, 74);
            this.buttonEditLimits.Name = "buttonEditLimits";
            this.buttonEditLimits.Size = new System.Drawing.Size(89, 23);
            this.buttonEditLimits.TabIndex = 3;
            this.buttonEditLimits.Text = "Edit limits...";
            this.buttonEditLimits.UseVisualStyleBackColor = true;
            this.buttonEditLimits.Visible = false;
            this.buttonEditLimits.Click += new System.EventHandler(this.buttonEditLimits_Click);
            //
            // necScalarLimit
            //
            this.necScalarLimit.Location = new System.Drawing.Point(417, 75);
            this.necScalarLimit.Name = "necScalarLimit";
            this.necScalarLimit.Size = new System.Drawing.Size(100, 22);
            this.necScalarLimit.TabIndex = 4;
            this.necScalarLimit.Visible = false;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(118, 82);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(67, 14);
            this.label2.TabIndex = 2;
            this.label2.Text = "Search for:";
            //
            // comboBoxOperation
            //
            this.comboBoxOperation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOperation.FormattingEnabled = true;
            this.comboBoxOperation.Location = new System.Drawing.Point(191, 77);
            this.comboBoxOperation.Name = "comboBoxOperation";
            this.comboBoxOperation.Size = new System.Drawing.Size(191, 22);
            this.comboBoxOperation.TabIndex = 1;
            this.comboBoxOperation.SelectedIndexChanged += new System.EventHandler(this.comboBoxOperation_SelectedIndexChanged);
            //
            // comboBoxSource
            //
            this.comboBoxSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSource.FormattingEnabled = true;
            this.comboBoxSource.Location = new System.Drawing.Point(191, 40);
            this.comboBoxSource.Name = "comboBoxSource";
            this.comboBoxSource.Size = new System.Drawing.Size(191, 22);
            this.comboBoxSource.TabIndex = 1;
            this.comboBoxSource.SelectedIndexChanged += new System.EventHandler(this.comboBoxSource_SelectedIndexChanged);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(124, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Search in:";
            //
            // tabPageActions
            //
            this.tabPageActions.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageActions.Controls.Add(this.pcbSavePicture);
            this.tabPageActions.Controls.Add(this.pcbSaveTrace);
            this.tabPageActions.Controls.Add(this.pcbSaveData);
            this.tabPageActions.Controls.Add(this.pcbStop);
            this.tabPageActions.Controls.Add(this.pcbBeep);
            this.tabPageActions.Controls.Add(this.label5);
            this.tabPageActions.Controls.Add(this.label4);
            this.tabPageActions.Controls.Add(this.label3);
            this.tabPageActions.Location = new System.Drawing.Point(4, 23);
            this.tabPageActions.Name = "tabPageActions";
            this.tabPageActions.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageActions.Size = new System.Drawing.Size(608, 141);
            this.tabPageActions.TabIndex = 1;
            this.tabPageActions.Text = "Actions";
            //
            // pcbSavePicture
            //
            this.pcbSavePicture.AutoSize = true;
            this.pcbSavePicture.Location = new System.Drawing.Point(357, 106);
            this.pcbSavePicture.Name = "pcbSavePicture";
            this.pcbSavePicture.Size = new System.Drawing.Size(121, 18);
            this.pcbSavePicture.TabIndex = 7;
            this.pcbSavePicture.Text = "AutoSave picture";
            this.pcbSavePicture.UseVisualStyleBackColor = true;
            //
            // pcbSaveTrace
            //
            this.pcbSaveTrace.AutoSize = true;
            this.pcbSaveTrace.Location = new System.Drawing.Point(357, 81);
            this.pcbSaveTrace.Name = "pcbSaveTrace";
            this.pcbSaveTrace.Size = new System.Drawing.Size(111, 18);
            this.pcbSaveTrace.TabIndex = 6;
            this.pcbSaveTrace.Text = "AutoSave trace";
            this.pcbSaveTrace.UseVisualStyleBackColor = true;
            //
            // pcbSaveData
            //
            this.pcbSaveData.AutoSize = true;
            this.pcbSaveData.Location = new System.Drawing.Point(357, 56);
            this.pcbSaveData.Name = "pcbSaveData";
            this.pcbSaveData.Size = new System.Drawing.Size(167, 18);
            this.pcbSaveData.TabIndex = 5;
            this.pcbSaveData.Text = "AutoSave acquisition data";
            this.pcbSaveData.UseVisualStyleBackColor = true;
            //
            // pcbStop
            //
            this.pcbStop.AutoSize = true;
            this.pcbStop.Location = new System.Drawing.Point(196, 77);
            this.pcbStop.Name = "pcbStop";
            this.pcbStop.Size = new System.Drawing.Size(52, 18);
            this.pcbStop.TabIndex = 4;
            this.pcbStop.Text = "Stop";
            this.pcbStop.UseVisualStyleBackColor = true;
            //
            // pcbBeep
            //
            this.pcbBeep.AutoSize = true;
            this.pcbBeep.Location = new System.Drawing.Point(196, 52);
            this.pcbBeep.Name = "pcbBeep";
            this.pcbBeep.Size = new System.Drawing.Size(54, 18);
            this.pcbBeep.TabIndex = 3;
            this.pcbBeep.Text = "Beep";
            this.pcbBeep.UseVisualStyleBackColor = true;
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(354, 28);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(93, 14);
            this.label5.TabIndex = 2;
            this.label5.Text = "During Run only";
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(193, 28);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(121, 14);
            this.label4.TabIndex = 1;
            this.label4.Text = "During Run or Replay";
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(82, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 14);
            this.label3.TabIndex = 0;
            this.label3.Text = "On match:";
            //
            // pcbSearchEnabled
            //
            this.pcbSearchEnabled.Location = new System.Drawing.Point(11, 55);
            this.pcbSearchEnabled.Name = "pcbSearchEnabled";
            this.pcbSearchEnabled.Size = new System.Drawing.Size(80, 42);
            this.pcbSearchEnabled.TabIndex = 10;
            this.pcbSearchEnabled.Text = "Enable Search";
            this.pcbSearchEnabled.UseVisualStyleBackColor = true;
            //
            // SearchControlPanel
            //
            this.Controls.Add(this.pcbSearchEnabled);
            this.Name = "SearchControlPanel";
            this.PanelName = "Search";
            this.Controls.SetChildIndex(this.pcbSearchEnabled, 0);
            this.Controls.SetChildIndex(this.labelControlPanelName, 0);
            this.Controls.SetChildIndex(this.panelControlArea, 0);
            this.Controls.SetChildIndex(this.buttonRestoreDefaults, 0);
            this.Controls.SetChildIndex(this.buttonClose, 0);
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageDefine.ResumeLayout(false);
            this.tabPageDefine.PerformLayout();
            this.tabPageActions.ResumeLayout(false);
            this.tabPageActions.PerformLayout();
            this.ResumeLayout(false);
        }

        public ISearchSystem SearchSystem
        {
            set
            {
                // Assigning the same system again does nothing, so subscriptions are not rebuilt;
                // a new value must be non-null because its members are read straight away.
                if (search == value)
                    return;
                search = value;

                pcbSearchEnabled.Parameter = search.SearchEnabled;
                pcbBeep.Parameter = search.SearchActions.Beep;
                pcbStop.Parameter = search.SearchActions.Stop;
                pcbSaveData.Parameter = search.SearchActions.SaveData;
                pcbSaveTrace.Parameter = search.SearchActions.SaveTrace;
                pcbSavePicture.Parameter = search.SearchActions.SavePicture;

                // Drops any subscriptions to a previously assigned system before subscribing to
                // the new one.
                helper.RemoveAll();
                helper.Add(search, "SourcesChanged", new EventHandler(search_SourcesChanged), true);
                helper.Add(search.CurrentSearch, "NodesChanged", new EventHandler(CurrentSearch_NodesChanged), true);
                helper.Initialize();
            }
        }

        /// <summary>
        /// Rebuilds the source list from the sources that have a name, then reselects the node's
        /// source. initializing is not set here, so that selection reaches
        /// comboBoxSource_SelectedIndexChanged, which assigns the same source back or skips a
        /// placeholder.
        /// </summary>
        private void search_SourcesChanged(object sender, EventArgs e)
        {
            comboBoxSource.Items.Clear();
            if (search.Sources != null)
            {
                foreach (ResultLimitInformation rli in search.Sources)
                {
                    if (rli.Name != null)
                    {
                        comboBoxSource.Items.Add(new SourceItem(rli));
                    }
                }
            }

            displayCurrentSource(GetCurrentNode());
        }

        // Called when the array of search nodes change.
        private void CurrentSearch_NodesChanged(object sender, EventArgs e)
        {
            // Only the first node is watched; the previous node's subscription is removed first,
            // and with no nodes nothing is subscribed.
            ISearchNode currentNode = GetCurrentNode();
            nodesHelper.RemoveAll();
            if (currentNode != null)
            {
                nodesHelper.Add(currentNode, "NodeChanged", new EventHandler(node_NodeChanged), true);
                nodesHelper.Initialize();
            }
        }

        private void node_NodeChanged(object sender, EventArgs e)
        {
            ISearchNode currentNode = GetCurrentNode();

            comboBoxOperation.Items.Clear();
            if( currentNode != null )
            {
                // The operations offered depend on the node's source, so the list is rebuilt on
                // every node change.
                ISearchOperation[] operations = search.GetOperations( currentNode.Source );
                foreach( ISearchOperation operation in operations )
                {
                    comboBoxOperation.Items.Add( operation );
                }
            }

            // Guards the reselection so the combo handlers do not feed it back to the node.
            initializing = true;
            displayCurrentSource( currentNode );
            displayCurrentOperation( currentNode );
            initializing = false;

            // Rebinds to the ResultAvailable value of the node now current.
            nodeHelper.RemoveAll();
            if (currentNode != null)
            {
                nodeHelper.Add(currentNode.ResultAvailable, "ValueChanged", new EventHandler(ResultAvailable_ValueChanged), true);
                nodeHelper.Initialize();
            }

            // The kind of limit picks the editor: a numeric parameter shows the scalar entry, an
            // ILimitMask shows the Edit limits button, and anything else or no operation hides
            // both. The two controls sit in the same place, so at most one is visible.
            object limit = null;
            if (currentNode != null && currentNode.SearchOperation != null)
            {
                limit = currentNode.SearchOperation.LimitObject.LimitValue;
            }
            INumericParameter necParameter = limit as INumericParameter;
            necScalarLimit.Parameter = necParameter;
            necScalarLimit.Visible = necParameter != null;
            buttonEditLimits.Visible = (limit is ILimitMask);
        }

        private void ResultAvailable_ValueChanged(object sender, EventArgs e)
        {
            ISearchNode currentNode = GetCurrentNode();
            // With no node the label is hidden and the button disabled; otherwise the button is
            // enabled exactly when the label is hidden.
            labelResultNotAvailable.Visible = (currentNode != null) && (!currentNode.ResultAvailable.Value);
            buttonEditLimits.Enabled = (currentNode != null) && currentNode.ResultAvailable.Value;
        }

        private void comboBoxSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            ISearchNode currentNode = GetCurrentNode();
            if (currentNode != null)
            {
                SourceItem item = comboBoxSource.SelectedItem as SourceItem;
                // A placeholder item has no ResultLimitInformation and is never written to the
                // node.
                if (initializing == false && item.Source != null)
                    currentNode.Source = item.Source;
            }
        }

        private void comboBoxOperation_SelectedIndexChanged(object sender, EventArgs e)
        {
            ISearchNode currentNode = GetCurrentNode();
            if (currentNode != null)
            {
                ISearchOperation item = comboBoxOperation.SelectedItem as ISearchOperation;
                // Whatever is selected is written, including a null when the selection is not an
                // ISearchOperation.
                if (initializing == false)
                    currentNode.SearchOperation = item;
            }
        }

        private void buttonEditLimits_Click(object sender, EventArgs e)
        {
            ISearchNode node = GetCurrentNode();
            if (node == null)
            {
                return;
            }

            if (node.SearchOperation != null)
            {
                // The button is shown only when this value is an ILimitMask.
                object limit = node.SearchOperation.LimitObject.LimitValue;
                ILimitMask mask = limit as ILimitMask;
                TableHelper helper = new TableHelper(mask);
                TableEditor editor = new TableEditor();

                MaskTableInformation tableInfo = new MaskTableInformation(mask);

                // add table segments
                ISegment[] tableSegments = new ISegment[mask.UpperSegmentsCount + mask.LowerSegmentsCount];
                int index = 0;
                int segmentNumber = 0;

                LimitMaskSegment[] uppers = mask.GetUpperSegments(false);
                LimitMaskSegment[] lowers = mask.GetLowerSegments(false);

                foreach (LimitMaskSegment segment in uppers)
                {
                    tableSegments[index++] = new MaskSegment(segment, segmentNumber++);
                }

                foreach (LimitMaskSegment segment in lowers)
                {
                    tableSegments[index++] = new MaskSegment(segment, segmentNumber++);
                }
                // The table follows the mask's X absoluteness.
                Table table = new Table(tableSegments, mask.AbsoluteX);

                // Create a special (dummy) table for the Amplitude vs Freq halfmask.
                Triplet[] pt = new Triplet[2];
                // One upper segment of two points, at -15000000 and +15000000 on X and both at -20
                // on Y, passed as a relative table.
                pt[0].Val1 = -15000000;
                pt[0].Val2 = -20;
                pt[1].Val1 = +15000000;
                pt[1].Val2 = -20;

                ISegment[] segArray = new ISegment[1];
                segArray[0] = new MaskSegment(pt, WhichLimit.Upper, 0);

                Table arrayTable = new Table(segArray, false);

                // The editor receives the mask's table and the fixed table; edits reach the mask
                // only through TableHelper.Apply, and files go through its Load and Store.
                editor.Initialize("Mask Editor", null, tableInfo, table, arrayTable, new LoadTableDelegate(helper.Load), new SaveTableDelegate(helper.Store), new ApplyDelegate(helper.Apply));
                
                // Modal, so the handler returns only after the editor closes.
                editor.ShowDialog();
            }
        }

        /// <summary>
        /// Retrieve the current node and put its sourceName in the comboBoxSource.
        /// </summary>
        private void displayCurrentSource(ISearchNode node)
        {
            //
            // First check for the "fake" item :  if it's there, then get rid of it
            foreach (SourceItem info in comboBoxSource.Items)
            {
                // At most one placeholder is removed. The break is required because removing an
                // item while the foreach continues would invalidate the enumerator.
                if (info.Source == null)
                {
                    comboBoxSource.Items.Remove(info);
                    break;
                }
            }

            //
            // Add the item if it is not already in the combobox

            if (node != null && (node.Source != null || ( node.MeasurementName.Length > 0 && node.ResultName.Length > 0 ) ) )
            {
                bool found = false;
                if (node.Source != null)  // real item
                {
                    foreach (SourceItem info in comboBoxSource.Items)
                    {
                        // Matching is by reference to the same ResultLimitInformation.
                        if (info.Source == node.Source)
                        {
                            comboBoxSource.SelectedItem = info;
                            found = true;
                        }
                    }
                }

                if (found == false)   // We didn't find the item - add it.
                {
                    // A real source missing from the list is added as a full item; without one, a
                    // placeholder is built from the names.
                    SourceItem newItem = (node.Source != null) ? new SourceItem(node.Source) : new SourceItem(node.MeasurementName, node.ResultName);
                    comboBoxSource.Items.Add(newItem);
                    comboBoxSource.SelectedItem = newItem;
                }
            }
        }

        /// <summary>
        /// Make the comboBoxOperations current based on what is currently returned
        /// by the node's ISearchOperation.
        /// </summary>
        private void displayCurrentOperation(ISearchNode node)
        {
            if (node == null)
            {
                return;
            }

            bool found = false;
            // Items match the node's operation by equal Output, not by identity.
            foreach (ISearchOperation item in comboBoxOperation.Items)
            {
                if (node.SearchOperation != null && item.Output == node.SearchOperation.Output)
                {
                    comboBoxOperation.SelectedItem = item;
                    found = true;
                }
            }

            // An operation not in the list is added and selected; if the node has no operation,
            // the selection is left as it is.
            if (found == false && node.SearchOperation != null)
            {
                comboBoxOperation.Items.Add(node.SearchOperation);
                comboBoxOperation.SelectedItem = node.SearchOperation;
            }
        }

        /// <summary>
        /// Get the first search node.  (Right now we only support 1.)
        /// </summary>
        private ISearchNode GetCurrentNode()
        {
            ISearchNode node = null;

            // Only node 0 is used. The result is null when there are no nodes or when that node is
            // not an ISearchNode.
            if (search.CurrentSearch.Nodes.Length >= 1)
            {
                node = search.CurrentSearch.Nodes[0] as ISearchNode;
            }

            return node;
        }
    }
}
