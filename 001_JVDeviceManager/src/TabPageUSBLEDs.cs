/*
 * Moves LED settings between a DialogDataUSB and the edit controls of the LED tab page.
 * ReloadFromDialogData fills the controls and the LED list, and SaveToDialogData writes them back
 * and marks the data modified when something differs. Both methods cast m_dialogData to
 * DialogDataUSB, so they expect the page to hold that type.
 */
using static JVDeviceManager.Controls.DataGridLEDs;

namespace JVDeviceManager
{
    class TabPageUSBLEDs : TabPageLEDs
    {
        public override bool ReloadFromDialogData()
        {
            DialogDataUSB dialogData = (DialogDataUSB)m_dialogData;
            // Update UI
            edStartRegisterNew.Value = dialogData.m_ledStartRegister;
            edCountNew.Value = dialogData.m_ledCountRegister;
            edPollFreqency.Value = dialogData.m_ledPollFrequency;
            edOnComError.Value = dialogData.m_ledOnComError;

            m_ledList.Clear();
            for (int pos = 0; pos < dialogData.m_leds.Count; pos++)
            {
                // Renumbers the LEDs from 1 by list position, keeping only each entry's LEDSource.
                m_ledList.Add(new LEDMapper(pos + 1, ((LEDMapper)dialogData.m_leds[pos]).LEDSource));
            }
            // <= UI

            return true;
        }

        /// <summary>
        /// Each of the four settings sets IsModified only when the control differs from the stored
        /// value. The LED list is cleared and rebuilt every time, but counts as a change only when
        /// the grid reports IsModified. Always returns true.
        /// </summary>
        public override bool SaveToDialogData()
        {
            DialogDataUSB dialogData = (DialogDataUSB)m_dialogData;

            if (dialogData.m_ledStartRegister != edStartRegisterNew.Value)
            {
                dialogData.m_ledStartRegister = (int)edStartRegisterNew.Value;
                dialogData.IsModified = true;
            }
            if (dialogData.m_ledCountRegister != edCountNew.Value)
            {
                dialogData.m_ledCountRegister = (int)edCountNew.Value;
                dialogData.IsModified = true;
            }
            if (dialogData.m_ledPollFrequency != edPollFreqency.Value)
            {
                dialogData.m_ledPollFrequency = (int)edPollFreqency.Value;
                dialogData.IsModified = true;
            }
            if (dialogData.m_ledOnComError != edOnComError.Value)
            {
                dialogData.m_ledOnComError = (int)edOnComError.Value;
                dialogData.IsModified = true;
            }
            dialogData.m_leds.Clear();
            for (int pos = 0; pos < m_ledList.Count; pos++)
            {
                // The source is read as text from the grid cell at index pos, 1 and turned back
                // into a source by LEDMapper.GetLEDSource; positions again start at 1.
                dialogData.m_leds.Add(new LEDMapper(pos + 1, LEDMapper.GetLEDSource(dataGridLEDs[pos, 1].ToString())));
            }
            if (dataGridLEDs.IsModified)
            {
                dialogData.IsModified = true;
            }

            return true;
        }
    }
}
