/*
 * Shows a bound list of LED rows in a grid whose second column, the LED source, is edited through
 * a drop-down combo laid over the current cell. Editing starts from the Enter key, a tap on that
 * column, or the rotary encoder. Every path goes through SetEditingState, which shows, places and
 * focuses the combo or hides it again. The current cell is pinned to column 1 on each paint and
 * cell change. Encoder turns move between rows by sending synthetic Up and Down key presses.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Common;

namespace JVDeviceManager.Controls
{
    // Control to display a LED list
    //
    public class DataGridLEDs : DataGrid
    {
        /// <summary>
        /// These three texts serve both as the combo items and as the display strings of the source
        /// enum, and GetLEDSource maps them back.
        /// </summary>
        private const string cszControllerDisplay = "Controller/Display";
        private const string cszDisplay = "Display";
        private const string cszController = "Controller";

        /// <summary>
        /// Flags for the keybd_event calls: one marks the synthetic key as silent, the other marks
        /// a key release.
        /// </summary>
        private const int KEYEVENTF_SILENT = 0x0004;
        private const int KEYEVENTF_KEYUP = 0x0002;

        public enum eLEDSource { ControllerAndDisplay, Display, Controller };

        public struct LEDMapper
        {
            private string m_strLED;
            private eLEDSource m_eLEDSource;

            public LEDMapper( int nLED, eLEDSource source )
            {
                // Builds the row caption text, so an LED number of 3 becomes "LED 3".
                m_strLED = "LED " + nLED.ToString();
                m_eLEDSource = source;
            }

            public string strLED
            {
                get { return m_strLED; }
                set { m_strLED = value; }
            }

            public eLEDSource LEDSource
            {
                get { return m_eLEDSource; }
                set { m_eLEDSource = value; }
            }

            public string strLEDSource
            {
                get
                {
                    switch ( m_eLEDSource )
                    {
                        case eLEDSource.ControllerAndDisplay: return cszControllerDisplay;
                        case eLEDSource.Display: return cszDisplay;
                        case eLEDSource.Controller: return cszController;
                        default: return "";
                    }                    
                }
                set
                {
                    m_eLEDSource = GetLEDSource( value );
                }
            }

            public static eLEDSource GetLEDSource( string stringLEDSource )
            {
                switch ( stringLEDSource )
                {
                    case cszControllerDisplay:
                        return eLEDSource.ControllerAndDisplay;
                    case cszDisplay:
                        return eLEDSource.Display;
                    case cszController:
                        return eLEDSource.Controller;
                    // Any text outside the three combo items, including an empty string, falls
                    // back to Display.
                    default:
                        return eLEDSource.Display;
                }
            }
        }

        private int m_ScrollbarWidth = 13;
        private int m_BorderWidht = 4;

        protected RotaryEncoderManager m_rotMgr;

        private ArrayList m_LEDList;

        //indicates that the list of LEDs was modified, 
        //so if the user tries to leave the form
        //it will query him to save the changes.
        private bool m_isModified;

        /// <summary>
        /// The list is kept by reference; it is bound to the grid later, in ResetDataSource.
        /// </summary>
        public DataGridLEDs( ArrayList ledList )
        {
            m_LEDList = ledList;
            this.IsModified = false;

            // The editor of a source cell: a combo of the three source texts laid over the cell.
            cbEditTemp = new JVGridComboBox();
            cbEditTemp.DropDownStyle = ComboBoxStyle.DropDownList;
            cbEditTemp.Items.AddRange( new object[] { cszControllerDisplay, cszDisplay, cszController } );
            cbEditTemp.Visible = false;
            cbEditTemp.SelectedValueChanged += new EventHandler( cbEditTemp_SelectedValueChanged );
            cbEditTemp.OnEndEditing += new JVGridComboBox.OnEndEditingEventHandler( cbEditTemp_OnEndEditing );
            this.Controls.Add( cbEditTemp );
            this.VertScrollBar.ValueChanged += new EventHandler( VScrollBar_ValueChanged );

            // The encoder manager is given both the grid and the combo, and its events arrive in
            // processRotaryEncoder.
            m_rotMgr = new RotaryEncoderManager( this, cbEditTemp );
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler( processRotaryEncoder );
        }

        public virtual bool IsModified
        {
            get { return m_isModified; }
            set { m_isModified = value; }
        }

        /// <summary>
        /// Created by the constructor; SetEditingState and RecalcComboBox show it over the cell.
        /// </summary>
        private JVGridComboBox cbEditTemp = null ;

        private void cbEditTemp_SelectedValueChanged(object sender, EventArgs e)
        {
            if ( this.CurrentCell.RowNumber >= 0 
                && this.CurrentCell.ColumnNumber >= 0 )
            {
                // Values are compared as object references, so any selection that is not the very
                // object in the cell sets IsModified before the cell takes the selected item.
                if( this[this.CurrentCell.RowNumber, this.CurrentCell.ColumnNumber] != cbEditTemp.SelectedItem )
                {
                    IsModified = true;
                }
                this[this.CurrentCell.RowNumber, this.CurrentCell.ColumnNumber] = cbEditTemp.SelectedItem;
            }
        }

        //occurs when a DataGrid tries to refresh, mainly when it moves
        //due to the user clicking on the up/down scroll, or using the
        //hardware keys for moving around
        protected override void OnPaint(PaintEventArgs pea)
        {
            // Forces the current cell back to the source column before each repaint, so scrolling
            // or key moves never leave column 0 selected.
            this.CheckAndSetColumn( 1 );
            base.OnPaint( pea );
        }

        protected override void OnKeyDown( KeyEventArgs kea )
        {
            if ( kea.KeyCode == Keys.Enter )
            {
                if ( this.CurrentCell.RowNumber >= 0 && this.CurrentCell.ColumnNumber >= 0 )
                {
                    this.SetEditingState( true, false );
                }
            }
            base.OnKeyDown( kea );
        }

        protected override void OnCurrentCellChanged( EventArgs e )
        {
            // Setting CurrentCell inside this handler raises the change again, but the second pass
            // finds column 1 already set and stops.
            this.CheckAndSetColumn( 1 );

            base.OnCurrentCellChanged( e );
        }

        //indicates if the rotary encoder is editing a particular
        //cell.
        private bool m_bIsEditing = false;

        private void SetEditingState( bool IsEditing, bool fromRotaryEncoder )
        {
            // A request for the state already in force is ignored, so a second Enter or tap while
            // the combo is open does nothing.
            if ( m_bIsEditing == IsEditing )
            {
                return;
            }

            if ( IsEditing )
            {
                m_bIsEditing = true;
                cbEditTemp.Visible = IsEditing;
                // The combo is shown before it is placed and filled, then raised above the grid
                // and focused so that keys and encoder turns reach it.
                this.RecalcComboBox();
                cbEditTemp.BringToFront();
                cbEditTemp.Focus();
                if ( fromRotaryEncoder == true )
                {
                    // Only the encoder path sends this synthetic press and release of virtual key
                    // 0x86, after the combo has taken focus.
                    RotaryEncoderManager.keybd_event( 0x86, 0, KEYEVENTF_SILENT, 0 );
                    RotaryEncoderManager.keybd_event( 0x86, 0, KEYEVENTF_SILENT | KEYEVENTF_KEYUP, 0 );
                }
            }
            else
            {
                m_bIsEditing = false;
                // A false argument, which OnEndEditing passes when the combo has lost focus, asks
                // the encoder manager to exit its modes with OK. Otherwise focus just returns to
                // the grid.
                if ( fromRotaryEncoder == false )
                {
                    m_bIsEditing = false;
                    this.ExitEditMode();
                }
                else
                {
                    this.Focus();
                }
                // The combo is hidden and sent behind the grid so it no longer covers the cell.
                cbEditTemp.Visible = IsEditing;
                cbEditTemp.SendToBack();
            }
        }

        private void ExitEditMode()
        {
            if ( m_rotMgr != null )
            {
                m_rotMgr.ExitModesWithOK();
            }
        }

        protected override void OnMouseUp( MouseEventArgs mea )
        {
            // Only a tap on a cell in column 1 opens the editor. Caption cells, headers and empty
            // space get only the base handling.
            HitTestInfo hti = this.HitTest( mea.X, mea.Y );
            if ( hti.Type == HitTestType.Cell )
            {
                // Do not want to edit the caption column
                if ( hti.Column != 0 )
                {
                    // Edit the value column only
                    if ( hti.Column == 1 )
                    {
                        this.SetEditingState( true, false );
                    }
                }
            }
            base.OnMouseUp( mea );
        }

        /// <summary>
        /// Translates encoder actions for the grid and always returns false. Left, Right and Enter
        /// are accepted but change nothing.
        /// </summary>
        protected virtual bool processRotaryEncoder( Object sender, ProcessRotaryEncoderEventArgs e )
        {
            switch ( e.Action )
            {
                case RotaryEncoderManager.action.EnterInput:
                    {
                        // The salmon header shows that the encoder is driving this grid;
                        // LeaveInput restores the parent's background.
                        this.HeaderBackColor = Color.Salmon;
                    }
                    break;
                case RotaryEncoderManager.action.LeaveInput:
                    {
                        this.HeaderBackColor = this.Parent.BackColor;
                    }
                    break;
                case RotaryEncoderManager.action.ValueDown:
                    {
                        // ValueDown moves one row up through a synthetic Up key, except on row 0.
                        if ( this.CurrentCell.RowNumber > 0 )
                        {
                            RotaryEncoderManager.keybd_event( (byte)Keys.Up, 0, KEYEVENTF_SILENT, 0 );
                            RotaryEncoderManager.keybd_event( (byte)Keys.Up, 0, KEYEVENTF_SILENT | KEYEVENTF_KEYUP, 0 );
                        }
                    }
                    break;
                case RotaryEncoderManager.action.ValueUp:
                    {
                        // ValueUp moves one row down unless the last row is current: with 5 LEDs,
                        // row 4 equals Count - 1, so nothing is sent.
                        if ( this.CurrentCell.RowNumber < m_LEDList.Count - 1 )
                        {
                            RotaryEncoderManager.keybd_event( (byte)Keys.Down, 0, KEYEVENTF_SILENT, 0 );
                            RotaryEncoderManager.keybd_event( (byte)Keys.Down, 0, KEYEVENTF_SILENT | KEYEVENTF_KEYUP, 0 );
                        }                        
                    }
                    break;
                case RotaryEncoderManager.action.EnterControlInput:
                    {
                        // Encoder press and release open and close the combo with
                        // fromRotaryEncoder true, so closing returns focus to the grid.
                        this.SetEditingState( true, true );
                    }
                    break;
                case RotaryEncoderManager.action.LeaveControlInput:
                    {
                        this.SetEditingState( false, true );
                    }
                    break;
                case RotaryEncoderManager.action.Left:
                    {
                    }
                    break;
                case RotaryEncoderManager.action.Right:
                    {
                    }
                    break;
                case RotaryEncoderManager.action.Enter:
                    {
                    }
                    break;
            }
            return false;
        }

        //when the DataGrid moves because of scrolling or because the
        //user clicked in another row, the location of the current
        //YPos and Height of the previous row is no longer valid
        //we need to recalc the Y coordinates and height and redraw the
        //combo on the position of the current cell.
        private void RecalcComboBox()
        {
            int row = this.CurrentCell.RowNumber;
            int col = 1;
            Rectangle cellBounds = this.GetCellBounds( row, col );

            // If the row has gone off the top, then don't show it
            if ( m_FirstRowYPos > cellBounds.Y )
            {
                cellBounds.Y = -50;
            }

            cbEditTemp.Bounds = cellBounds;
            // Setting SelectedItem can raise SelectedValueChanged, which writes the value back to
            // the cell.
            cbEditTemp.SelectedItem = this[row, col];
        }

        /// <summary>
        /// Holds the Y position of the first row at binding time, taken by ResetDataSource. It
        /// stays 0 if the list was empty when bound.
        /// </summary>
        private int m_FirstRowYPos;

        /// <summary>
        /// Commits the selection unless editing was cancelled, then leaves editing. Lost focus
        /// passes fromRotaryEncoder false, so SetEditingState also exits the encoder modes. Always
        /// returns true.
        /// </summary>
        private bool cbEditTemp_OnEndEditing( object sender, bool cancel, bool focusLost )
        {
            if ( this.CurrentCell.RowNumber >= 0 && this.CurrentCell.ColumnNumber >= 0 )
            {
                if ( !cancel )
                {
                    this[this.CurrentCell.RowNumber, this.CurrentCell.ColumnNumber] = cbEditTemp.SelectedItem;
                }
                this.SetEditingState( false, !focusLost );
            }
            return true;
        }

        private void VScrollBar_ValueChanged( object sender, EventArgs e )
        {
            // Keeps the open combo over its cell while the grid scrolls; when nothing is being
            // edited there is nothing to move.
            if ( m_bIsEditing == true )
            {
                RecalcComboBox();
            }
        }

        public void ResetDataSource()
        {
            this.DataSource = m_LEDList;
            // The rows are bound unscrolled, so the first row shows where rows begin.
            if ( m_LEDList.Count > 0 )
            {
                m_FirstRowYPos = this.GetCellBounds( 0, 0 ).Y;
            }
        }

        private void CheckAndSetColumn( int column )
        {
            try
            {
                if ( this.VisibleRowCount > 0 )
                {
                    if ( this.CurrentCell.ColumnNumber != column )
                    {
                        this.CurrentCell = new DataGridCell( this.CurrentCell.RowNumber, column );
                    }
                }
            }
            catch ( Exception )
            {
                // Rethrows unchanged, so errors from setting CurrentCell reach OnPaint or
                // OnCurrentCellChanged.
                throw;
            }
        }
    }
}
