/*
 * Opens the local store's detail through StoreDetailTests, then clicks the store-name link. It
 * checks that the name dialog's OK button is off for empty text and on for "Orders", and that
 * accepting updates the label and the link.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;

namespace Aldator.Console.Tests
{
    [Collection("console")]
    public class LocalStoreNameTests
    {
        readonly ConsoleFixture _c;
        public LocalStoreNameTests(ConsoleFixture c) { _c = c; }

        [Fact]
        public void SetsTheLocalStoreNameAndRefusesAnEmptyOne()
        {
            // Borrows another test class's helper, using the same shared window.
            var detail = new StoreDetailTests(_c).SelectStore();
            var link = ConsoleFixture.Field<HyperlinkLabelControl>(detail, "linkConfigStoreName");
            var nameLabel = ConsoleFixture.Field<LabelControl>(detail, "lblStoreNameVal");
            // A name left by an earlier test decides whether a warning appears before the dialog.
            bool wasSet = _c.Ui(() => nameLabel.Text) != "<Not set>";

            // Begin, because the link handler opens modal dialogs the test must answer.
            _c.Begin(() => ConsoleFixture.InvokePrivate(detail, "linkConfigStoreName_HyperlinkClick", link, new DevExpress.Utils.HyperlinkClickEventArgs()));
            if (wasSet) Assert.Equal(Properties.Resources.WARN_LOCAL_STORE_NAME_CHANGE, _c.Answer(DialogResult.Yes));
            var dlg = _c.WaitForForm<frmLocalStoreName>();
            var text = ConsoleFixture.Field<TextEdit>(dlg, "txtStoreName");
            var ok = ConsoleFixture.Field<SimpleButton>(dlg, "btnOK");
            _c.Ui(() => { text.Text = ""; });
            Assert.False(_c.Ui(() => ok.Enabled));
            _c.Ui(() => { text.Text = "Orders"; });
            Assert.True(_c.Ui(() => ok.Enabled));
            _c.Ui(() => ok.PerformClick());

            // The label changes after the dialog closes, so it is polled on the UI thread.
            _c.WaitUntil(() => nameLabel.Text == "Orders");
            Assert.Equal("(change)", _c.Ui(() => link.Text));
        }
    }
}
