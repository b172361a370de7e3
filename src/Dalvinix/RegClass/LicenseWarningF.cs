/*
 * Builds a license prompt whose message, link caption, visible buttons and window size depend on a
 * DlgMode value. The constructor first resets the designer layout to empty, hidden buttons and a
 * 710x250 window, then the switch turns on the buttons the mode needs and sets its size. The
 * caller's text is held in a field and copied into the read-only rich text box only when the form
 * is first shown. The buttons carry Yes, No and Cancel dialog results from the designer, and with
 * the control box turned off the window has no close button of its own.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Forms;

using HWND = System.IntPtr;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System.Drawing.Design;
using System.Security.Cryptography;
using RegClass;


namespace RegClass
{
    //Different message modes
    public enum DlgMode
    {
        /// <summary>
        /// Values count up from 1 in declaration order, so T3 is 2 and T2 is 3; inserting or
        /// reordering members changes the numbers of every member after that point.
        /// </summary>
        T1=1,
        T3,
        T2,
        T4,
        T5,
        BB,
        T7,
        T8,
        T9,
        T10
    }

    public partial class LicenseWarningF : System.Windows.Forms.Form
    {
        #region Fields

        //Package info in MSG
        public DlgMode currentMode = DlgMode.T1;
        private string infoText = "";
        #endregion

        #region Constructors

        public LicenseWarningF(string _txt, DlgMode _mode)
        {
            InitializeComponent();
            //Standard window size
            this.Width = 710;
            this.Height = 250;

            //Cleans out text from buttons and label
            landLbl.Text = "";
            btnCancel.Text = "";
            btnCancel.Visible = false;
   
            btnNo.Text = "";
            btnNo.Visible = false;
            btnYes.Text = "";
            btnYes.Visible = false;
            // The text is not put into infoTb here; LicenseWarningF_Shown copies it in once the
            // form appears.
            infoText = _txt;

            //Standard text config for labels and buttons
            switch (_mode)
            {
                case DlgMode.T1:
                    // Each label text ends with a space because landLinkLbl follows landLbl in the
                    // same flow panel, so the link reads as the end of the sentence.
                    landLbl.Text = "Obtain license from ";
                    btnYes.Text = "Load license file";
                    btnYes.Visible = true; 
                    btnNo.Text = "Continue with unlicensed version";
                    btnNo.Visible = true;
                    btnCancel.Visible = false;
                    // Width and Height are the outer form size and replace the 694x211 client size
                    // set by the designer.
                    this.Width = 500;
                    this.Height = 200;
                    break;
                // T2 shows only the No button, so No is the only result it offers.
                case DlgMode.T2:
                    landLbl.Text = "Obtain license from ";
                    btnYes.Text = "";
                    btnYes.Visible = false;
                    btnNo.Text = "Continue with unlicensed version";
                    btnNo.Visible = true;
                    btnCancel.Text = "";
                    btnCancel.Visible = false;
                    this.Width = 500;
                    this.Height = 200;
                    break;
                case DlgMode.T3:
                    landLbl.Text = "Obtain additional license from ";
                    btnYes.Text = "Load a different license file";
                    btnYes.Visible = true;
                    btnNo.Text = "Continue with unlicensed version";
                    btnNo.Visible = true;
                    btnCancel.Text = "";
                    btnCancel.Visible = false;
                    this.Width = 500;
                    this.Height = 200;
                    break;
                case DlgMode.T4:
                    landLbl.Text = "Obtain new license from ";
                    btnYes.Text = "Load a different license file";
                    btnYes.Visible = true;
                    btnNo.Text = "Continue with actual license";
                    btnNo.Visible = true;
                    btnCancel.Text = "";
                    btnCancel.Visible = false;
                    this.Width = 500;
                    // T4 is the only two-button mode that keeps the 250-pixel height; the others
                    // drop to 200.
                    this.Height = 250;
                    break;
                case DlgMode.BB:
                    landLbl.Text = "Obtain new license from ";
                    btnYes.Text = "Load license file";
                    btnYes.Visible = true;
                    btnNo.Text = "Continue with unlicensed version";
                    btnNo.Visible = true;
                    btnCancel.Text = "";
                    btnCancel.Visible = false;
                    this.Width = 500;
                    this.Height = 200;
                    break;
                case DlgMode.T7:
                    landLbl.Text = "Obtain commercial license at ";
                    btnYes.Text = "Load a different license file";
                    btnYes.Visible = true;
                    btnNo.Text = "Continue with Demo license";
                    btnNo.Visible = true;
                    btnCancel.Text = "";
                    btnCancel.Visible = false;
                    this.Width = 500;
                    this.Height = 200;
                    break;
                case DlgMode.T8:
                    // T8 is the only mode with all three buttons visible. It widens to 710 because
                    // three 200-pixel buttons with 15-pixel margins on each side need 3 × (200 +
                    // 30) = 690 pixels.
                    landLbl.Text = "Upgrade of a commercial license is available at the reseller ";
                    btnYes.Text = "Load commercial license file";
                    btnYes.Visible = true;
                    btnNo.Text = "Agree and continue with Student license";
                    btnNo.Visible = true;
                    btnCancel.Text = "Continue with unlicensed version";
                    btnCancel.Visible = true;                    
                    this.Width = 710;
                    this.Height = 300;
                    break;
                case DlgMode.T9:
                    landLbl.Text = "Obtain license from ";
                    btnYes.Text = "Select license file";
                    btnYes.Visible = true;
                    btnNo.Text = "Continue with unlicensed version";
                    btnNo.Visible = true;
                    btnCancel.Visible = false;
                    this.Width = 500;
                    this.Height = 200;
                    break;
                case DlgMode.T10:
                    landLbl.Text = "Obtain new license from ";
                    btnYes.Visible = false;
                    btnNo.Visible = false;
                    // With only Cancel visible and captioned Continue, closing through that button
                    // returns DialogResult.Cancel.
                    btnCancel.Text = "Continue";
                    btnCancel.Visible = true;
                    this.Width = 500;
                    this.Height = 200;
                    break;
                // T5 has no case and lands here, as would any undefined number cast to DlgMode.
                // The form then keeps the reset state: no visible buttons, an empty label and the
                // 710x250 size.
                default:
                    return;
            }
        }

        #endregion

        #region Event Handlers

        private void LicenseWarningF_Shown(object sender, EventArgs e)
        {           
            // Runs on the first Shown event, after the constructor has fixed the layout for the
            // mode.
            infoTb.Text = infoText;
        }

        private void landLinkLbl_Click_1(object sender, EventArgs e)
        {
            Process.Start("http://www.vendor.example");
        }

        #endregion

    }
}
