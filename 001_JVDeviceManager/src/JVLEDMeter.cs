//
// JVLEDMeter.cs - LED Meter
//

using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace JVDeviceManager
{
    /// <summary>
    /// Five-segment level meter: SetMeterLevel lights the first n segments, and a timer clears the
    /// level back to 0 when no newer reading arrives within the timeout.
    /// </summary>
    public class JVLEDMeter : Control
    {
        private LEDDirection m_direction;
        private System.Windows.Forms.Timer m_timer;
        private int m_timeOutMS;
        /// <summary>
        /// 0 means dark; 1 to 5 is how many segments OnPaint fills.
        /// </summary>
        private int m_currentLevel;

        /// <summary>
        /// Segment rectangles, level 1 first; whether level 1 sits at the top or bottom depends on
        /// Direction.
        /// </summary>
        private Rectangle m_rectLevel1;
        private Rectangle m_rectLevel2;
        private Rectangle m_rectLevel3;
        private Rectangle m_rectLevel4;
        private Rectangle m_rectLevel5;

        private System.ComponentModel.IContainer components;

        public enum LEDDirection
        {
            Up,
            Down
        };

        public JVLEDMeter()
        {
            m_currentLevel = 0;
            m_timeOutMS = 500;

            InitializeComponent();
            CalculateRectangles();
            
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Enabled = false;  //timer off
            m_timer.Tick += new EventHandler(m_timer_Tick);
            m_timer.Interval = m_timeOutMS;
            // The timer runs from construction, ticking every 500 ms even before any level is set.
            m_timer.Enabled = true;

            // Assigning through the property recomputes the rectangles for the Down layout.
            Direction = LEDDirection.Down;

        }


        void m_timer_Tick(object sender, EventArgs e)
        {
            // Repaints only when something is lit, so idle ticks cost nothing.
            if (m_currentLevel != 0)
            {
                m_currentLevel = 0;
                Invalidate();
            }

        }
        /// <summary>
        /// Splits the client height into five bands of Height/5, each starting one pixel below the
        /// previous band's bottom, and gives the last band Height minus four bands. Example: height
        /// 52 in Down gives level 1 at Y 0, level 2 at 11, level 3 at 22, level 4 at 33 and level 5
        /// at 44 with height 12.
        /// </summary>
        private void CalculateRectangles()
        {
            int levelHeight;

            levelHeight = (this.ClientSize.Height / 5);

            m_rectLevel1 = new Rectangle();
            m_rectLevel2 = new Rectangle();
            m_rectLevel3 = new Rectangle();
            m_rectLevel4 = new Rectangle();
            m_rectLevel5 = new Rectangle();

            m_rectLevel1.Size = this.ClientSize;
            m_rectLevel2.Size = this.ClientSize;
            m_rectLevel3.Size = this.ClientSize;
            m_rectLevel4.Size = this.ClientSize;
            m_rectLevel5.Size = this.ClientSize;


            // Up places level 5 at the top and level 1 at the bottom, so the meter grows upward.
            if (Direction == LEDDirection.Up)
            {
                m_rectLevel5.Height = levelHeight;
                m_rectLevel4.Y = m_rectLevel5.Bottom + 1;
                m_rectLevel4.Height = levelHeight;
                m_rectLevel3.Y = m_rectLevel4.Bottom + 1;
                m_rectLevel3.Height = levelHeight;
                m_rectLevel2.Y = m_rectLevel3.Bottom + 1;
                m_rectLevel2.Height = levelHeight;
                m_rectLevel1.Y = m_rectLevel2.Bottom + 1;
                m_rectLevel1.Height = this.ClientSize.Height - 4*levelHeight;
            }
            else if (Direction == JVLEDMeter.LEDDirection.Down)
            {
                m_rectLevel1.Height = levelHeight;
                m_rectLevel2.Y = m_rectLevel1.Bottom + 1;
                m_rectLevel2.Height = levelHeight;
                m_rectLevel3.Y = m_rectLevel2.Bottom + 1;
                m_rectLevel3.Height = levelHeight;
                m_rectLevel4.Y = m_rectLevel3.Bottom + 1;
                m_rectLevel4.Height = levelHeight;
                m_rectLevel5.Y = m_rectLevel4.Bottom + 1;
                m_rectLevel5.Height = this.ClientSize.Height - 4*levelHeight;
            }
        }

        /// <summary>
        /// Values outside 0..5 are ignored without any change. Stopping and starting the timer
        /// restarts its countdown, so a fresh reading gets a full timeout before it is cleared.
        /// </summary>
        public void SetMeterLevel(int level)
        {
            if ((level >= 0) && (level <= 5))
            {
                m_timer.Stop();
                m_timer.Interval = m_timeOutMS;
                m_timer.Start();
                m_currentLevel = level;
                this.Invalidate();
            }
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Call the OnPaint method of the base class.
            base.OnPaint(pe);

            // Call methods of the System.Drawing.Graphics object.
      
            if (m_currentLevel > 0)
            {
                pe.Graphics.FillRectangle(Brushes.Green, m_rectLevel1);
                if (m_currentLevel > 1)
                {
                    pe.Graphics.FillRectangle(Brushes.SeaGreen, m_rectLevel2);
                    if (m_currentLevel > 2)
                    {
                        pe.Graphics.FillRectangle(Brushes.GreenYellow, m_rectLevel3);
                        if (m_currentLevel > 3)
                        {
                            pe.Graphics.FillRectangle(Brushes.Yellow, m_rectLevel4);
                            if (m_currentLevel > 4)
                            {
                                pe.Graphics.FillRectangle(Brushes.Red, m_rectLevel5);
                            }
                        }
                    }
                }
            }

        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Call the OnPaintBackground method of the base class.
            base.OnPaintBackground(e);

        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize (e);
            // The bands depend on ClientSize, so they must be recomputed on every resize.
            CalculateRectangles();
        }
        /// <summary>
        /// LED Direction
        /// </summary>
        public LEDDirection Direction
        {
            get
            {
                return m_direction;
            }
            set
            {
                m_direction = value;
                CalculateRectangles();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is stopped and disposed whatever the disposing argument is, before the
            // components container.
            m_timer.Enabled = false;
            m_timer.Dispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
