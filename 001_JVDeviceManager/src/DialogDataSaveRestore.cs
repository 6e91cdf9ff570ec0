namespace JVDeviceManager
{
    /// <summary>
    /// Carries no properties: initialization does nothing, and XML import and export succeed
    /// without reading or writing anything.
    /// </summary>
    public class DialogDataSaveRestore : DialogData
    {
        //*****************************************************************************
        public override void InitializeProperties()
        {
        }

        //*****************************************************************************
        public override bool ImportConfigFromXML(System.Xml.XmlNode dataNode)
        { return true; }

        //*****************************************************************************
        public override bool ExportConfigToXML(System.Xml.XmlTextWriter writer)
        { return true; }
    }
}
