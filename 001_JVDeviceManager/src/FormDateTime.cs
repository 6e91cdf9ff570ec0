/*
 * Date/Time page that reads and sets the device's local clock directly through coredll.dll,
 * bypassing the dialog data. Each show fills the calendar and time picker from GetLocalTime. OK
 * joins the calendar's date with the picker's time and passes the result to SetLocalTime.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// Date/Time page: shows the device's date and time; OK sets the device clock.
	/// </summary>
	public class FormDateTime : FormBase
	{
		/// <summary>
		/// Sequential layout keeps the eight 16-bit fields in the native SYSTEMTIME order, which
		/// the P/Invoke marshalling depends on.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SYSTEMTIME
		{
			public ushort wYear;
			public ushort wMonth;
			public ushort wDayOfWeek;
			public ushort wDay;
			public ushort wHour;
			public ushort wMinute;
			public ushort wSecond;
			public ushort wMilliseconds;
		}

		[DllImport("coredll.dll")]
		private static extern void GetLocalTime(out SYSTEMTIME lpSystemTime);

		[DllImport("coredll.dll")]
		private static extern bool SetLocalTime(ref SYSTEMTIME lpSystemTime);

		private JVMonthCalendar calDate;
		private Label lblTime;
		private JVDateTimePicker dtpTime;

		public FormDateTime() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.calDate = new JVMonthCalendar();
			this.lblTime = new Label();
			this.SuspendLayout();
			// 
			// calDate
			// 
			this.calDate.Location = new Point(4, 4);
			this.calDate.MaxSelectionCount = 1;
			this.calDate.Name = "calDate";
			this.calDate.TabIndex = 1;
			// 
			// lblTime
			// 
			this.lblTime.Location = new Point(196, 8);
			this.lblTime.Name = "lblTime";
			this.lblTime.Size = new Size(118, 20);
			this.lblTime.Text = "&Time";
			// 
			// FormDateTime
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.lblTime);
			this.Controls.Add(this.calDate);
			this.Name = "FormDateTime";
			this.Text = "Date/Time";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The time picker highlights its label while the knob edits it.
		/// </summary>
		private void InternalInitializeComponent()
		{
			this.dtpTime = new JVDateTimePicker(lblTime);
			this.dtpTime.Format = DateTimePickerFormat.Time;
			this.dtpTime.Location = new Point(196, 30);
			this.dtpTime.Name = "dtpTime";
			this.dtpTime.ShowUpDown = true;
			this.dtpTime.Size = new Size(118, 24);
			this.dtpTime.TabIndex = 2;
			this.Controls.Add(this.dtpTime);
		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataDateTime();
		}

		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			VisibleInList = true;

			return base.SetVisibilityInApp(configDoc);
		}

		/// <summary>
		/// Shows the device's clock each time the page opens.
		/// </summary>
		public override bool ReloadFromDialogData()
		{
			SYSTEMTIME st;
			GetLocalTime(out st);
			// Day of week and milliseconds are dropped; only the fields down to seconds are shown.
			DateTime now = new DateTime(st.wYear, st.wMonth, st.wDay, st.wHour, st.wMinute, st.wSecond);
			calDate.SetDate(now.Date);
			dtpTime.Value = now;
			return true;
		}

		/// <summary>
		/// Sets the device clock to the chosen date and time.
		/// </summary>
		public override bool SaveToDialogData()
		{
			// The date comes only from the calendar and the time only from the picker; the
			// picker's date part is ignored.
			DateTime date = calDate.SelectionStart;
			DateTime time = dtpTime.Value;
			// A new struct leaves wMilliseconds at 0, so the clock is set to a whole second.
			SYSTEMTIME st = new SYSTEMTIME();
			st.wYear = (ushort)date.Year;
			st.wMonth = (ushort)date.Month;
			st.wDay = (ushort)date.Day;
			st.wDayOfWeek = (ushort)date.DayOfWeek;
			st.wHour = (ushort)time.Hour;
			st.wMinute = (ushort)time.Minute;
			st.wSecond = (ushort)time.Second;
			// Returns SetLocalTime's result; no dialog data or IsModified is touched.
			return SetLocalTime(ref st);
		}
	}
}
