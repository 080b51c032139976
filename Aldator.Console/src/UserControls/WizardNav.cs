/*
 * Builds a vertical list of the wizard's pages when the control loads, so the user can jump
 * between them. The load handler walks up the parent chain to find the enclosing wizard page and
 * takes that page's parent as the wizard. The current page shows as a bold label and each other
 * listed page as a hyperlink whose Tag holds its page, which the click handler reads to select it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using DevExpress.XtraLayout;

namespace Aldator.Console.UserControls
{
    public partial class WizardNav : XtraUserControl
    {
        /// <summary>
        /// Set on load. It is null when the enclosing page's parent is not a WizardControl, and
        /// then no links are built.
        /// </summary>
        WizardControl ParentWizard;

        public WizardNav()
        {
            InitializeComponent();
        }

        private void WizardNav_Load(object sender, EventArgs e)
        {
            WizardPage ParentWizardPage = GetParentWizardPage();
            ParentWizard = ParentWizardPage.Parent as WizardControl;

            if (ParentWizard == null)
                return;

            // Skips the first and last pages. With 5 pages, i runs from 1 to 3 and fills rows 0 to
            // 2, which is why RowIndex is i-1.
            for (int i = 1; i < ParentWizard.Pages.Count - 1; i++)
            {
                RowDefinition rowDef = new RowDefinition(Root);
                tableGroup.OptionsTableLayoutGroup.RowDefinitions.Add(rowDef);

                if (ParentWizard.Pages[i] == ParentWizardPage)
                {
                    LabelControl label = new LabelControl();
                    label.Name = ParentWizard.Pages[i].Name + "_Label";
                    label.Text = ParentWizard.Pages[i].Text;
                    label.Font = new Font(label.Font, FontStyle.Bold);

                    LayoutControlItem item = tableGroup.AddItem(string.Empty, label);

                    item.Spacing = new DevExpress.XtraLayout.Utils.Padding(8, 8, 8, 8);
                    item.OptionsTableLayoutItem.RowIndex = i-1;
                    item.OptionsTableLayoutItem.ColumnIndex = 0;
                }
                else
                {
                    HyperlinkLabelControl hyperlink = new HyperlinkLabelControl();
                    hyperlink.Name = ParentWizard.Pages[i].Name + "_Link";
                    hyperlink.Text = ParentWizard.Pages[i].Text;
                    hyperlink.Tag = ParentWizard.Pages[i];
                    hyperlink.HyperlinkClick += new HyperlinkClickEventHandler(Link_HyperlinkClick);

                    LayoutControlItem item = tableGroup.AddItem(string.Empty, hyperlink);
                    item.TextVisible = false;
                    item.Spacing = new DevExpress.XtraLayout.Utils.Padding(8, 8, 8, 8);
                    item.OptionsTableLayoutItem.RowIndex = i-1;
                    item.OptionsTableLayoutItem.ColumnIndex = 0;
                }
            }
        }

        private WizardPage GetParentWizardPage()
        {
            Control ctrl = this.Parent;
            // Stops at the first Form or at the top of the chain, so reaching either without
            // finding a WizardPage throws.
            while ((!(ctrl is Form)) && (ctrl != null))
            {
                if (ctrl is WizardPage)
                    return ctrl as WizardPage;
                ctrl = ctrl.Parent;
            }
            throw new InvalidOperationException("This control can only be used on a DevExpress wizard page.");
        }

        void Link_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            HyperlinkLabelControl label = sender as HyperlinkLabelControl;
            if (label == null)
                return;

            // Tag was set to the target page when the link was built.
            WizardPage page = label.Tag as WizardPage;
            if (page != null)
                ParentWizard.SelectedPage = page;
        }
    }
}
