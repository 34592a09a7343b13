/*
 * A fixed-size dialog that lets the user pick three tree view colors (new item, different files,
 * empty position), each through one shared ColorDialog opened from a small swatch button. The
 * constructor builds the controls, swaps in localized captions and calls Reset, so the starting
 * colors come from Reset and not from the field initializers. A picked color is written to its
 * public field at once. Swatches are repainted from the fields whenever the form is activated. OK
 * and Cancel only set DialogResult and close.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX.Comparer
{
	/// <summary>
	/// Summary description for ColorsOptions.
	/// </summary>
	public class ColorsOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ColorDialog colorDialog;
		private System.Windows.Forms.Button colorButton1;
		private System.Windows.Forms.Button colorButton2;
		private System.Windows.Forms.Button colorButton3;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox colorsGroupBox;
		private System.Windows.Forms.Label labelDiff;
		private System.Windows.Forms.Label labelEmpty;
		private System.Windows.Forms.Label labelNew;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Callers read these after the dialog closes; the initial values here are replaced by
		/// Reset in the constructor.
		/// </summary>
		public Color firstColor = Color.Red;
		public Color secondColor = Color.Green;
		public Color thirdColor = Color.White;
		public ColorsOptions()
		{

			InitializeComponent();
			InitStrings();
			Reset();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the cod editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelDiff = new System.Windows.Forms.Label();
			this.labelEmpty = new System.Windows.Forms.Label();
			this.colorButton2 = new System.Windows.Forms.Button();
			this.colorButton3 = new System.Windows.Forms.Button();
			this.colorsGroupBox = new System.Windows.Forms.GroupBox();
			this.colorButton1 = new System.Windows.Forms.Button();
			this.labelNew = new System.Windows.Forms.Label();
			this.colorsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(8, 120);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(72, 24);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(120, 120);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(72, 24);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelDiff
			// 
			this.labelDiff.Location = new System.Drawing.Point(32, 48);
			this.labelDiff.Name = "labelDiff";
			this.labelDiff.Size = new System.Drawing.Size(80, 16);
			this.labelDiff.TabIndex = 6;
			this.labelDiff.Text = "Different files";
			// 
			// labelEmpty
			// 
			this.labelEmpty.Location = new System.Drawing.Point(32, 72);
			this.labelEmpty.Name = "labelEmpty";
			this.labelEmpty.Size = new System.Drawing.Size(80, 16);
			this.labelEmpty.TabIndex = 7;
			this.labelEmpty.Text = "Empty position";
			// 
			// colorButton2
			// 
			this.colorButton2.BackColor = System.Drawing.Color.Firebrick;
			this.colorButton2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton2.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.colorButton2.Location = new System.Drawing.Point(128, 48);
			this.colorButton2.Name = "colorButton2";
			this.colorButton2.Size = new System.Drawing.Size(16, 16);
			this.colorButton2.TabIndex = 9;
			this.colorButton2.Click += new System.EventHandler(this.colorButton2Click);
			// 
			// colorButton3
			// 
			this.colorButton3.BackColor = System.Drawing.Color.Firebrick;
			this.colorButton3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton3.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.colorButton3.Location = new System.Drawing.Point(128, 72);
			this.colorButton3.Name = "colorButton3";
			this.colorButton3.Size = new System.Drawing.Size(16, 16);
			this.colorButton3.TabIndex = 10;
			this.colorButton3.Click += new System.EventHandler(this.colorButton3Click);
			// 
			// colorsGroupBox
			// 
			this.colorsGroupBox.Controls.Add(this.colorButton1);
			this.colorsGroupBox.Controls.Add(this.labelNew);
			this.colorsGroupBox.Controls.Add(this.labelDiff);
			this.colorsGroupBox.Controls.Add(this.colorButton3);
			this.colorsGroupBox.Controls.Add(this.labelEmpty);
			this.colorsGroupBox.Controls.Add(this.colorButton2);
			this.colorsGroupBox.Location = new System.Drawing.Point(8, 8);
			this.colorsGroupBox.Name = "colorsGroupBox";
			this.colorsGroupBox.Size = new System.Drawing.Size(184, 104);
			this.colorsGroupBox.TabIndex = 11;
			this.colorsGroupBox.TabStop = false;
			this.colorsGroupBox.Text = "Tree view colors";
			// 
			// colorButton1
			// 
			this.colorButton1.BackColor = System.Drawing.Color.Firebrick;
			this.colorButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorButton1.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.colorButton1.Location = new System.Drawing.Point(128, 24);
			this.colorButton1.Name = "colorButton1";
			this.colorButton1.Size = new System.Drawing.Size(16, 16);
			this.colorButton1.TabIndex = 8;
			this.colorButton1.Click += new System.EventHandler(this.colorButton1Click);
			// 
			// labelNew
			// 
			this.labelNew.Location = new System.Drawing.Point(32, 24);
			this.labelNew.Name = "labelNew";
			this.labelNew.Size = new System.Drawing.Size(80, 16);
			this.labelNew.TabIndex = 5;
			this.labelNew.Text = "New folder/file";
			// 
			// ColorsOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(202, 151);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.colorsGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColorsOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Colors";
			this.Activated += new System.EventHandler(this.formEnter);
			this.colorsGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		// Init dialog control strings with Locale strings
		private void InitStrings()
		{
			// Each key is looked up through the ResourceManager singleton and overwrites the
			// caption set by InitializeComponent.
			buttonOK.Text = ResourceManager.Instance.GetString("Comparer.Options.Button.OK");
			buttonCancel.Text = ResourceManager.Instance.GetString("Comparer.Options.Button.Cancel");
			labelDiff.Text = ResourceManager.Instance.GetString("Comparer.Options.DiffLabel");
			labelEmpty.Text = ResourceManager.Instance.GetString("Comparer.Options.EmptyLabel");
			labelNew.Text = ResourceManager.Instance.GetString("Comparer.Options.NewLabel");
			colorsGroupBox.Text = ResourceManager.Instance.GetString("Comparer.Options.Colors");
			this.Text = ResourceManager.Instance.GetString("Comparer.Options.Text");

		}

		/// <summary>
		/// Only the fields change here; the swatch buttons show the new colors the next time the
		/// form is activated.
		/// </summary>
		public void Reset()
		{
		    firstColor = Color.YellowGreen;
		    secondColor = Color.LightBlue;
		    thirdColor = Color.WhiteSmoke;
		}

		private void colorButton1Click(object sender, System.EventArgs e)
		{
			// The dialog opens on the current color, and the field and swatch change only if the
			// user confirms with OK.
			colorDialog.Color = firstColor;
			if (colorDialog.ShowDialog() == DialogResult.OK)
			{
				firstColor = colorDialog.Color;
				colorButton1.BackColor = firstColor;
			}

		}

		private void colorButton2Click(object sender, System.EventArgs e)
		{
			colorDialog.Color = secondColor;
			if (colorDialog.ShowDialog()== DialogResult.OK)
			{
				secondColor = colorDialog.Color;
				colorButton2.BackColor = secondColor;
			}
		}

		private void colorButton3Click(object sender, System.EventArgs e)
		{
			colorDialog.Color = thirdColor;
			if (colorDialog.ShowDialog()== DialogResult.OK)
			{
				thirdColor = colorDialog.Color;
				colorButton3.BackColor = thirdColor;
			}
		}

		/// <summary>
		/// Runs on every activation and replaces the placeholder Firebrick swatches with the
		/// current fields, so a Reset or field assignment made between showings is picked up.
		/// </summary>
		private void formEnter(object sender, System.EventArgs e)
		{
			colorButton1.BackColor = firstColor;
			colorButton2.BackColor = secondColor;
			colorButton3.BackColor = thirdColor;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			Close();
		}


		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
