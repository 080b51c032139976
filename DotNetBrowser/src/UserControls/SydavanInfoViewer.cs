/*
 * Displays the metadata of one selected cache object. OnSelected writes the key bytes as a string
 * (via BytesToHexString), the name and every metadata field into the value labels, or blanks them
 * through SetFieldsToUnknown when the object is not found. Parent keys become link labels in a
 * one-column table, with one auto-sized row each, rebuilt on every selection after the previous
 * links are disposed. A link click hands its parent key, stored in Tag, to the parent form's
 * NavigateToObject, and the key label's context menu copies the key text.
 */
using System;
using System.Windows.Forms;
using Sydavan.Client;
using DotNetBrowser.Helpers;


namespace DotNetBrowser.UserControls
{
    public partial class SydavanInfoViewer : UserControl
	{
		/// <summary>
		/// A create or update time equal to this instant is shown as "Unknown" instead of a date.
		/// </summary>
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public SydavanInfoViewer()
		{
			InitializeComponent();

			// add the padding for the scrollbar
			int width = SystemInformation.VerticalScrollBarWidth;
			// Right padding as wide as a vertical scrollbar keeps links from sitting under the
			// scrollbar that AutoScroll may add.
			tableLayoutPanel.Padding = new Padding(0, 0, width, 0);
		}
		public void OnSelected(StateServerKey key, ReadMetadataResult metaResult, string stringKey)
		{
			// The caption and key text are set before the not-found check, so the key still shows
			// for a missing object, while SetFieldsToUnknown later overwrites the name with
			// "<Unknown>".
			if (key.IsSessionKey)
			{
				lblLongName.Text = "Session/Output Cache ID:";
			}
			else
			{
				lblLongName.Text = "Object Name:";
			}
			valKey.Text = SortableSydavanKey.BytesToHexString(key.ToByteArray());
			if (!String.IsNullOrEmpty(stringKey))
			{
				valLongName.Text = stringKey;
			}
			else
			{
				valLongName.Text = "<none>";
			}

			// Only ObjectNotFound takes this path; any other status goes on to read Metadata.
			if (metaResult.Status == StateServerResult.ObjectNotFound)
			{
				SetFieldsToUnknown();
				return;
			}
			ExtendedObjectMetadata meta = metaResult.Metadata;
			// Bytes become KB rounded to two places, e.g. 3000 bytes gives 3000 / 1024 =
			// 2.9296875, shown as 2.93.
			valSize.Text = decimal.Round((decimal)meta.ObjectSize / 1024, 2).ToString();
			valTimeout.Text = meta.TimeoutTimeSpan.ToString();
			// A zero timeout is shown as infinite, e.g. "00:00:00 (infinite)".
			if (meta.TimeoutTimeSpan == TimeSpan.Zero)
			{
				valTimeout.Text += " (infinite)";
			}
			switch(meta.TimeoutType)
			{
				case TimeoutType.AbsoluteTimeout:
					valTimeoutType.Text = "Absolute";
					break;
				case TimeoutType.SlidingTimeout:
					valTimeoutType.Text = "Sliding";
					break;
				case TimeoutType.ResetTimeoutOnUpdate:
					valTimeoutType.Text = "Reset on Update";
					break;
				default:
					valTimeoutType.Text = "Unknown";
					break;
			}
			valReplication.Text = meta.IsReplicationAllowed ? "Yes" : "No";
			// Any priority other than NormalPreemption is shown as "Not Removable".
			valPriority.Text = meta.PreemptionPriority == ObjectPreemptionPriority.NormalPreemption ? "Normal" : "Not Removable";

			valIsProxy.Text = meta.IsProxy ? "Yes" : "No";
			valCreateTime.Text = meta.CreateTime == Epoch ? "Unknown" : meta.CreateTime.ToLocalTime().ToString();
			valUpdateTime.Text = meta.UpdateTime == Epoch ? "Unknown" : meta.UpdateTime.ToLocalTime().ToString();

			switch(meta.BackingStoreMode)
			{
				case BackingStoreAsyncPolicy.None:
					valBackingStoreMode.Text = "None";
					break;
				case BackingStoreAsyncPolicy.RefreshAhead:
					valBackingStoreMode.Text = "Refresh-ahead";
					break;
				case BackingStoreAsyncPolicy.WriteBehind:
					valBackingStoreMode.Text = "Write-behind";
					break;
				default:
					valBackingStoreMode.Text = "Unknown";
					break;
			}
			valBackingStoreInterval.Text = meta.BackingStoreInterval.ToString();
			valRemoteAccessAllowed.Text = meta.AllowRemoteAccess ? "Yes" : "No";
			switch(meta.DefaultCoherencyPolicy)
			{
				case GeoServerCoherencyPolicy.None:
					valCoherencyPolicy.Text = "None";
					break;
				case GeoServerCoherencyPolicy.Notify:
					valCoherencyPolicy.Text = "Notify";
					break;
				case GeoServerCoherencyPolicy.Poll:
					valCoherencyPolicy.Text = "Poll";
					break;
				default:
					valCoherencyPolicy.Text = "Unknown";
					break;
			}
			valCoherencyInterval.Text = meta.CoherencyInterval.ToString();

			// build the dependency UI
			DisposeDependencyLinks();
			// Clearing the styles and count drops the two rows set up by the designer, so each
			// selection starts from an empty table.
			tableLayoutPanel.RowStyles.Clear();
			tableLayoutPanel.RowCount = 0;
			foreach (StateServerKey parent in meta.Parents)
			{
				LinkLabel label = new LinkLabel();
				string displayableParentString = null;
				// When this check fails or ToDisplayString returns null, the link falls back to
				// the key's byte string.
				if (ServerStatus.CanConnect(true))
				{
					displayableParentString = parent.ToDisplayString();
				}
				if (displayableParentString != null)
				{
					label.Text = displayableParentString;
				}
				else
				{
					label.Text = SortableSydavanKey.BytesToHexString(parent.ToByteArray());
				}
				label.Tag = parent;
				label.LinkClicked += linkParent_LinkClicked;
				// the only way to get the size to auto size (appropriately) is to add new
				// rows and set the row size type, the table layout does not provide an 
				// option for this. This will end up adding n number of rows for n number of
				// parents that the current object has.
				int rowIndex = tableLayoutPanel.RowCount;
				// Three parents, for example, produce rows 0, 1 and 2, each with its own AutoSize
				// style.
				tableLayoutPanel.RowCount = rowIndex + 1;
				tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
				tableLayoutPanel.Controls.Add(label, 0, rowIndex);
			}
		}
		private void SetFieldsToUnknown()
		{
			valLongName.Text = "<Unknown>";
			valSize.Text = "0";
			valTimeout.Text = TimeSpan.Zero.ToString();
			valTimeoutType.Text = "<Unknown>";
			valReplication.Text = "<Unknown>";
			valPriority.Text = "<Unknown>";
			valBackingStoreMode.Text = "<Unknown>";
			valBackingStoreInterval.Text = TimeSpan.Zero.ToString();
			valRemoteAccessAllowed.Text = "<Unknown>";
			valCoherencyPolicy.Text = "<Unknown>";
			valCoherencyInterval.Text = TimeSpan.Zero.ToString();
			valIsProxy.Text = "<Unknown>";
			valCreateTime.Text = "<Unknown>";
			valUpdateTime.Text = "<Unknown>";
			DisposeDependencyLinks();
		}

		// Removing a link from the panel leaves it undisposed, so each one is disposed instead.
		private void DisposeDependencyLinks()
		{
			// Disposing a child also removes it from Controls, so index 0 is always the next link
			// and the loop ends at zero.
			while (tableLayoutPanel.Controls.Count > 0)
			{
				tableLayoutPanel.Controls[0].Dispose();
			}
		}

		private void linkParent_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Tag holds the StateServerKey set in OnSelected, and ParentForm must be a frmMain for
			// this cast to succeed.
			StateServerKey parentKey = (StateServerKey)((LinkLabel)sender).Tag;
			((frmMain)ParentForm).NavigateToObject(parentKey);
		}

		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Passing true keeps the copied key on the clipboard after the application exits.
			Clipboard.SetDataObject(valKey.Text, true);
		}
	}
}
