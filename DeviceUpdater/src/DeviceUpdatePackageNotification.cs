/*
 * Builds the update package dialog entirely in code, with no designer file: a read-only,
 * scrollable text box shows the package text above OK and Cancel buttons. Each button carries a
 * DialogResult, so clicking it closes a modal showing of the form with that result. AcceptButton
 * and CancelButton map Enter and Esc to the same two results.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DeviceUpdater
{
    /// <summary>
    /// Shows the text of an update package (its UpdatePackageInfo.txt) before it runs in Normal
    /// mode; OK runs the package, Cancel declines it.
    /// </summary>
    public class DeviceUpdatePackageNotification : Form
    {
        public DeviceUpdatePackageNotification(string updatePackageInfo)
        {
            Text = "Device update package";
            ClientSize = new Size(480, 320);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            TextBox txtInfo = new TextBox();
            txtInfo.Name = "txtInfo";
            txtInfo.Multiline = true;
            txtInfo.ReadOnly = true;
            txtInfo.ScrollBars = ScrollBars.Vertical;
            txtInfo.Text = updatePackageInfo;
            // The layout is in fixed pixels on the 480x320 client area: the box spans 12 to 468
            // across and 12 to 272 down, and the buttons sit 12 pixels below it. Cancel ends at
            // 393 + 75 = 468, the same right edge as the box, so a size change must move all three
            // controls together.
            txtInfo.SetBounds(12, 12, 456, 260);

            Button btnOk = new Button();
            btnOk.Name = "btnOk";
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.SetBounds(312, 284, 75, 25);

            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(393, 284, 75, 25);

            Controls.AddRange(new Control[] { txtInfo, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }
    }
}
