/*
 * Rotary Encoder page with five numeric editors for the knob's speed levels, built in a loop
 * rather than by the designer. The editors map one-to-one onto m_step1 to m_step5 of
 * DialogDataRotaryEncoder. Saving rewrites all five levels when any of them differs.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// Rotary Encoder page: the five speed levels of the knob.
	/// </summary>
	public class FormRotaryEncoder : FormBase
	{
		/// <summary>
		/// Both arrays hold five entries, index i for speed level i + 1.
		/// </summary>
		private Label[] lblSteps;
		private JVNumericUpDown[] edSteps;

		public FormRotaryEncoder() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FormRotaryEncoder
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Name = "FormRotaryEncoder";
			this.Text = "Rotary Encoder";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// One row of a label and a numeric editor for each level.
		/// </summary>
		private void InternalInitializeComponent()
		{
			this.SuspendLayout();
			lblSteps = new Label[5];
			edSteps = new JVNumericUpDown[5];
			for (int i = 0; i < 5; i++)
			{
				lblSteps[i] = new Label();
				lblSteps[i].Location = new Point(4, 8 + i * 30);
				lblSteps[i].Name = "lblStep" + (i + 1);
				lblSteps[i].Size = new Size(150, 20);
				lblSteps[i].Text = "Speed level &" + (i + 1);

				edSteps[i] = new JVNumericUpDown();
				edSteps[i].Location = new Point(160, 4 + i * 30);
				edSteps[i].Maximum = 255;
				edSteps[i].Name = "edStep" + (i + 1);
				edSteps[i].Size = new Size(64, 24);
				edSteps[i].TabIndex = i + 1;

				this.Controls.Add(lblSteps[i]);
				this.Controls.Add(edSteps[i]);
			}
			this.ResumeLayout(false);
		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataRotaryEncoder();
		}

		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			VisibleInList = IsFeatureEnabled(configDoc, JVDeviceFeature.ROTARY_ENCODER);

			return base.SetVisibilityInApp(configDoc);
		}

		public override bool ReloadFromDialogData()
		{
			DialogDataRotaryEncoder dlgData = (DialogDataRotaryEncoder)dialogData;

			// NumericUpDown throws when Value is outside 0 to 255, so stored levels must lie in
			// that range.
			edSteps[0].Value = dlgData.m_step1;
			edSteps[1].Value = dlgData.m_step2;
			edSteps[2].Value = dlgData.m_step3;
			edSteps[3].Value = dlgData.m_step4;
			edSteps[4].Value = dlgData.m_step5;
			return true;
		}

		public override bool SaveToDialogData()
		{
			DialogDataRotaryEncoder dlgData = (DialogDataRotaryEncoder)dialogData;

			// The decimal editor values are compared with the int fields; one change rewrites all
			// five and sets IsModified once.
			if (dlgData.m_step1 != edSteps[0].Value || dlgData.m_step2 != edSteps[1].Value ||
				dlgData.m_step3 != edSteps[2].Value || dlgData.m_step4 != edSteps[3].Value ||
				dlgData.m_step5 != edSteps[4].Value)
			{
				dlgData.m_step1 = (int)edSteps[0].Value;
				dlgData.m_step2 = (int)edSteps[1].Value;
				dlgData.m_step3 = (int)edSteps[2].Value;
				dlgData.m_step4 = (int)edSteps[3].Value;
				dlgData.m_step5 = (int)edSteps[4].Value;
				dlgData.IsModified = true;
			}
			return true;
		}
	}
}
