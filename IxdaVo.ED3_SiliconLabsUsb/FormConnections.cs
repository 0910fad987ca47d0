/*
 * Two modal choosers, one for USB dongles and one for discovered ED3 devices, share the layout
 * that ChooserLayout.Build adds to each form. Build returns the combo box, and each form fills it
 * from its InterfaceList. The caller sets InterfaceList, shows the dialog, then reads ComPort() or
 * Address() from the selected entry. FormConnections fills its combo in OnLoad, but FormDevices
 * fills it only when PopulateCombo is called. With nothing selected, ComPort gives 0 and Address
 * gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IxdaVo.ED3_SiliconLabsUsb
{
    /// <summary>
    /// Modal chooser shown when more than one ED3 dongle is found; ComPort() gives the chosen one's port.
    /// </summary>
    public class FormConnections : Form
    {
        /// <summary>
        /// Starts as an empty list, so loading the form without setting InterfaceList leaves the
        /// combo empty and ComPort returning 0.
        /// </summary>
        private List<SilLabsUsbInfo> lstInterfaces = new List<SilLabsUsbInfo>();
        private ComboBox comboInterfaces;

        public FormConnections()
        {
            Text = "ED3 Dongles";
            comboInterfaces = ChooserLayout.Build(this);
        }

        /// <summary>
        /// The setter replaces the list reference. OnLoad reads the list, so it must be set before
        /// the dialog is shown.
        /// </summary>
        public List<SilLabsUsbInfo> InterfaceList
        {
            get { return lstInterfaces; }
            set { lstInterfaces = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Clearing first stops the entries from doubling if OnLoad runs again on the same
            // instance.
            comboInterfaces.Items.Clear();
            foreach (SilLabsUsbInfo info in lstInterfaces)
            {
                comboInterfaces.Items.Add(info);
            }
            if (comboInterfaces.Items.Count > 0)
            {
                // Choosing the first entry lets OK return a port even when the user never touches
                // the list.
                comboInterfaces.SelectedIndex = 0;
            }
            base.OnLoad(e);
        }

        public int ComPort()
        {
            // The as cast yields null when no item is selected, which becomes the 0 result below.
            SilLabsUsbInfo info = comboInterfaces.SelectedItem as SilLabsUsbInfo;
            return (info == null) ? 0 : info.PortNum;
        }
    }

    /// <summary>
    /// Modal chooser of the discovered ED3s; Address() gives the chosen one's Bluetooth address.
    /// </summary>
    public class FormDevices : Form
    {
        private List<Ed3DeviceInfo> lstDevices = new List<Ed3DeviceInfo>();
        private ComboBox comboDevices;

        public FormDevices()
        {
            Text = "ED3 Devices";
            comboDevices = ChooserLayout.Build(this);
        }

        public List<Ed3DeviceInfo> InterfaceList
        {
            get { return lstDevices; }
            set { lstDevices = value; }
        }

        /// <summary>
        /// OnLoad does not call this. The caller must call it after setting InterfaceList and
        /// before showing the form, or the combo stays empty.
        /// </summary>
        public void PopulateCombo()
        {
            comboDevices.Items.Clear();
            foreach (Ed3DeviceInfo info in lstDevices)
            {
                comboDevices.Items.Add(info);
            }
            if (comboDevices.Items.Count > 0)
            {
                comboDevices.SelectedIndex = 0;
            }
        }

        public string Address()
        {
            Ed3DeviceInfo info = comboDevices.SelectedItem as Ed3DeviceInfo;
            return (info == null) ? "" : info.Address;
        }
    }

    /// <summary>
    /// The layout both choosers share: a drop-down list with OK and Cancel.
    /// </summary>
    internal static class ChooserLayout
    {
        /// <summary>
        /// Because each button has a DialogResult, clicking it closes a modal dialog with OK or
        /// Cancel without any click handler. DropDownList style blocks typed text, so SelectedItem
        /// is always one of the added objects or null.
        /// </summary>
        internal static ComboBox Build(Form frm)
        {
            ComboBox combo = new ComboBox();
            combo.Name = "comboChoice";
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.SetBounds(12, 12, 316, 21);
            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(172, 48, 75, 23);
            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(253, 48, 75, 23);
            // 340 wide fits the combo and the Cancel button, which both end at x = 328 (12 + 316
            // and 253 + 75), with a 12-pixel margin on the right.
            frm.ClientSize = new System.Drawing.Size(340, 84);
            frm.FormBorderStyle = FormBorderStyle.FixedDialog;
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.MaximizeBox = false;
            frm.MinimizeBox = false;
            frm.Controls.AddRange(new Control[] { combo, btnOK, btnCancel });
            frm.AcceptButton = btnOK;
            frm.CancelButton = btnCancel;
            return combo;
        }
    }
}
