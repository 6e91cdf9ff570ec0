/*
 * Adds rotary-encoder control to a ListView. Each instance creates a RotaryEncoderManager whose
 * processRotaryEncoder event is routed to the virtual handler here. ValueUp and ValueDown move the
 * selection and focus one item down or up, and EnterInput and LeaveInput set or clear focus on the
 * first selected item. Subclasses such as FileListView override the handler and pass on the
 * actions they do not handle.
 */
using System;
using System.Windows.Forms;

namespace JVDeviceManager
{
    public class JVListView : ListView
    {
        protected RotaryEncoderManager m_rotMgr;

        /// <summary>
        /// These are keybd_event flags for subclasses that synthesize key presses.
        /// </summary>
        protected const int KEYEVENTF_KEYUP = 0x0002;
        protected const int KEYEVENTF_SILENT = 0x0004;

        public JVListView()
            : base()
        {
            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);
        }

        //*****************************************************************************
        protected virtual bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.EnterInput:
                    // Only the first selected index is used.
                    if (base.SelectedIndices.Count > 0)
                    {
                        int selectedIndex = base.SelectedIndices[0];
                        if (selectedIndex >= 0)
                        {
                            base.Items[selectedIndex].Focused = true;
                        }
                    }
                    break;
                case RotaryEncoderManager.action.LeaveInput:
                    if (base.SelectedIndices.Count > 0)
                    {
                        int selectedIndex = base.SelectedIndices[0];
                        if (selectedIndex >= 0)
                        {
                            base.Items[selectedIndex].Focused = false;
                        }
                    }
                    break;
                case RotaryEncoderManager.action.ValueDown:
                    {
                        // The move is relative to the focused item, not the selection. With no
                        // focused item, nothing happens. For example, if item 3 is focused, item 3
                        // is deselected and item 2 is selected, focused and scrolled into view. At
                        // index 0 the selection stops and does not wrap.
                        ListViewItem valueDownItem = base.FocusedItem;
                        if (valueDownItem != null)
                        {
                            if (valueDownItem.Index > 0)
                            {
                                valueDownItem.Selected = false;
                                base.Items[valueDownItem.Index - 1].Selected = true;
                                base.Items[valueDownItem.Index - 1].Focused = true;
                                base.EnsureVisible(valueDownItem.Index - 1);
                            }
                        }
                    }
                    break;
                case RotaryEncoderManager.action.ValueUp:
                    {
                        ListViewItem valueUpItem = base.FocusedItem;
                        if (valueUpItem != null)
                        {
                            // At the last item the selection stops. For example, with 5 items and
                            // index 4 focused, nothing changes.
                            if (valueUpItem.Index < base.Items.Count-1)
                            {
                                valueUpItem.Selected = false;
                                base.Items[valueUpItem.Index + 1].Selected = true;
                                base.Items[valueUpItem.Index + 1].Focused = true;
                                base.EnsureVisible(valueUpItem.Index + 1);
                            }
                        }
                    }
                    break;
                case RotaryEncoderManager.action.Left:
                    break;
                case RotaryEncoderManager.action.Right:
                    break;
                case RotaryEncoderManager.action.Enter:
                    break;
                case RotaryEncoderManager.action.OK:
                    break;
                case RotaryEncoderManager.action.Cancel:
                    break;
                case RotaryEncoderManager.action.TimeOut:
                    break;
            }
            // This handler returns false for every action, including the ones it acted on.
            return false;
        }
      
        //*****************************************************************************
        protected override void OnGotFocus(EventArgs e)
        {
            // When the list gets focus with items but no selection, item 0 is selected before the
            // base class raises GotFocus.
            if (base.SelectedIndices.Count == 0 && base.Items.Count > 0)
            {
                base.Items[0].Selected = true;
            }

            base.OnGotFocus(e);
        }
    }
}
