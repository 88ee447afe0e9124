/*
 * A password dialog: a text box masked with '*', plus OK and Cancel buttons whose DialogResult
 * values close the form, with Enter and Escape mapped to them through AcceptButton and
 * CancelButton. Callers preset or read the typed text through Password. Whenever the text box
 * gains focus, its whole contents are selected, so typing replaces any preset text.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[DesignerGenerated]
public class frmPassword : Form
{
	private IContainer components;

	[AccessedThroughProperty("txtPassword")]
	private TextBox _txtPassword;

	[AccessedThroughProperty("Label1")]
	private Label _Label1;

	[AccessedThroughProperty("btnOK")]
	private Button _btnOK;

	[AccessedThroughProperty("btnCancel")]
	private Button _btnCancel;

	[DebuggerNonUserCode]
	protected override void Dispose(bool disposing)
	{
		try
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
		}
		finally
		{
			base.Dispose(disposing);
		}
	}

	internal virtual TextBox txtPassword
	{
		get
		{
			return _txtPassword;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			// The handler is removed from the previous text box before the field is replaced, so
			// the old control stops raising txtPassword_Enter.
			EventHandler value2 = txtPassword_Enter;
			TextBox textBox = _txtPassword;
			if (textBox != null)
			{
				textBox.Enter -= value2;
			}
			_txtPassword = value;
			textBox = _txtPassword;
			if (textBox != null)
			{
				textBox.Enter += value2;
			}
		}
	}

	internal virtual Label Label1
	{
		get
		{
			return _Label1;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_Label1 = value;
		}
	}

	internal virtual Button btnOK
	{
		get
		{
			return _btnOK;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_btnOK = value;
		}
	}

	internal virtual Button btnCancel
	{
		get
		{
			return _btnCancel;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_btnCancel = value;
		}
	}

	[DebuggerStepThrough]
	private void InitializeComponent()
	{
		txtPassword = new TextBox();
		Label1 = new Label();
		btnOK = new Button();
		btnCancel = new Button();
		SuspendLayout();
		txtPassword.Location = new System.Drawing.Point(53, 85);
		txtPassword.Name = "txtPassword";
		txtPassword.PasswordChar = '*';
		txtPassword.Size = new System.Drawing.Size(299, 37);
		txtPassword.TabIndex = 0;
		Label1.Location = new System.Drawing.Point(15, 20);
		Label1.Name = "Label1";
		Label1.Size = new System.Drawing.Size(358, 62);
		Label1.TabIndex = 1;
		Label1.Text = "A password is required.  Please enter it below.";
		Label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		btnOK.DialogResult = DialogResult.OK;
		btnOK.Location = new System.Drawing.Point(40, 153);
		btnOK.Name = "btnOK";
		btnOK.Size = new System.Drawing.Size(139, 46);
		btnOK.TabIndex = 1;
		btnOK.Text = "OK";
		btnCancel.DialogResult = DialogResult.Cancel;
		btnCancel.Location = new System.Drawing.Point(200, 153);
		btnCancel.Name = "btnCancel";
		btnCancel.Size = new System.Drawing.Size(139, 46);
		btnCancel.TabIndex = 2;
		btnCancel.Text = "Cancel";
		AcceptButton = btnOK;
		AutoScaleBaseSize = new System.Drawing.Size(13, 30);
		BackColor = System.Drawing.Color.LightSteelBlue;
		CancelButton = btnCancel;
		ClientSize = new System.Drawing.Size(385, 230);
		ControlBox = false;
		Controls.Add(btnCancel);
		Controls.Add(btnOK);
		Controls.Add(Label1);
		Controls.Add(txtPassword);
		Font = new System.Drawing.Font("Verdana", 9f);
		ForeColor = System.Drawing.Color.Black;
		FormBorderStyle = FormBorderStyle.FixedSingle;
		Name = "frmPassword";
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "Enter Password";
		ResumeLayout(false);
		PerformLayout();
	}

	public frmPassword()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Password reads txtPassword.Text directly and nothing here clears it, so it still holds the
	/// typed text after Cancel.
	/// </summary>
	public string Password
	{
		get
		{
			string text = txtPassword.Text;
			return text;
		}
		set
		{
			txtPassword.Text = value;
		}
	}

	private void txtPassword_Enter(object sender, EventArgs e)
	{
		// Setting SelectionStart to 0 and SelectionLength to the text length selects everything;
		// six characters give a selection from 0 to 6.
		NewLateBinding.LateSet(RuntimeHelpers.GetObjectValue(RuntimeHelpers.GetObjectValue(sender)), (Type)null, "SelectionStart", new object[1] { 0 }, (string[])null, (Type[])null);
		NewLateBinding.LateSet(RuntimeHelpers.GetObjectValue(RuntimeHelpers.GetObjectValue(sender)), (Type)null, "SelectionLength", new object[1] { Strings.Len(RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(sender), (Type)null, "Text", new object[0], (string[])null, (Type[])null, (bool[])null))) }, (string[])null, (Type[])null);
	}
}
