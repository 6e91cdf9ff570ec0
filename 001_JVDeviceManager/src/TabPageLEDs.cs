/*
 * A tab that shows the LED start register, count, poll time and value on com error of a
 * DialogDataLEDsBase in four number boxes, and its LED-to-source list in a read-only grid, and
 * writes them back. The grid is built on m_ledList, so that list must exist before
 * InitializeComponent runs. ReloadFromDialogData refills the same list instance and clears the
 * grid's IsModified. SaveToDialogData then writes back only when a box or the grid changed.
 * Showing the tab binds the grid again to the list as the last reload left it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using JVDeviceManager.Controls;
using static JVDeviceManager.Controls.DataGridLEDs;

namespace JVDeviceManager
{
	/// <summary>
	/// Settings tab for the LED register, polling and LED-to-source mapping values.
	/// </summary>
	public class TabPageLEDs : TabPageBase
	{
		private Label lblStartRegister;
		private Label lblCount;
		private Label lblPollFrequency;
		private Label lblOnComError;
		protected JVNumericUpDown edStartRegisterNew;
		protected JVNumericUpDown edCountNew;
		protected JVNumericUpDown edPollFreqency;
		protected JVNumericUpDown edOnComError;
		protected ArrayList m_ledList;
		protected DataGridLEDs dataGridLEDs;

		public TabPageLEDs()
		{
			// Created first because InitializeComponent passes this list to the DataGridLEDs
			// constructor; later reloads clear and refill this instance rather than replace it, so
			// the grid keeps the same list.
			m_ledList = new ArrayList();

			InitializeComponent();

			// Runs after InitializeComponent because the column widths come from the grid's
			// ClientSize: a client width of 140 gives (140 - 16) / 3 = 41 for LED and 82 for
			// Source.
			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblStartRegister = new Label();
			this.lblCount = new Label();
			this.lblPollFrequency = new Label();
			this.lblOnComError = new Label();
			this.edStartRegisterNew = new JVNumericUpDown();
			this.edCountNew = new JVNumericUpDown();
			this.edPollFreqency = new JVNumericUpDown();
			this.edOnComError = new JVNumericUpDown();
			this.dataGridLEDs = new DataGridLEDs(m_ledList);
			this.SuspendLayout();
			// 
			// lblStartRegister
			// 
			this.lblStartRegister.Location = new Point(4, 8);
			this.lblStartRegister.Name = "lblStartRegister";
			this.lblStartRegister.Size = new Size(90, 20);
			this.lblStartRegister.Text = "&Start register";
			// 
			// edStartRegisterNew
			// 
			this.edStartRegisterNew.Location = new Point(96, 4);
			this.edStartRegisterNew.Maximum = 65535;
			this.edStartRegisterNew.Name = "edStartRegisterNew";
			this.edStartRegisterNew.Size = new Size(64, 24);
			this.edStartRegisterNew.TabIndex = 1;
			// 
			// lblCount
			// 
			this.lblCount.Location = new Point(4, 38);
			this.lblCount.Name = "lblCount";
			this.lblCount.Size = new Size(90, 20);
			this.lblCount.Text = "&Count";
			// 
			// edCountNew
			// 
			this.edCountNew.Location = new Point(96, 34);
			this.edCountNew.Maximum = 255;
			this.edCountNew.Name = "edCountNew";
			this.edCountNew.Size = new Size(64, 24);
			this.edCountNew.TabIndex = 2;
			// 
			// lblPollFrequency
			// 
			this.lblPollFrequency.Location = new Point(4, 68);
			this.lblPollFrequency.Name = "lblPollFrequency";
			this.lblPollFrequency.Size = new Size(90, 20);
			this.lblPollFrequency.Text = "&Poll (ms)";
			// 
			// edPollFreqency
			// 
			this.edPollFreqency.Location = new Point(96, 64);
			this.edPollFreqency.Maximum = 60000;
			this.edPollFreqency.Name = "edPollFreqency";
			this.edPollFreqency.Size = new Size(64, 24);
			this.edPollFreqency.TabIndex = 3;
			// 
			// lblOnComError
			// 
			this.lblOnComError.Location = new Point(4, 98);
			this.lblOnComError.Name = "lblOnComError";
			this.lblOnComError.Size = new Size(90, 20);
			this.lblOnComError.Text = "On com &error";
			// 
			// edOnComError
			// 
			this.edOnComError.Location = new Point(96, 94);
			this.edOnComError.Maximum = 255;
			this.edOnComError.Name = "edOnComError";
			this.edOnComError.Size = new Size(64, 24);
			this.edOnComError.TabIndex = 4;
			// 
			// dataGridLEDs
			// 
			this.dataGridLEDs.CaptionVisible = false;
			this.dataGridLEDs.Location = new Point(166, 4);
			this.dataGridLEDs.Name = "dataGridLEDs";
			this.dataGridLEDs.ReadOnly = true;
			this.dataGridLEDs.RowHeadersVisible = false;
			this.dataGridLEDs.Size = new Size(140, 150);
			this.dataGridLEDs.TabIndex = 5;
			// 
			// TabPageLEDs
			// 
			this.Controls.Add(this.dataGridLEDs);
			this.Controls.Add(this.edOnComError);
			this.Controls.Add(this.lblOnComError);
			this.Controls.Add(this.edPollFreqency);
			this.Controls.Add(this.lblPollFrequency);
			this.Controls.Add(this.edCountNew);
			this.Controls.Add(this.lblCount);
			this.Controls.Add(this.edStartRegisterNew);
			this.Controls.Add(this.lblStartRegister);
			this.Name = "TabPageLEDs";
			this.Text = "LEDs";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Binds the grid to the LED list with the columns LED and Source, a third and two thirds
		/// of the width. Sources are edited in the grid's own combo, not as text.
		/// </summary>
		private void InternalInitializeComponent()
		{
			DataGridTableStyle ts = new DataGridTableStyle();
			ts.MappingName = "ArrayList";
			ts.RowHeadersVisible = false;
			int colwidth = (dataGridLEDs.ClientSize.Width - 16) / 3;

			DataGridTextBoxColumn cs = new DataGridTextBoxColumn();
			cs.MappingName = "strLED";
			cs.HeaderText = "LED";
			cs.Width = colwidth;
			ts.GridColumnStyles.Add(cs);

			cs = new DataGridTextBoxColumn();
			cs.MappingName = "strLEDSource";
			cs.HeaderText = "Source";
			cs.Width = colwidth * 2;
			ts.GridColumnStyles.Add(cs);

			dataGridLEDs.TableStyles.Clear();
			dataGridLEDs.TableStyles.Add(ts);
			dataGridLEDs.ResetDataSource();
		}

		/// <summary>
		/// The grid is bound anew when the tab is shown, so that it shows the list as the last
		/// reload left it.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			// Only showing the tab rebinds; hiding it just passes the change on to the base.
			if (Visible)
			{
				dataGridLEDs.DataSource = null;
				dataGridLEDs.ResetDataSource();
			}
			base.OnVisibleChanged(e);
		}

		public override bool ReloadFromDialogData()
		{
			// m_dialogData must have been set through SetDialogData to a DialogDataLEDsBase;
			// another type makes the cast throw, and null throws on the first field read.
			DialogDataLEDsBase dialogData = (DialogDataLEDsBase)m_dialogData;

			edStartRegisterNew.Value = dialogData.m_ledStartRegister;
			edCountNew.Value = dialogData.m_ledCountRegister;
			edPollFreqency.Value = dialogData.m_ledPollFrequency;
			edOnComError.Value = dialogData.m_ledOnComError;

			// Filled in place so the grid, which holds this list, shows the new entries.
			m_ledList.Clear();
			foreach (LEDMapper led in dialogData.m_leds)
			{
				m_ledList.Add(led);
			}
			// A reload is not an edit, so SaveToDialogData will not copy the list back unless the
			// grid is changed afterwards.
			dataGridLEDs.IsModified = false;

			return true;
		}

		/// <summary>
		/// Sets IsModified only for a value that differs, or when the grid was edited.
		/// </summary>
		public override bool SaveToDialogData()
		{
			DialogDataLEDsBase dialogData = (DialogDataLEDsBase)m_dialogData;

			// Example: with all four values unchanged and the grid not edited, nothing is written
			// and the data's IsModified keeps whatever value it had.
			if (dialogData.m_ledStartRegister != edStartRegisterNew.Value ||
				dialogData.m_ledCountRegister != edCountNew.Value ||
				dialogData.m_ledPollFrequency != edPollFreqency.Value ||
				dialogData.m_ledOnComError != edOnComError.Value ||
				dataGridLEDs.IsModified)
			{
				// The decimal box values are cut to int; their Maximum values (65535, 255, 60000,
				// 255) fit.
				dialogData.m_ledStartRegister = (int)edStartRegisterNew.Value;
				dialogData.m_ledCountRegister = (int)edCountNew.Value;
				dialogData.m_ledPollFrequency = (int)edPollFreqency.Value;
				dialogData.m_ledOnComError = (int)edOnComError.Value;
				// The data's list is replaced by the tab's current entries, in the grid's order.
				dialogData.m_leds.Clear();
				dialogData.m_leds.AddRange(m_ledList);
				dialogData.IsModified = true;
			}

			// Always reports success; IsModified is only ever set here, never cleared.
			return true;
		}
	}
}
