namespace DotNetBrowser.UserControls
{
	partial class SydavanInfoViewer
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.valObjType = new System.Windows.Forms.Label();
			this.lblObjType = new System.Windows.Forms.Label();
			this.valPriority = new System.Windows.Forms.Label();
			this.valReplication = new System.Windows.Forms.Label();
			this.valTimeoutType = new System.Windows.Forms.Label();
			this.valTimeout = new System.Windows.Forms.Label();
			this.valSize = new System.Windows.Forms.Label();
			this.valKey = new System.Windows.Forms.Label();
			this.keyContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.valLongName = new System.Windows.Forms.Label();
			this.lblPriority = new System.Windows.Forms.Label();
			this.lblReplication = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.lblSize = new System.Windows.Forms.Label();
			this.lblKey = new System.Windows.Forms.Label();
			this.lblLongName = new System.Windows.Forms.Label();
			this.valBackingStoreInterval = new System.Windows.Forms.Label();
			this.valBackingStoreMode = new System.Windows.Forms.Label();
			this.lblBackingStoreInterval = new System.Windows.Forms.Label();
			this.lblBackingStoreMode = new System.Windows.Forms.Label();
			this.valCoherencyInterval = new System.Windows.Forms.Label();
			this.valCoherencyPolicy = new System.Windows.Forms.Label();
			this.lblCoherencyInterval = new System.Windows.Forms.Label();
			this.lblCoherencyPolicy = new System.Windows.Forms.Label();
			this.valRemoteAccessAllowed = new System.Windows.Forms.Label();
			this.lblRemoteAccessAllowed = new System.Windows.Forms.Label();
			this.valIsProxy = new System.Windows.Forms.Label();
			this.lblIsProxy = new System.Windows.Forms.Label();
			this.valUpdateTime = new System.Windows.Forms.Label();
			this.lblUpdateTime = new System.Windows.Forms.Label();
			this.valCreateTime = new System.Windows.Forms.Label();
			this.lblCreateTime = new System.Windows.Forms.Label();
			this.lblParents = new System.Windows.Forms.Label();
			this.dependencyFrame = new System.Windows.Forms.Panel();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.keyContextMenu.SuspendLayout();
			this.dependencyFrame.SuspendLayout();
			this.SuspendLayout();
			// 
			// valObjType
			// 
			this.valObjType.AutoSize = true;
			this.valObjType.Location = new System.Drawing.Point(144, 323);
			this.valObjType.Name = "valObjType";
			this.valObjType.Size = new System.Drawing.Size(53, 13);
			this.valObjType.TabIndex = 39;
			this.valObjType.Text = "Unknown";
			// 
			// lblObjType
			// 
			this.lblObjType.AutoSize = true;
			this.lblObjType.Location = new System.Drawing.Point(9, 323);
			this.lblObjType.Name = "lblObjType";
			this.lblObjType.Size = new System.Drawing.Size(68, 13);
			this.lblObjType.TabIndex = 38;
			this.lblObjType.Text = "Object Type:";
			// 
			// valPriority
			// 
			this.valPriority.AutoSize = true;
			this.valPriority.Location = new System.Drawing.Point(144, 135);
			this.valPriority.Name = "valPriority";
			this.valPriority.Size = new System.Drawing.Size(37, 13);
			this.valPriority.TabIndex = 35;
			this.valPriority.Text = "priority";
			// 
			// valReplication
			// 
			this.valReplication.AutoSize = true;
			this.valReplication.Location = new System.Drawing.Point(144, 114);
			this.valReplication.Name = "valReplication";
			this.valReplication.Size = new System.Drawing.Size(55, 13);
			this.valReplication.TabIndex = 34;
			this.valReplication.Text = "replication";
			// 
			// valTimeoutType
			// 
			this.valTimeoutType.AutoSize = true;
			this.valTimeoutType.Location = new System.Drawing.Point(144, 93);
			this.valTimeoutType.Name = "valTimeoutType";
			this.valTimeoutType.Size = new System.Drawing.Size(64, 13);
			this.valTimeoutType.TabIndex = 33;
			this.valTimeoutType.Text = "timeout type";
			// 
			// valTimeout
			// 
			this.valTimeout.AutoSize = true;
			this.valTimeout.Location = new System.Drawing.Point(144, 72);
			this.valTimeout.Name = "valTimeout";
			this.valTimeout.Size = new System.Drawing.Size(41, 13);
			this.valTimeout.TabIndex = 32;
			this.valTimeout.Text = "timeout";
			// 
			// valSize
			// 
			this.valSize.AutoSize = true;
			this.valSize.Location = new System.Drawing.Point(144, 51);
			this.valSize.Name = "valSize";
			this.valSize.Size = new System.Drawing.Size(25, 13);
			this.valSize.TabIndex = 31;
			this.valSize.Text = "size";
			// 
			// valKey
			// 
			this.valKey.AutoSize = true;
			this.valKey.ContextMenuStrip = this.keyContextMenu;
			this.valKey.Location = new System.Drawing.Point(144, 30);
			this.valKey.Name = "valKey";
			this.valKey.Size = new System.Drawing.Size(58, 13);
			this.valKey.TabIndex = 30;
			this.valKey.Text = "key (bytes)";
			// 
			// keyContextMenu
			// 
			this.keyContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
			this.keyContextMenu.Name = "keyContextMenu";
			this.keyContextMenu.Size = new System.Drawing.Size(103, 26);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Image = global::DotNetBrowser.Properties.Resources.Copy;
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
			this.copyToolStripMenuItem.Text = "&Copy";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// valLongName
			// 
			this.valLongName.AutoSize = true;
			this.valLongName.Location = new System.Drawing.Point(144, 9);
			this.valLongName.Name = "valLongName";
			this.valLongName.Size = new System.Drawing.Size(56, 13);
			this.valLongName.TabIndex = 29;
			this.valLongName.Text = "long name";
			// 
			// lblPriority
			// 
			this.lblPriority.AutoSize = true;
			this.lblPriority.Location = new System.Drawing.Point(9, 135);
			this.lblPriority.Name = "lblPriority";
			this.lblPriority.Size = new System.Drawing.Size(97, 13);
			this.lblPriority.TabIndex = 26;
			this.lblPriority.Text = "Preemption Priority:";
			// 
			// lblReplication
			// 
			this.lblReplication.AutoSize = true;
			this.lblReplication.Location = new System.Drawing.Point(9, 114);
			this.lblReplication.Name = "lblReplication";
			this.lblReplication.Size = new System.Drawing.Size(91, 13);
			this.lblReplication.TabIndex = 25;
			this.lblReplication.Text = "Allow Replication:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 93);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(75, 13);
			this.label1.TabIndex = 24;
			this.label1.Text = "Timeout Type:";
			// 
			// lblTimeout
			// 
			this.lblTimeout.AutoSize = true;
			this.lblTimeout.Location = new System.Drawing.Point(9, 72);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(48, 13);
			this.lblTimeout.TabIndex = 23;
			this.lblTimeout.Text = "Timeout:";
			// 
			// lblSize
			// 
			this.lblSize.AutoSize = true;
			this.lblSize.Location = new System.Drawing.Point(9, 51);
			this.lblSize.Name = "lblSize";
			this.lblSize.Size = new System.Drawing.Size(53, 13);
			this.lblSize.TabIndex = 22;
			this.lblSize.Text = "Size (KB):";
			// 
			// lblKey
			// 
			this.lblKey.AutoSize = true;
			this.lblKey.Location = new System.Drawing.Point(9, 30);
			this.lblKey.Name = "lblKey";
			this.lblKey.Size = new System.Drawing.Size(28, 13);
			this.lblKey.TabIndex = 21;
			this.lblKey.Text = "Key:";
			// 
			// lblLongName
			// 
			this.lblLongName.AutoSize = true;
			this.lblLongName.Location = new System.Drawing.Point(9, 9);
			this.lblLongName.Name = "lblLongName";
			this.lblLongName.Size = new System.Drawing.Size(72, 13);
			this.lblLongName.TabIndex = 20;
			this.lblLongName.Text = "Object Name:";
			// 
			// valBackingStoreInterval
			// 
			this.valBackingStoreInterval.AutoSize = true;
			this.valBackingStoreInterval.Location = new System.Drawing.Point(144, 177);
			this.valBackingStoreInterval.Name = "valBackingStoreInterval";
			this.valBackingStoreInterval.Size = new System.Drawing.Size(108, 13);
			this.valBackingStoreInterval.TabIndex = 43;
			this.valBackingStoreInterval.Text = "backing store interval";
			// 
			// valBackingStoreMode
			// 
			this.valBackingStoreMode.AutoSize = true;
			this.valBackingStoreMode.Location = new System.Drawing.Point(144, 156);
			this.valBackingStoreMode.Name = "valBackingStoreMode";
			this.valBackingStoreMode.Size = new System.Drawing.Size(100, 13);
			this.valBackingStoreMode.TabIndex = 42;
			this.valBackingStoreMode.Text = "backing store mode";
			// 
			// lblBackingStoreInterval
			// 
			this.lblBackingStoreInterval.AutoSize = true;
			this.lblBackingStoreInterval.Location = new System.Drawing.Point(9, 177);
			this.lblBackingStoreInterval.Name = "lblBackingStoreInterval";
			this.lblBackingStoreInterval.Size = new System.Drawing.Size(115, 13);
			this.lblBackingStoreInterval.TabIndex = 41;
			this.lblBackingStoreInterval.Text = "Backing Store Interval:";
			// 
			// lblBackingStoreMode
			// 
			this.lblBackingStoreMode.AutoSize = true;
			this.lblBackingStoreMode.Location = new System.Drawing.Point(9, 156);
			this.lblBackingStoreMode.Name = "lblBackingStoreMode";
			this.lblBackingStoreMode.Size = new System.Drawing.Size(107, 13);
			this.lblBackingStoreMode.TabIndex = 40;
			this.lblBackingStoreMode.Text = "Backing Store Mode:";
			// 
			// valCoherencyInterval
			// 
			this.valCoherencyInterval.AutoSize = true;
			this.valCoherencyInterval.Location = new System.Drawing.Point(144, 240);
			this.valCoherencyInterval.Name = "valCoherencyInterval";
			this.valCoherencyInterval.Size = new System.Drawing.Size(94, 13);
			this.valCoherencyInterval.TabIndex = 49;
			this.valCoherencyInterval.Text = "coherency interval";
			// 
			// valCoherencyPolicy
			// 
			this.valCoherencyPolicy.AutoSize = true;
			this.valCoherencyPolicy.ForeColor = System.Drawing.SystemColors.ControlText;
			this.valCoherencyPolicy.Location = new System.Drawing.Point(144, 219);
			this.valCoherencyPolicy.Name = "valCoherencyPolicy";
			this.valCoherencyPolicy.Size = new System.Drawing.Size(87, 13);
			this.valCoherencyPolicy.TabIndex = 48;
			this.valCoherencyPolicy.Text = "coherency policy";
			// 
			// lblCoherencyInterval
			// 
			this.lblCoherencyInterval.AutoSize = true;
			this.lblCoherencyInterval.Location = new System.Drawing.Point(9, 240);
			this.lblCoherencyInterval.Name = "lblCoherencyInterval";
			this.lblCoherencyInterval.Size = new System.Drawing.Size(99, 13);
			this.lblCoherencyInterval.TabIndex = 47;
			this.lblCoherencyInterval.Text = "Coherency Interval:";
			// 
			// lblCoherencyPolicy
			// 
			this.lblCoherencyPolicy.AutoSize = true;
			this.lblCoherencyPolicy.Location = new System.Drawing.Point(9, 219);
			this.lblCoherencyPolicy.Name = "lblCoherencyPolicy";
			this.lblCoherencyPolicy.Size = new System.Drawing.Size(92, 13);
			this.lblCoherencyPolicy.TabIndex = 46;
			this.lblCoherencyPolicy.Text = "Coherency Policy:";
			// 
			// valRemoteAccessAllowed
			// 
			this.valRemoteAccessAllowed.AutoSize = true;
			this.valRemoteAccessAllowed.Location = new System.Drawing.Point(144, 198);
			this.valRemoteAccessAllowed.Name = "valRemoteAccessAllowed";
			this.valRemoteAccessAllowed.Size = new System.Drawing.Size(115, 13);
			this.valRemoteAccessAllowed.TabIndex = 45;
			this.valRemoteAccessAllowed.Text = "remote access allowed";
			// 
			// lblRemoteAccessAllowed
			// 
			this.lblRemoteAccessAllowed.AutoSize = true;
			this.lblRemoteAccessAllowed.Location = new System.Drawing.Point(9, 198);
			this.lblRemoteAccessAllowed.Name = "lblRemoteAccessAllowed";
			this.lblRemoteAccessAllowed.Size = new System.Drawing.Size(125, 13);
			this.lblRemoteAccessAllowed.TabIndex = 44;
			this.lblRemoteAccessAllowed.Text = "Remote Access Allowed:";
			// 
			// valIsProxy
			// 
			this.valIsProxy.AutoSize = true;
			this.valIsProxy.Location = new System.Drawing.Point(144, 261);
			this.valIsProxy.Name = "valIsProxy";
			this.valIsProxy.Size = new System.Drawing.Size(82, 13);
			this.valIsProxy.TabIndex = 51;
			this.valIsProxy.Text = "geoserver proxy";
			// 
			// lblIsProxy
			// 
			this.lblIsProxy.AutoSize = true;
			this.lblIsProxy.Location = new System.Drawing.Point(9, 261);
			this.lblIsProxy.Name = "lblIsProxy";
			this.lblIsProxy.Size = new System.Drawing.Size(90, 13);
			this.lblIsProxy.TabIndex = 50;
			this.lblIsProxy.Text = "GeoServer Proxy:";
			// 
			// valUpdateTime
			// 
			this.valUpdateTime.AutoSize = true;
			this.valUpdateTime.Location = new System.Drawing.Point(144, 302);
			this.valUpdateTime.Name = "valUpdateTime";
			this.valUpdateTime.Size = new System.Drawing.Size(62, 13);
			this.valUpdateTime.TabIndex = 55;
			this.valUpdateTime.Text = "update time";
			// 
			// lblUpdateTime
			// 
			this.lblUpdateTime.AutoSize = true;
			this.lblUpdateTime.Location = new System.Drawing.Point(9, 302);
			this.lblUpdateTime.Name = "lblUpdateTime";
			this.lblUpdateTime.Size = new System.Drawing.Size(68, 13);
			this.lblUpdateTime.TabIndex = 54;
			this.lblUpdateTime.Text = "UpdateTime:";
			// 
			// valCreateTime
			// 
			this.valCreateTime.AutoSize = true;
			this.valCreateTime.Location = new System.Drawing.Point(144, 281);
			this.valCreateTime.Name = "valCreateTime";
			this.valCreateTime.Size = new System.Drawing.Size(59, 13);
			this.valCreateTime.TabIndex = 53;
			this.valCreateTime.Text = "create time";
			// 
			// lblCreateTime
			// 
			this.lblCreateTime.AutoSize = true;
			this.lblCreateTime.Location = new System.Drawing.Point(9, 281);
			this.lblCreateTime.Name = "lblCreateTime";
			this.lblCreateTime.Size = new System.Drawing.Size(67, 13);
			this.lblCreateTime.TabIndex = 52;
			this.lblCreateTime.Text = "Create Time:";
			// 
			// lblParents
			// 
			this.lblParents.AutoSize = true;
			this.lblParents.Location = new System.Drawing.Point(9, 345);
			this.lblParents.Name = "lblParents";
			this.lblParents.Size = new System.Drawing.Size(46, 13);
			this.lblParents.TabIndex = 56;
			this.lblParents.Text = "Parents:";
			// 
			// dependencyFrame
			// 
			this.dependencyFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dependencyFrame.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dependencyFrame.Controls.Add(this.tableLayoutPanel);
			this.dependencyFrame.Location = new System.Drawing.Point(147, 345);
			this.dependencyFrame.Name = "dependencyFrame";
			this.dependencyFrame.Size = new System.Drawing.Size(200, 74);
			this.dependencyFrame.TabIndex = 57;
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoScroll = true;
			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 74F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(198, 72);
			this.tableLayoutPanel.TabIndex = 8;
			// 
			// SydavanInfoViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(this.dependencyFrame);
			this.Controls.Add(this.lblParents);
			this.Controls.Add(this.valUpdateTime);
			this.Controls.Add(this.lblUpdateTime);
			this.Controls.Add(this.valCreateTime);
			this.Controls.Add(this.lblCreateTime);
			this.Controls.Add(this.valIsProxy);
			this.Controls.Add(this.lblIsProxy);
			this.Controls.Add(this.valCoherencyInterval);
			this.Controls.Add(this.valCoherencyPolicy);
			this.Controls.Add(this.lblCoherencyInterval);
			this.Controls.Add(this.lblCoherencyPolicy);
			this.Controls.Add(this.valRemoteAccessAllowed);
			this.Controls.Add(this.lblRemoteAccessAllowed);
			this.Controls.Add(this.valBackingStoreInterval);
			this.Controls.Add(this.valBackingStoreMode);
			this.Controls.Add(this.lblBackingStoreInterval);
			this.Controls.Add(this.lblBackingStoreMode);
			this.Controls.Add(this.valObjType);
			this.Controls.Add(this.lblObjType);
			this.Controls.Add(this.valPriority);
			this.Controls.Add(this.valReplication);
			this.Controls.Add(this.valTimeoutType);
			this.Controls.Add(this.valTimeout);
			this.Controls.Add(this.valSize);
			this.Controls.Add(this.valKey);
			this.Controls.Add(this.valLongName);
			this.Controls.Add(this.lblPriority);
			this.Controls.Add(this.lblReplication);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblTimeout);
			this.Controls.Add(this.lblSize);
			this.Controls.Add(this.lblKey);
			this.Controls.Add(this.lblLongName);
			this.Name = "SydavanInfoViewer";
			this.Size = new System.Drawing.Size(376, 578);
			this.keyContextMenu.ResumeLayout(false);
			this.dependencyFrame.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lblObjType;
		public System.Windows.Forms.Label valObjType;
		private System.Windows.Forms.Label valPriority;
		private System.Windows.Forms.Label valReplication;
		private System.Windows.Forms.Label valTimeoutType;
		private System.Windows.Forms.Label valTimeout;
		private System.Windows.Forms.Label valSize;
		private System.Windows.Forms.Label valKey;
		private System.Windows.Forms.ContextMenuStrip keyContextMenu;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.Label valLongName;
		private System.Windows.Forms.Label lblPriority;
		private System.Windows.Forms.Label lblReplication;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblTimeout;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.Label lblKey;
		private System.Windows.Forms.Label lblLongName;
		private System.Windows.Forms.Label valBackingStoreInterval;
		private System.Windows.Forms.Label valBackingStoreMode;
		private System.Windows.Forms.Label lblBackingStoreInterval;
		private System.Windows.Forms.Label lblBackingStoreMode;
		private System.Windows.Forms.Label valCoherencyInterval;
		private System.Windows.Forms.Label valCoherencyPolicy;
		private System.Windows.Forms.Label lblCoherencyInterval;
		private System.Windows.Forms.Label lblCoherencyPolicy;
		private System.Windows.Forms.Label valRemoteAccessAllowed;
		private System.Windows.Forms.Label lblRemoteAccessAllowed;
		private System.Windows.Forms.Label valIsProxy;
		private System.Windows.Forms.Label lblIsProxy;
		private System.Windows.Forms.Label valUpdateTime;
		private System.Windows.Forms.Label lblUpdateTime;
		private System.Windows.Forms.Label valCreateTime;
		private System.Windows.Forms.Label lblCreateTime;
		private System.Windows.Forms.Label lblParents;
		private System.Windows.Forms.Panel dependencyFrame;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
	}
}
