/*
 * Edits a print-layout file stored as XML and deserialized into a flex object. The layout has five
 * regions: report header, page header, detail line, page footer and report footer. Each region
 * holds, per numbered case, some fixed text and a list of field specs. OK_Click loads the file,
 * and every change of Part or Case goes through LoadNew. LoadNew first writes the editor back into
 * the region and case it last showed (previdx/prevcase), then fills the editor for the new pair.
 * Spec rows move to and from the detail controls through UnloadFields and LoadFields, keyed by
 * loadedidx. The Schema button reads an XSD and builds field-path suggestions by passing the path
 * dictionary through RecursiveScan, ExpandTypes, KeepRootEntries and ShortenNames in that order.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IncaCtls = com.bratanix.IncaControls;

namespace FlexUtil {
	public class Form1 : System.Windows.Forms.Form {
		/// <summary>
		/// Indices of the Part combo. LoadNew and DoSave map each one to a region of fx: 0
		/// reportheader, 1 header, 2 line, 3 footer, 4 reportfooter. Only index 2 is a flexLine,
		/// and only it shows MaxLines and the accumulator controls.
		/// </summary>
		const int RHEADER_IDX = 0;
		const int HEADER_IDX = 1;
		const int LINE_IDX = 2;
		const int FOOTER_IDX = 3;
		const int RFOOTER_IDX = 4;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox Part;
		private System.Windows.Forms.Button Save;
		private System.Windows.Forms.Panel PanelIn;
		private System.Windows.Forms.Button Del;
		private System.Windows.Forms.Button New;
		private System.Windows.Forms.Panel Details;
		private System.Windows.Forms.ComboBox MaskCb;
		private System.Windows.Forms.NumericUpDown AccIdx;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.NumericUpDown Dec;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.NumericUpDown Offset;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown FWidth;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown Col;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown Row;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown Idx;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox Lit;
		private System.Windows.Forms.CheckBox Num;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox Specs;
		private System.Windows.Forms.Label FixedLines;
		private System.Windows.Forms.TextBox Fixed;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label MaxLinesLabel;
		private System.Windows.Forms.NumericUpDown MaxLines;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.NumericUpDown Case;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.NumericUpDown PageLength;
		private System.Windows.Forms.Panel Panel;
		private System.Windows.Forms.Button Schema;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.TextBox Field;
		private System.Windows.Forms.Panel panel2;
		private IncaCtls.FileSelect fs;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Label PosLabel;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Trimmed path from the command line; Form1_Load opens it automatically when it is not
		/// empty.
		/// </summary>
		private string FileParam;
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Part = new System.Windows.Forms.ComboBox();
			this.Save = new System.Windows.Forms.Button();
			this.PanelIn = new System.Windows.Forms.Panel();
			this.PosLabel = new System.Windows.Forms.Label();
			this.Del = new System.Windows.Forms.Button();
			this.New = new System.Windows.Forms.Button();
			this.Details = new System.Windows.Forms.Panel();
			this.Field = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.MaskCb = new System.Windows.Forms.ComboBox();
			this.AccIdx = new System.Windows.Forms.NumericUpDown();
			this.label12 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.Dec = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.Offset = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.FWidth = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.Col = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.Row = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.Idx = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.Lit = new System.Windows.Forms.CheckBox();
			this.Num = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.Specs = new System.Windows.Forms.ListBox();
			this.FixedLines = new System.Windows.Forms.Label();
			this.Fixed = new System.Windows.Forms.TextBox();
			this.Cancel = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.MaxLinesLabel = new System.Windows.Forms.Label();
			this.MaxLines = new System.Windows.Forms.NumericUpDown();
			this.label10 = new System.Windows.Forms.Label();
			this.Case = new System.Windows.Forms.NumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.PageLength = new System.Windows.Forms.NumericUpDown();
			this.Panel = new System.Windows.Forms.Panel();
			this.Schema = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.OK = new System.Windows.Forms.Button();
			this.fs = new IncaCtls.FileSelect();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.PanelIn.SuspendLayout();
			this.Details.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.AccIdx)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Dec)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Offset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.FWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Col)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Row)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Idx)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.MaxLines)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Case)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PageLength)).BeginInit();
			this.Panel.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// Part
			// 
			this.Part.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Part.ItemHeight = 13;
			this.Part.Items.AddRange(new object[] {
            "Επικεφαλίδα 1ης σελίδας",
            "Επικεφαλίδα όλων των σελίδων (και της 1ης)",
            "Αναλυτική γραμμή",
            "Υποσέλιδο όλων των σελίδων πλην της τελευταίας",
            "Υποσέλιδο τελευταίας σελίδας"});
			this.Part.Location = new System.Drawing.Point(78, 41);
			this.Part.Name = "Part";
			this.Part.Size = new System.Drawing.Size(413, 21);
			this.Part.TabIndex = 5;
			this.Part.SelectedIndexChanged += new System.EventHandler(this.Part_SelectedIndexChanged);
			// 
			// Save
			// 
			this.Save.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Save.Location = new System.Drawing.Point(144, 361);
			this.Save.Name = "Save";
			this.Save.Size = new System.Drawing.Size(75, 23);
			this.Save.TabIndex = 9;
			this.Save.Text = "Σώσιμο";
			this.Save.Click += new System.EventHandler(this.Save_Click);
			// 
			// PanelIn
			// 
			this.PanelIn.Controls.Add(this.PosLabel);
			this.PanelIn.Controls.Add(this.Del);
			this.PanelIn.Controls.Add(this.New);
			this.PanelIn.Controls.Add(this.Details);
			this.PanelIn.Controls.Add(this.Specs);
			this.PanelIn.Controls.Add(this.FixedLines);
			this.PanelIn.Controls.Add(this.Fixed);
			this.PanelIn.Location = new System.Drawing.Point(11, 68);
			this.PanelIn.Name = "PanelIn";
			this.PanelIn.Size = new System.Drawing.Size(640, 286);
			this.PanelIn.TabIndex = 8;
			this.PanelIn.Visible = false;
			// 
			// Del
			// 
			this.Del.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Del.Location = new System.Drawing.Point(152, 256);
			this.Del.Name = "Del";
			this.Del.Size = new System.Drawing.Size(56, 23);
			this.Del.TabIndex = 4;
			this.Del.Text = "X";
			this.Del.Click += new System.EventHandler(this.Del_Click);
			// 
			// New
			// 
			this.New.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.New.Location = new System.Drawing.Point(32, 256);
			this.New.Name = "New";
			this.New.Size = new System.Drawing.Size(56, 23);
			this.New.TabIndex = 3;
			this.New.Text = "+";
			this.New.Click += new System.EventHandler(this.New_Click);
			// 
			// Details
			// 
			this.Details.Controls.Add(this.Field);
			this.Details.Controls.Add(this.button1);
			this.Details.Controls.Add(this.MaskCb);
			this.Details.Controls.Add(this.AccIdx);
			this.Details.Controls.Add(this.label12);
			this.Details.Controls.Add(this.label8);
			this.Details.Controls.Add(this.Dec);
			this.Details.Controls.Add(this.label7);
			this.Details.Controls.Add(this.Offset);
			this.Details.Controls.Add(this.label6);
			this.Details.Controls.Add(this.FWidth);
			this.Details.Controls.Add(this.label5);
			this.Details.Controls.Add(this.Col);
			this.Details.Controls.Add(this.label4);
			this.Details.Controls.Add(this.Row);
			this.Details.Controls.Add(this.label3);
			this.Details.Controls.Add(this.Idx);
			this.Details.Controls.Add(this.label2);
			this.Details.Controls.Add(this.Lit);
			this.Details.Controls.Add(this.Num);
			this.Details.Controls.Add(this.label1);
			this.Details.Location = new System.Drawing.Point(272, 144);
			this.Details.Name = "Details";
			this.Details.Size = new System.Drawing.Size(360, 135);
			this.Details.TabIndex = 5;
			this.Details.Visible = false;
			// 
			// Field
			// 
			this.Field.AutoCompleteCustomSource.AddRange(new string[] {
            "##ACC1"});
			this.Field.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.Field.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
			this.Field.Location = new System.Drawing.Point(53, 0);
			this.Field.Name = "Field";
			this.Field.Size = new System.Drawing.Size(173, 20);
			this.Field.TabIndex = 23;
			this.Field.TextChanged += new System.EventHandler(this.Field_TextChanged);
			this.Field.Leave += new System.EventHandler(this.Field_Leave);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(232, 0);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(18, 25);
			this.button1.TabIndex = 22;
			this.button1.Text = "?";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// MaskCb
			// 
			this.MaskCb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.MaskCb.FormattingEnabled = true;
			this.MaskCb.Items.AddRange(new object[] {
            "Απλή",
            "Κενά για αξία 0"});
			this.MaskCb.Location = new System.Drawing.Point(180, 105);
			this.MaskCb.Name = "MaskCb";
			this.MaskCb.Size = new System.Drawing.Size(179, 21);
			this.MaskCb.TabIndex = 20;
			// 
			// AccIdx
			// 
			this.AccIdx.Location = new System.Drawing.Point(199, 77);
			this.AccIdx.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
			this.AccIdx.Name = "AccIdx";
			this.AccIdx.Size = new System.Drawing.Size(48, 20);
			this.AccIdx.TabIndex = 19;
			this.AccIdx.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(133, 79);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(60, 13);
			this.label12.TabIndex = 18;
			this.label12.Text = "Αθροιστής";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(112, 103);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(62, 23);
			this.label8.TabIndex = 16;
			this.label8.Text = "Μάσκα";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Dec
			// 
			this.Dec.Location = new System.Drawing.Point(312, 77);
			this.Dec.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
			this.Dec.Name = "Dec";
			this.Dec.Size = new System.Drawing.Size(48, 20);
			this.Dec.TabIndex = 15;
			this.Dec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(256, 77);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(56, 23);
			this.label7.TabIndex = 14;
			this.label7.Text = "Δεκαδικά";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Offset
			// 
			this.Offset.Location = new System.Drawing.Point(312, 52);
			this.Offset.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
			this.Offset.Name = "Offset";
			this.Offset.Size = new System.Drawing.Size(48, 20);
			this.Offset.TabIndex = 13;
			this.Offset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(264, 52);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(48, 23);
			this.label6.TabIndex = 12;
			this.label6.Text = "Offset";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// FWidth
			// 
			this.FWidth.Location = new System.Drawing.Point(200, 52);
			this.FWidth.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
			this.FWidth.Name = "FWidth";
			this.FWidth.Size = new System.Drawing.Size(48, 20);
			this.FWidth.TabIndex = 11;
			this.FWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(144, 52);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(56, 23);
			this.label5.TabIndex = 10;
			this.label5.Text = "Πλάτος";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Col
			// 
			this.Col.Location = new System.Drawing.Point(312, 27);
			this.Col.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
			this.Col.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.Col.Name = "Col";
			this.Col.Size = new System.Drawing.Size(48, 20);
			this.Col.TabIndex = 8;
			this.Col.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Col.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(256, 27);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 23);
			this.label4.TabIndex = 7;
			this.label4.Text = "Στήλη";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Row
			// 
			this.Row.Location = new System.Drawing.Point(200, 27);
			this.Row.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.Row.Name = "Row";
			this.Row.Size = new System.Drawing.Size(48, 20);
			this.Row.TabIndex = 6;
			this.Row.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Row.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(152, 27);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 23);
			this.label3.TabIndex = 5;
			this.label3.Text = "Γραμμή";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Idx
			// 
			this.Idx.Location = new System.Drawing.Point(312, 0);
			this.Idx.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.Idx.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.Idx.Name = "Idx";
			this.Idx.Size = new System.Drawing.Size(48, 20);
			this.Idx.TabIndex = 2;
			this.Idx.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Idx.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(256, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "Δείκτης";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Lit
			// 
			this.Lit.Location = new System.Drawing.Point(8, 50);
			this.Lit.Name = "Lit";
			this.Lit.Size = new System.Drawing.Size(104, 24);
			this.Lit.TabIndex = 9;
			this.Lit.Text = "Κείμενο";
			this.Lit.CheckedChanged += new System.EventHandler(this.Lit_CheckedChanged);
			// 
			// Num
			// 
			this.Num.Location = new System.Drawing.Point(8, 26);
			this.Num.Name = "Num";
			this.Num.Size = new System.Drawing.Size(104, 24);
			this.Num.TabIndex = 4;
			this.Num.Text = "Αριθμητικό";
			this.Num.CheckedChanged += new System.EventHandler(this.Num_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(5, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 23);
			this.label1.TabIndex = 3;
			this.label1.Text = "Πεδίο";
			// 
			// Specs
			// 
			this.Specs.Location = new System.Drawing.Point(8, 146);
			this.Specs.Name = "Specs";
			this.Specs.Size = new System.Drawing.Size(248, 108);
			this.Specs.TabIndex = 2;
			this.Specs.SelectedIndexChanged += new System.EventHandler(this.Specs_SelectedIndexChanged);
			// 
			// FixedLines
			// 
			this.FixedLines.Location = new System.Drawing.Point(8, 18);
			this.FixedLines.Name = "FixedLines";
			this.FixedLines.Size = new System.Drawing.Size(100, 23);
			this.FixedLines.TabIndex = 0;
			this.FixedLines.Text = "Σταθερό κείμενο";
			// 
			// Fixed
			// 
			this.Fixed.AcceptsReturn = true;
			this.Fixed.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
			this.Fixed.Location = new System.Drawing.Point(8, 42);
			this.Fixed.Multiline = true;
			this.Fixed.Name = "Fixed";
			this.Fixed.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.Fixed.Size = new System.Drawing.Size(624, 88);
			this.Fixed.TabIndex = 1;
			this.Fixed.WordWrap = false;
			this.Fixed.Leave += new System.EventHandler(this.Fixed_Leave);
			this.Fixed.Enter += new System.EventHandler(this.Fixed_Enter);
			// 
			// Cancel
			// 
			this.Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Cancel.Location = new System.Drawing.Point(416, 361);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(75, 23);
			this.Cancel.TabIndex = 10;
			this.Cancel.Text = "Άκυρο";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 45);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(64, 17);
			this.label9.TabIndex = 4;
			this.label9.Text = "Περιοχή";
			// 
			// MaxLinesLabel
			// 
			this.MaxLinesLabel.Location = new System.Drawing.Point(438, 13);
			this.MaxLinesLabel.Name = "MaxLinesLabel";
			this.MaxLinesLabel.Size = new System.Drawing.Size(130, 20);
			this.MaxLinesLabel.TabIndex = 0;
			this.MaxLinesLabel.Text = "Αναλυτικές Γραμμές";
			this.MaxLinesLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// MaxLines
			// 
			this.MaxLines.Location = new System.Drawing.Point(574, 11);
			this.MaxLines.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.MaxLines.Name = "MaxLines";
			this.MaxLines.Size = new System.Drawing.Size(48, 20);
			this.MaxLines.TabIndex = 1;
			this.MaxLines.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(506, 45);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(62, 13);
			this.label10.TabIndex = 6;
			this.label10.Text = "Περίπτωση";
			// 
			// Case
			// 
			this.Case.Location = new System.Drawing.Point(574, 42);
			this.Case.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
			this.Case.Name = "Case";
			this.Case.Size = new System.Drawing.Size(48, 20);
			this.Case.TabIndex = 7;
			this.Case.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Case.ValueChanged += new System.EventHandler(this.Case_ValueChanged);
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(12, 13);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(202, 20);
			this.label11.TabIndex = 2;
			this.label11.Text = "Εκτυπωτικές γραμμές ανά σελίδα";
			// 
			// PageLength
			// 
			this.PageLength.Location = new System.Drawing.Point(220, 13);
			this.PageLength.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.PageLength.Name = "PageLength";
			this.PageLength.Size = new System.Drawing.Size(48, 20);
			this.PageLength.TabIndex = 3;
			this.PageLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.PageLength.Value = new decimal(new int[] {
            66,
            0,
            0,
            0});
			this.PageLength.ValueChanged += new System.EventHandler(this.PageLength_ValueChanged);
			// 
			// Panel
			// 
			this.Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Panel.Controls.Add(this.Schema);
			this.Panel.Controls.Add(this.PageLength);
			this.Panel.Controls.Add(this.label11);
			this.Panel.Controls.Add(this.Case);
			this.Panel.Controls.Add(this.label10);
			this.Panel.Controls.Add(this.MaxLines);
			this.Panel.Controls.Add(this.MaxLinesLabel);
			this.Panel.Controls.Add(this.label9);
			this.Panel.Controls.Add(this.Cancel);
			this.Panel.Controls.Add(this.PanelIn);
			this.Panel.Controls.Add(this.Save);
			this.Panel.Controls.Add(this.Part);
			this.Panel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.Panel.Location = new System.Drawing.Point(0, 137);
			this.Panel.Name = "Panel";
			this.Panel.Size = new System.Drawing.Size(659, 400);
			this.Panel.TabIndex = 3;
			this.Panel.Visible = false;
			// 
			// Schema
			// 
			this.Schema.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
			this.Schema.Location = new System.Drawing.Point(336, 6);
			this.Schema.Name = "Schema";
			this.Schema.Size = new System.Drawing.Size(59, 26);
			this.Schema.TabIndex = 23;
			this.Schema.Text = "Σχήμα";
			this.Schema.UseVisualStyleBackColor = true;
			this.Schema.Click += new System.EventHandler(this.Schema_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.fs);
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(659, 131);
			this.panel2.TabIndex = 5;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.OK);
			this.panel1.Location = new System.Drawing.Point(-6, 77);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(656, 54);
			this.panel1.TabIndex = 3;
			// 
			// OK
			// 
			this.OK.Enabled = false;
			this.OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OK.Location = new System.Drawing.Point(291, 10);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(75, 23);
			this.OK.TabIndex = 0;
			this.OK.Text = "Εντάξει";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// PosLabel
			// 
			this.PosLabel.Location = new System.Drawing.Point(512, 13);
			this.PosLabel.Name = "PosLabel";
			this.PosLabel.Size = new System.Drawing.Size(118, 27);
			this.PosLabel.TabIndex = 6;
			this.PosLabel.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// fs
			// 
			this.fs.Location = new System.Drawing.Point(6, 9);
			this.fs.Name = "fs";
			this.fs.Size = new System.Drawing.Size(631, 62);
			this.fs.TabIndex = 2;
			this.fs.FileChanged += new System.EventHandler(this.fs_OnFileChanged);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(659, 537);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.Panel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Name = "Form1";
			this.Text = "Προδιαγραφές εκτύπωσης";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.PanelIn.ResumeLayout(false);
			this.PanelIn.PerformLayout();
			this.Details.ResumeLayout(false);
			this.Details.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.AccIdx)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Dec)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Offset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.FWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Col)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Row)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Idx)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.MaxLines)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Case)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PageLength)).EndInit();
			this.Panel.ResumeLayout(false);
			this.Panel.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion 
		/// <summary>
		/// Value stored per schema path: the element's type attribute (inherited from its parent
		/// when absent) and its documentation texts joined with '/'.
		/// </summary>
		class ExtraData {
			public string type;
			public string doc;
			public ExtraData(string type, string doc) {
				this.type = type;
				this.doc = doc;
			}
		}
		/// <summary>
		/// A path split into segments, plus the key of its ExtraData in ShortenNames' side
		/// dictionary; the parameterless form means no list and idx -1.
		/// </summary>
		class ListAndInt {
			public List<string> list;
			public int idx;
			public ListAndInt(List<string> list, int idx) {
				this.list = list;
				this.idx = idx;
			}
			public ListAndInt() { list = null; idx = -1;}
		}
		/// <summary>
		/// Region index and case currently shown in the editor; -1 means nothing is shown and
		/// LoadNew has nothing to write back.
		/// </summary>
		private int previdx = -1;
		private int prevcase = -1;
		/// <summary>
		/// Specs row whose values sit in the detail controls, or -1; UnloadFields writes back only
		/// this row.
		/// </summary>
		private int loadedidx = -1;
		private flex fx;
		/// <summary>
		/// Schema paths mapped to type and doc, cleared and rebuilt on each Schema click.
		/// </summary>
		private Dictionary<string, ExtraData> lst = new Dictionary<string, ExtraData>(StringComparer.CurrentCulture);
		/// <summary>
		/// Stops UnloadFields from re-entering itself while it is already writing a row back.
		/// </summary>
		private bool inunload;
		/// <summary>
		/// show_cancel_msg becomes true once any spec row has been written back, and Cancel then
		/// asks for confirmation; Save_Click sets proceed_cancel so its own Cancel call skips the
		/// question.
		/// </summary>
		private bool show_cancel_msg;
		private bool proceed_cancel;
		/// <summary>
		/// Dialogs created on first use, reused afterwards and disposed in Form1_FormClosing.
		/// </summary>
		private SchemaForm f2;
		private RootNodeForm f3;
		private Choices f4;

		public Form1(string file) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (file != null)
				FileParam = file.Trim();
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) {
			// Visual styles are enabled only where the OS supports themes; the first argument, if
			// given, names the file to open.
			if (System.Windows.Forms.OSFeature.Feature.IsPresent(System.Windows.Forms.OSFeature.Themes))
				Application.EnableVisualStyles();
			Application.Run(new Form1(args.Length > 0 ? args[0] : null));
		}
		private void Form1_Load(object sender, System.EventArgs e) {
			MaskCb.SelectedIndex = 0;
			// Lets a name that does not exist be picked; OK_Click then offers to create the file.
			fs.Dialog.CheckFileExists = false;
			// A command-line file is placed in the picker and submitted through OK's click
			// handler.
			if (!string.IsNullOrEmpty(FileParam)) {
				fs.FileName.Text = FileParam;
				OK.PerformClick();
			}
		}
		private void fs_OnFileChanged(object sender, System.EventArgs e)
		{
			IncaCtls.FileSelect fs = sender as IncaCtls.FileSelect;
			if (fs == null)
				return;

			// OK is usable only for a path that is not blank.
			OK.Enabled = !string.IsNullOrEmpty(fs.FileName.Text.Trim());
		}
		private void OK_Click(object sender, System.EventArgs e)
		{
			// The picker stays locked while a file is open; Cancel_Click unlocks it.
			fs.Enabled = OK.Enabled = false;

			FileStream fx = null;
			XmlSerializer xs = null;
			try {
				fx = new FileStream(fs.FileName.Text, FileMode.Open, FileAccess.Read);
			} catch (FileNotFoundException) {
				if (DialogResult.Yes == MessageBox.Show(string.Format("Το αρχείο {0} δεν βρέθηκε. Θέλετε να δημιουργηθεί;", fs.FileName.Text), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) {
					try {
						// CreateNew fails if the file exists. On success a skeleton is written:
						// one part object assigned to all four plain regions plus an empty
						// flexLine. The stream is then rewound so the same stream is deserialized
						// below.
						fx = new FileStream(fs.FileName.Text, FileMode.CreateNew, FileAccess.ReadWrite);

						xs = new XmlSerializer(typeof(flex));
						flex f = new flex();
						flexLine l = new flexLine();
						part p = new part();
						f.reportheader=f.header=f.footer=f.reportfooter=p;
						f.line = l;
						xs.Serialize(fx, f);
						fx.Position = 0;
					}
					catch {
						if (fx != null) {
							fx.Close();
							fx = null;
							File.Delete(fs.FileName.Text);
						}
						MessageBox.Show("Η δημιουργία του αρχείου απέτυχε.");
					}
				}
			} catch {}
			try {
				xs = new XmlSerializer(typeof(flex));
				// this.fx is the document model, and the local fx is only the stream.
				this.fx = (flex)xs.Deserialize(fx);
				// Assigning the control raises PageLength_ValueChanged when the value differs, so
				// a negative pagelines is also stored back into the model as 0.
				PageLength.Value = this.fx.pagelines < 0 ? 0 : this.fx.pagelines;
				if (this.fx.line == null)
					MaxLines.Value = 0;
				else
					MaxLines.Value = this.fx.line.max;
				Panel.Show();
				// Raises Part_SelectedIndexChanged, which runs LoadNew to show region 0, case
				// Case.Value.
				Part.SelectedIndex = 0;
			} catch (Exception) {
				// Deserialize and field failures, including a null stream, close the editor panel
				// and re-enable the picker.
				Cancel_Click(Cancel, EventArgs.Empty);
			} finally {
				if (fx != null)
					fx.Close();
			}
		}
		private void Part_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Accumulator controls apply only to the detail line with Numeric checked; Dec applies
			// to any numeric field.
			label12.Visible = AccIdx.Visible = Part.SelectedIndex == LINE_IDX && Num.Checked;
			label7.Visible = Dec.Visible = Num.Checked;
			LoadNew();
		}
		/// <summary>
		/// The first half saves the editor into region previdx, case prevcase. The second half
		/// loads region Part.SelectedIndex, case Case.Value into Fixed and Specs. Each half ends
		/// with a new pairing, so the two must stay in this order.
		/// </summary>
		private void LoadNew() {
			part p = null;
			ArrayList l = null;

			// Pending detail-control edits go into their spec row first, so the rows copied below
			// are current.
			UnloadFields();

			if (previdx >= 0 && prevcase >= 0) {
				if (previdx == RHEADER_IDX) p = fx.reportheader;
				else if (previdx == HEADER_IDX) p = fx.header;
				else if (previdx == LINE_IDX) p = fx.line;
				else if (previdx == FOOTER_IDX) p = fx.footer;
				else p = fx.reportfooter;

				if (p == null) {
					if (previdx == LINE_IDX) {
						p = new flexLine();
					} else {
						p = new part();
						if (previdx == RHEADER_IDX) fx.reportheader = p;
						else if (previdx == HEADER_IDX) fx.header = p;
						else if (previdx == FOOTER_IDX) fx.footer = p;
						else fx.reportfooter = p;
					}
				}

				int i;
				int cse = -1;
				for (i=0; p.fixedlines != null && i<p.fixedlines.Length; i++) {
					if (p.fixedlines[i].@case == prevcase) {
						cse = i;
						break;
					}
				}

				// A fixed-lines entry for the case is added only when text was typed. An existing
				// entry whose text was emptied stays, with Value null.
				if (cse < 0 && !string.IsNullOrEmpty(Fixed.Text)) {
					l = new ArrayList();
					if (p.fixedlines != null)
						l.AddRange(p.fixedlines);
					l.Add(new partFixedlines());
					cse = l.Count - 1;

					p.fixedlines = (partFixedlines[])l.ToArray(typeof(partFixedlines));
				}

				if (cse >= 0) {
					p.fixedlines[cse].@case = prevcase;
					p.fixedlines[cse].Value = Fixed.Text.Length > 0 ? Fixed.Text : null;
				}

				// The spec array is rebuilt from the specs of other cases, kept in order, followed
				// by the list rows. For example, cases [0,1,0] with prevcase 0 and two rows a,b
				// become [1,a,b].
				l = new ArrayList();
				for (i=0; p.spec != null && i<p.spec.Length; i++)
					if (p.spec[i].@case != prevcase)
						l.Add(p.spec[i]);
				for (i=0; i<Specs.Items.Count; i++)
					l.Add(Specs.Items[i]);
				p.spec = (spec[])l.ToArray(typeof(spec));
			}

			Specs.SelectedIndex = -1;
			int idx = Part.SelectedIndex;
			int cs = (int)Case.Value;
			PanelIn.Visible = idx >=0;
			MaxLinesLabel.Visible = MaxLines.Visible = idx == LINE_IDX;
			// -1, set by Cancel_Click or Save_Click, forgets the pairing after the write-back
			// above.
			if (idx < 0) {
				previdx = prevcase = -1;
				return;
			}

			p = null;
			if (idx == RHEADER_IDX) p = fx.reportheader;
			else if (idx == HEADER_IDX) p = fx.header;
			else if (idx == LINE_IDX) p = fx.line;
			else if (idx == FOOTER_IDX) p = fx.footer;
			else p = fx.reportfooter;

			// A missing region is created and stored in fx so that edits to it have a home.
			if (p == null) {
				if (idx == LINE_IDX) {
					p = new flexLine();
					fx.line = p as flexLine;
				} else {
					p = new part();
					if (idx == RHEADER_IDX) fx.reportheader = p;
					else if (idx == HEADER_IDX) fx.header = p;
					else if (idx == FOOTER_IDX) fx.footer = p;
					else fx.reportfooter = p;
				}
			}

			Fixed.Text = string.Empty;
			// Only the first fixed-lines entry with the shown case is displayed.
			for (int i=0; p.fixedlines != null && i<p.fixedlines.Length; i++) {
				if (p.fixedlines[i].@case == cs) {
					Fixed.Text = PrepareText(p.fixedlines[i].Value);
					break;
				}
			}
			Specs.Items.Clear();
			if (p.spec != null) {
				for (int i=0; i<p.spec.Length; i++)
					if (p.spec[i].@case == cs)
						Specs.Items.Add(p.spec[i]);
			}

			previdx = idx;
			prevcase = cs;
		}

		/// <summary>
		/// Clearing Part makes LoadNew write the edits into fx. That fx is replaced the next time
		/// OK_Click loads a file.
		/// </summary>
		private void Cancel_Click(object sender, System.EventArgs e) {
			if (!show_cancel_msg || proceed_cancel || DialogResult.Yes == MessageBox.Show("Είστε βέβαιος;", "Απόρριψη αλλαγών", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2)) {
				Part.SelectedIndex = -1;

				Panel.Hide();
				fs.Enabled = OK.Enabled = true;
				show_cancel_msg = proceed_cancel = false;
			}
		}

		/// <summary>
		/// Turns any mix of LF and CRLF into CRLF for the multiline TextBox. The highest char value
		/// absent from t serves as a placeholder for the original CRLFs; if every value from
		/// char.MaxValue down to 1 occurs, t is returned unchanged. Example: "\nA\nB\r\nC" becomes
		/// "\nA\nB¤C" (¤ the placeholder), then loses its leading LF, then becomes "A\r\nB\r\nC".
		/// </summary>
		private string PrepareText(string t) {
			if (t == null)
				return string.Empty;
			char ch;
			for (ch = char.MaxValue; ch > 0; ch--)
				if (t.IndexOf(ch) == -1)
					break;
			if (ch == 0) return t;
			string s = new string(ch, 1);
			t = t.Replace("\r\n", s);
			if (t.StartsWith("\n"))
				t = t.Substring(1, t.Length-1);
			t = t.Replace("\n", "\r\n");
			t = t.Replace(s, "\r\n");
			return t;
		}

		/// <summary>
		/// Num is set before MaskCb because Num_CheckedChanged resets the mask. Lit is set after
		/// Num because checking Lit clears Num. mask is stored 1-based and the combo is 0-based, so
		/// mask 1 selects item 0.
		/// </summary>
		private void LoadFields(int idx, spec sp) {
			Field.Text = sp.field;
			Idx.Value = sp.idx;
			Num.Checked = sp.num;
			Lit.Checked = sp.lit;
			Row.Value = sp.row;
			Col.Value = sp.col;
			FWidth.Value = sp.width;
			Offset.Value = sp.offset;
			Dec.Value = sp.dec;
			AccIdx.Value = sp.accIdx;
			MaskCb.SelectedIndex = sp.mask - 1;
			loadedidx = idx;
		}
		/// <summary>
		/// Copies the detail controls into the row at loadedidx. Dec, AccIdx and mask are dropped
		/// to defaults for a non-numeric field, and mask is at least 1. The row is reassigned into
		/// Items so the list redisplays it. Any write-back, even one with no change, arms the
		/// cancel confirmation.
		/// </summary>
		private void UnloadFields() {
			if (inunload) return;
			inunload = true;
			if (loadedidx >=0 && loadedidx < Specs.Items.Count) {
				spec sp = (spec)Specs.Items[loadedidx];
				sp.field = Field.Text;
				sp.idx = (byte)Idx.Value;
				sp.lit = Lit.Checked;
				sp.num = Num.Checked;
				sp.row = (int)Row.Value;
				sp.col = (int)Col.Value;
				sp.width = (int)FWidth.Value;
				sp.offset = (int)Offset.Value;
				sp.dec = Num.Checked ? (int)Dec.Value : 0;
				sp.accIdx = Num.Checked ? (int)AccIdx.Value : 0;
				sp.mask = Num.Checked ? MaskCb.SelectedIndex + 1 : 1;
				if (sp.mask <= 0) sp.mask = 1;
				Specs.Items[loadedidx] = sp;
				show_cancel_msg = true;
			}
			loadedidx = -1;
			inunload = false;
		}

		/// <summary>
		/// The old row is written back before the new index is loaded.
		/// </summary>
		private void Specs_SelectedIndexChanged(object sender, System.EventArgs e) {
			UnloadFields();
			int idx = Specs.SelectedIndex;
			Details.Visible = idx >= 0;
			if (idx < 0)
				return;
			LoadFields(idx, (spec)Specs.Items[idx]);
			Field.Focus();
		}

		/// <summary>
		/// Lit and Num exclude each other; each handler clears the other box when its own box is
		/// checked.
		/// </summary>
		private void Lit_CheckedChanged(object sender, System.EventArgs e) {
			if (Lit.Checked)
				Num.Checked = false;
		}

		/// <summary>
		/// The new spec belongs to the shown case and gets the name New_n with the lowest n not
		/// already in the list; with New_1 and New_2 present it is New_3.
		/// </summary>
		private void New_Click(object sender, System.EventArgs e) {
			spec sp = new spec();
			sp.@case = (int)Case.Value;
			int z =0;

			bool found;
			do {
				found = false;
				sp.field = string.Format("New_{0}", ++z);
				foreach (spec x in Specs.Items) {
					if (x.field == sp.field) {
						found = true;
						break;
					}
				}
			} while(found);

			Specs.Items.Add(sp);
			Specs.SelectedIndex = Specs.Items.Count - 1;
			Field.Focus();
		}

		/// <summary>
		/// The selection is cleared first so UnloadFields saves the row and loadedidx resets. The
		/// row now at the same position, if any, is then selected.
		/// </summary>
		private void Del_Click(object sender, System.EventArgs e) {
			if (loadedidx >=0 && loadedidx < Specs.Items.Count) {
				if (DialogResult.Yes == MessageBox.Show("Είστε βέβαιος;", "Διαγραφή", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2)) {
					int idx = loadedidx;
					Specs.SelectedIndex = -1;
					Specs.Items.RemoveAt(idx);
					if (idx < Specs.Items.Count)
						Specs.SelectedIndex = idx;
				}
			}
		}

		/// <summary>
		/// Backs the file up to the same name with a .bak extension (layout.xml becomes
		/// layout.bak). If the backup cannot be made, nothing is written. Regions with neither
		/// fixed lines nor specs are set to null and so left out. The file is then truncated and
		/// re-serialized; on failure the backup is copied back. Returns true only if serialization
		/// finished.
		/// </summary>
		private bool DoSave() {
			FileStream fls = null;
			if (fx.line != null)
				fx.line.max = (byte)MaxLines.Value;

			string backup = Path.ChangeExtension(fs.FileName.Text, ".bak");

			try {
				File.Copy(fs.FileName.Text, backup, true);
			} catch  {
				return false;
			}
			bool err = true;

			try {
				part p = null;
				for (int i=RHEADER_IDX; i<=RFOOTER_IDX; i++) {
					if (i == RHEADER_IDX) p = fx.reportheader;
					else if (i == HEADER_IDX) p = fx.header;
					else if (i == LINE_IDX) p = fx.line;
					else if (i == FOOTER_IDX) p = fx.footer;
					else p = fx.reportfooter;
					if (p != null) {
						if (p.fixedlines == null || p.fixedlines.Length == 0) {
							if (p.spec == null || p.spec.Length == 0)
								p = null;
						}
					}
					if (p == null) {
						if (i == RHEADER_IDX) fx.reportheader = p;
						else if (i == HEADER_IDX) fx.header = p;
						else if (i == LINE_IDX) fx.line = (flexLine)p;
						else if (i == FOOTER_IDX) fx.footer = p;
						else fx.reportfooter = p;
					}
				}
				fls = new FileStream(fs.FileName.Text, FileMode.Create, FileAccess.Write);
				XmlSerializer xs = new XmlSerializer(typeof(flex));
				xs.Serialize(fls, fx);
				err = false;
			} catch {
			} finally {
				if (fls != null)
					fls.Close();
			}
			if (err) {
				try {
					File.Copy(backup, fs.FileName.Text, true);
				} catch {
				}
			}
			return !err;
		}

		/// <summary>
		/// Clearing Specs and then Part writes pending edits into fx through UnloadFields and
		/// LoadNew before DoSave runs.
		/// </summary>
		private void Save_Click(object sender, System.EventArgs e) {
			Specs.SelectedIndex = -1;
			Part.SelectedIndex = -1;
			// A save that fails is reported and the editor stays open with the changes.
			if (!DoSave()) {
				MessageBox.Show(string.Format("Το αρχείο\n{0}\nδεν μπόρεσε να σωθεί.", fs.FileName.Text));
				return;
			}
			// Closes the editor through Cancel without the confirmation question.
			proceed_cancel = true;
			Cancel.PerformClick();
		}

		/// <summary>
		/// Saves the old case's text and specs, then shows the new case.
		/// </summary>
		private void Case_ValueChanged(object sender, System.EventArgs e) {
			LoadNew();
		}

		/// <summary>
		/// Unchecking resets the mask to its first item; checking clears Lit.
		/// </summary>
		private void Num_CheckedChanged(object sender, System.EventArgs e) {
			if (Part.SelectedIndex == LINE_IDX)
				label12.Visible = AccIdx.Visible = Num.Checked;
			label7.Visible = Dec.Visible = Num.Checked;
			if (!Num.Checked)
				MaskCb.SelectedIndex = 0;
			else
				Lit.Checked = false;
		}

		/// <summary>
		/// Text of the form ##ACC followed by 1 to 30 is an accumulator reference. "##ACC7" checks
		/// Numeric, sets AccIdx to 0 and disables AccIdx, Lit and Idx. "##ACC31" or "##ACCx" leaves
		/// these controls enabled. Each left text is added to the autocomplete source.
		/// </summary>
		private void Field_Leave(object sender, System.EventArgs e) {
			string txt = Field.Text.Trim();
			int idx = 0;
			bool isAccumulator = false;

			if (txt.StartsWith("##ACC")) {
				int.TryParse(txt.Substring(5), out idx);
				if (idx >= 1 && idx <= 30) {
					isAccumulator = true;
					Num.Checked = true;
				}
			}
			if (isAccumulator)
				AccIdx.Value = 0;
			AccIdx.Enabled = Lit.Enabled = Idx.Enabled = !isAccumulator;

			Field.AutoCompleteCustomSource.Add(txt);
		}

		/// <summary>
		/// Renames the selected spec as the user types; Refresh is called to redraw the list.
		/// </summary>
		private void Field_TextChanged(object sender, System.EventArgs e) {
			int idx = Specs.SelectedIndex;
			if (idx >= 0) {
				spec sp = Specs.Items[idx] as spec;
				if (sp != null) {
					sp.field = Field.Text.Trim();
					Specs.Refresh();
				}
			}
		}

		/// <summary>
		/// XmlResolver is null, so external references in the XSD are not fetched. Named xs:element
		/// children of the first xs:schema become root choices, and the user picks one only when
		/// there are several. With no roots the method returns without a message. The path pipeline
		/// then fills the Choices grid and shows the "?" button. Any exception shows the bad-schema
		/// message.
		/// </summary>
		private void Schema_Click(object sender, System.EventArgs e) {
			if (f2 == null)
				f2 = new SchemaForm();
			if (f3 == null)
				f3 = new RootNodeForm();
			if (f2.ShowDialog() != DialogResult.OK)
				return;

			XmlDocument xd = null;
			string name = null;
			bool error = true;
			try {
				lst.Clear();
				f3.Root.Items.Clear();

				xd = new XmlDocument();
				xd.XmlResolver = null;
				xd.Load(f2.fs.FileName.Text);
				XmlNodeList xl = xd.GetElementsByTagName("xs:schema");
				if (xl.Count > 0) {
					if (xl[0].ChildNodes.Count > 0) {
						foreach (XmlNode xn in xl[0].ChildNodes) {
							name = null;
							try {
								// A node without a name attribute throws here and keeps name null.
								name = xn.Attributes["name"].Value;
							} catch {
							}
							if (xn.Name == "xs:element" && !string.IsNullOrEmpty(name)) {
								f3.Root.Items.Add(name);
							}
						}
					}
					int roots = f3.Root.Items.Count;
					if (roots <= 0)
						return;
					f3.Root.SelectedIndex = 0;
					if (roots > 1 && f3.ShowDialog() != DialogResult.OK)
						return;

					RecursiveScan(xl[0], null, null, null, lst);
				}
				ExpandTypes(lst);
				KeepRootEntries(ref lst, f3.Root.Text);
				ShortenNames(ref lst);

				if (f4 == null) f4 = new Choices();
				f4.dg.Rows.Clear();
				foreach (KeyValuePair<string, ExtraData> kvp in lst) {
					string[] s = new string[] {kvp.Key, kvp.Value.doc};
					f4.dg.Rows.Add(s);
				}
				f4.dg.Sort(f4.dg.Columns[0], ListSortDirection.Ascending);
				button1.Visible = f4.dg.Rows.Count > 0;
				error = false;
			} catch (Exception) {
			}
			if (error)
				MessageBox.Show("Ακατάλληλο αρχείο XSD (schema)");
		}

		private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			if (f2 != null)
				f2.Dispose();
			if (f3 != null)
				f3.Dispose();
			if (f4 != null)
				f4.Dispose();
		}

		/// <summary>
		/// Returns the text of the first xs:documentation child. An xs:annotation child found first
		/// is searched the same way, and its result is returned even if it is null.
		/// </summary>
		private string GetDoc(XmlNode xn) {
			if (!xn.HasChildNodes)
				return null;
			XmlNode xn1 = null;
			for (int i=0, j=xn.ChildNodes.Count; i<j; i++) {
				xn1 = xn.ChildNodes[i];
				if (xn1.Name == "xs:documentation")
					return xn1.InnerText;
				if (xn1.Name == "xs:annotation")
					return GetDoc(xn1);
			}
			return null;
		}

		/// <summary>
		/// Null sorts first. Then segments are compared pairwise with culture-aware string.Compare,
		/// and a shorter list that is a prefix sorts first: [a,b] precedes [a,b,c].
		/// </summary>
		private static int CompareListAndInt(ListAndInt x, ListAndInt y) {
			if (x == null) {
				if (y == null)
					return 0;
				return -1;
			} else if (y == null)
				return 1;
			int count1,count2;
			int count = Math.Min(count1 = x.list == null ? 0 : x.list.Count, count2 = y.list == null ? 0 : y.list.Count);
			int i, j;
			for (i = 0; i < count; i++) {
				j = string.Compare(x.list[i], y.list[i]);
				if (j != 0)
					return j;
			}
			return count1 - count2;
		}

		/// <summary>
		/// Depth-first walk. Paths join name attributes with '/', and unnamed nodes such as
		/// complexType pass their parent's path on. A child's doc is appended unless it equals the
		/// last doc segment. Only nodes without children are recorded, including text nodes, under
		/// their inherited path, and the first entry for a path wins. Example: element Order
		/// containing sequence/element Id type xs:int gives "Order/Id" with type xs:int.
		/// </summary>
		private void RecursiveScan(XmlNode xn, string pr_name, string pr_type, string pr_doc, Dictionary<string, ExtraData> lst) {
			string name = null;
			string name2 = null;
			string type0 = pr_type;
			string type1 = null;
			string doc = null;
			string[] sa;

			if (xn.HasChildNodes) {
				foreach (XmlNode xn1 in xn.ChildNodes) {
					// A child without a name or type attribute keeps none of its sibling's.
					name = null;
					type0 = pr_type;
					try {
						name = xn1.Attributes["name"].Value;
						type0 = xn1.Attributes["type"].Value;
					} catch {
					}
					doc = GetDoc(xn1);
					if (!string.IsNullOrEmpty(pr_name) && !string.IsNullOrEmpty(name)) {
						name2 = string.Format("{0}/{1}", pr_name, name);
					} else if (!string.IsNullOrEmpty(pr_name)) {
						name2 = pr_name;
					} else if (!string.IsNullOrEmpty(name)) {
						name2 = name;
					} else {
						name2 = string.Empty;
					}

					if (!string.IsNullOrEmpty(pr_doc))
						sa = pr_doc.Split('/');
					else
						sa = null;
					if (!string.IsNullOrEmpty(pr_doc) && !string.IsNullOrEmpty(doc) && doc != sa[sa.Length - 1]) {
						type1 = string.Format("{0}/{1}", pr_doc, doc);
					} else if (!string.IsNullOrEmpty(pr_doc)) {
						type1 = pr_doc;
					} else if (!string.IsNullOrEmpty(doc)) {
						type1 = doc;
					} else {
						type1 = string.Empty;
					}

					RecursiveScan(xn1, name2, type0, type1, lst);
				}
			} else if (!string.IsNullOrEmpty(pr_name) && !lst.ContainsKey(pr_name)) {
				lst.Add(pr_name, new ExtraData(pr_type, pr_doc));
			}
		}

		/// <summary>
		/// Expands references to named types. If "Order/Ship" has type AddrT and entries
		/// "AddrT/Street" exist, Ship is replaced by "Order/Ship/Street" with the member's type and
		/// both docs joined.
		/// </summary>
		private void ExpandTypes(Dictionary<string, ExtraData> lst) {
			List<string> l = new List<string>();
			Dictionary<string, ExtraData> l2 = null;
			int c, c2 = -1;
			int k = 0;
			bool n;

			for ( ; ; ) {
				k++;
				n = true;
				foreach (KeyValuePair<string, ExtraData> kvp in lst) {
					if (!string.IsNullOrEmpty(kvp.Value.type) && !l.Contains(kvp.Value.type)) {
						l.Add(kvp.Value.type);
					}
				}
				c = 0;
				Dictionary<string, Dictionary<string, ExtraData>> l3 = new Dictionary<string, Dictionary<string, ExtraData>>(StringComparer.CurrentCulture);
				foreach (string t in l) {
					l2 = new Dictionary<string, ExtraData>(StringComparer.CurrentCulture);
					foreach (KeyValuePair<string, ExtraData> kvp in lst) {
						if (kvp.Key.StartsWith(string.Format("{0}/", t))) {
							l2.Add(kvp.Key, kvp.Value);
							c++;
						}
					}
					if (l2.Count > 0) {
						l3.Add(t, l2);
					}
				}
				// Stops when no entry lies under a type prefix, or when the matched count equals
				// the previous round's.
				if (c == 0 || c2 == c)
					break;
				c2 = c;
				n = false;
				int k2 = 0;
				bool done;
				do {
					k2++;
					done = true;
					foreach (KeyValuePair<string, ExtraData> kvp2 in lst) {
						if (!string.IsNullOrEmpty(kvp2.Value.type) && l3.ContainsKey(kvp2.Value.type)) {
							done = false;
							l2 = new Dictionary<string, ExtraData>(StringComparer.CurrentCulture);
							foreach (KeyValuePair<string, ExtraData> kvp3 in l3[kvp2.Value.type]) {
								string n1 = kvp3.Key.Substring(kvp2.Value.type.Length + 1);
								string n2 = string.Format("{0}/{1}", kvp2.Key, n1);
								string s;
								if (!string.IsNullOrEmpty(kvp2.Value.doc) && !string.IsNullOrEmpty(kvp3.Value.doc)) {
									s = string.Format("{0}/{1}", kvp2.Value.doc, kvp3.Value.doc);
								} else if (!string.IsNullOrEmpty(kvp2.Value.doc)) {
									s = kvp2.Value.doc;
								} else {
									s = kvp3.Value.doc;
								}
								l2.Add(n2, new ExtraData(kvp3.Value.type, s));
							}
							lst.Remove(kvp2.Key);
							foreach (KeyValuePair<string, ExtraData> kvp4 in l2) {
								lst.Add(kvp4.Key, kvp4.Value);
							}
							// lst was just changed, so enumeration restarts; each pass expands one
							// entry, at most 50 passes per round.
							break;
						}
					}
				} while (k2 < 50 && !done);
				// Outer rounds are capped at 50.
				if (k >= 50 || n)
					break;
			}
		}
		/// <summary>
		/// Keeps only entries under "root/" and strips that prefix, so with root Order "Order/Id"
		/// becomes "Id" and "AddrT/Street" is dropped. The root entry's own doc, if any, is removed
		/// from the front of the other docs.
		/// </summary>
		private void KeepRootEntries(ref Dictionary<string, ExtraData> lst, string root) {
			string root1 = string.Format("{0}/", root);
			string s1;
			int l;
			int l1 = root1.Length;
			string doc = null;
			string doc1 = null;

			foreach (KeyValuePair<string, ExtraData> kvp in lst) {
				if (kvp.Key == root) {
					doc = kvp.Value.doc;
					break;
				}
			}
			if (!string.IsNullOrEmpty(doc))
				doc1 = string.Format("{0}/", doc);

			for ( ; ; ) {
				l = 0;
				// Removes one unwanted entry per pass and restarts, since the dictionary cannot
				// change while it is being enumerated.
				foreach (KeyValuePair<string, ExtraData> kvp in lst) {
					if (kvp.Key == root || !kvp.Key.StartsWith(root1)) {
						l++;
						lst.Remove(kvp.Key);
						break;
					}
				}
				if (l <= 0)
					break;
			}

			if (!string.IsNullOrEmpty(doc)) {
				foreach (KeyValuePair<string, ExtraData> kvp in lst) {
					int ix;
					if (kvp.Value.doc == doc) {
						ix = doc.Length;
					} else if (kvp.Value.doc.StartsWith(doc1)) {
						ix = doc1.Length;
					} else {
						ix = 0;
					}
					if (ix != 0)
						kvp.Value.doc = kvp.Value.doc.Remove(0, ix);
				}
			}

			Dictionary<string, ExtraData> lst1 = new Dictionary<string, ExtraData>(StringComparer.CurrentCulture);
			foreach (KeyValuePair<string, ExtraData> kvp in lst) {
				if (kvp.Key != root && kvp.Key.StartsWith(root1)) {
					s1 = kvp.Key.Substring(l1);
					if (!string.IsNullOrEmpty(s1)) {
						lst1.Add(s1, kvp.Value);
					}
				}
			}
			lst = lst1;

		}
		/// <summary>
		/// Sorts the argument, returns a reduced argument. Transforms hierarchical
		/// names in the "prev/current" form.
		/// </summary>
		/// <param name="lst">Has the hierarchical name (separated by '/') for key, type and documentation for value</param>
		private void ShortenNames(ref Dictionary<string, ExtraData> lst) {
			// Segments are reversed so sorting and grouping go by the last name.
			List<ListAndInt> l = new List<ListAndInt>();
			Dictionary<int, ExtraData> l2 = new Dictionary<int, ExtraData>();
			int c = 0;
			foreach (KeyValuePair<string, ExtraData> kvp in lst) {
				string[] sa = kvp.Key.Split('/');
				Array.Reverse(sa);
				l.Add(new ListAndInt(new List<string>(sa), c));
				l2.Add(c, kvp.Value);
				c++;
			}
			// l is the list, l2 is for doc
			l.Sort(CompareListAndInt);

			List<List<ListAndInt>> l6 = new List<List<ListAndInt>>();
			List<ListAndInt> l5 = new List<ListAndInt>();
			string last = null;
			int i, k;
			// Runs one step past the end so the last group is flushed.
			for (i=0, k = l.Count; i<=k; i++) {
				if (i < k) {
					List<string> l3 = l[i].list;
					if (l3[0] != last) {
						if (l5.Count > 0) {
							l6.Add(new List<ListAndInt>(l5));
							l5.Clear();
						}
						last = l3[0];
					}
					l5.Add(new ListAndInt(l3, l[i].idx));
				} else {
					l6.Add(new List<ListAndInt>(l5));
				}
			}
			bool found;
			List<string> l4;
			bool remove;
			int ii, j, jj;
			do {
				found = false;
				foreach (List<ListAndInt> l1 in l6) {
					k = l1.Count;
					// A path whose last name is unique shrinks to that name: "Order/Id" becomes
					// "Id".
					if (k ==  1) {
						l4 = l1[0].list;
						if (l4.Count > 1) {
							string s = l4[0];
							l4.Clear();
							l4.Add(s);
							found = true;
						}
						continue;
					}
					// Within a group, matching outermost ancestors are removed until the paths
					// differ. For example, [Street,Ship,Order] and [Street,Bill,Order] lose Order
					// and stop at Ship versus Bill, giving "Ship/Street" and "Bill/Street".
					for (i=k-1; i>=1; i--) {
						remove = false;
						ii = l1[i].list.Count - 1;
						for (j=i-1; j>=0; j--) {
							jj = l1[j].list.Count - 1;
							if (l1[i].list[ii] == l1[j].list[jj]) {
								l1[j].list.RemoveAt(jj);
								remove = true;
								continue;
							}

						}
						if (remove) {
							l1[i].list.RemoveAt(ii);
							found = true;
						}
					}
				}
			} while (found);

			Dictionary<string, ExtraData> l7 = new Dictionary<string,ExtraData>(StringComparer.CurrentCulture);
			foreach (List<ListAndInt> l8 in l6) {
				foreach (ListAndInt l9 in l8) {
					string v = null;
					ii = 0;
					// Prepending each segment restores normal path order.
					foreach (string t in l9.list) {
						if (ii > 0)
							v = string.Format("{0}/{1}", t, v);
						else
							v = t;
						ii++;
					}
					l7.Add(v, l2[l9.idx]);
				}
			}
			lst = l7;
		}

		private void button1_Click(object sender, System.EventArgs e) {
			if (f4 == null)
				f4 = new Choices();
			// The first cell of the chosen row becomes the field name, and Field_TextChanged
			// copies it into the selected spec.
			if (DialogResult.OK == f4.ShowDialog()) {
				Field.Text = (string)f4.dg.SelectedRows[0].Cells[0].Value;
			}
		}

		private void PageLength_ValueChanged(object sender, System.EventArgs e) {
			// Writes straight into the model, so DoSave needs no extra step for it.
			fx.pagelines = (int)PageLength.Value;
		}

		/// <summary>
		/// While Fixed has focus, the timer polls the caret offset into PosLabel at the Timer's
		/// default interval.
		/// </summary>
		private void Fixed_Enter(object sender, EventArgs e) {
			timer1.Enabled = PosLabel.Visible = true;
		}

		private void Fixed_Leave(object sender, EventArgs e) {
			timer1.Enabled = PosLabel.Visible = false;
		}

		private void timer1_Tick(object sender, EventArgs e) {
			PosLabel.Text = Fixed.SelectionStart.ToString();
		}
	}
}
