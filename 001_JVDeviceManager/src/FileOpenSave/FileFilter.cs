using System;

namespace JVDeviceManager.FileOpenSave
{
    //Summary: Represents a file filter
    //Remarks: A file filter defines file types shown by the Filelistview control.
    public class FileFilter
    {
        private String m_Description;
        private String m_FilterPattern;
        private String m_Extension;

        //Summary: The Constructor for creating a FileFilter.
        //Parameters:
        //          Filter - The Filter string for creating a FileFilter.
                public FileFilter(string Filter)
        {
            //Filter Format "Adobe Portable Document Format|*.pdf|AutoCad File|*.dwg|Text File|*.txt|Zip Archive|*.zip"
            string[] parts = Filter.Split('|');

            // Only a "Description|Pattern" pair is accepted. Any other part count leaves
            // Description, FilterPattern and Extension null.
            if (parts.Length == 2)
            {
                this.Description = parts[0];
                this.FilterPattern = parts[1];
            }
        }

        //Summary: Returns the extension of a filter pattern.
        //ex. [Filter Pattern] = [*.jpg] 
        //ex. [Extension] = [.jpg] 
        private String GetExtensionFromFilterPattern(String value)
        {
            // Drops the first character, so "*.jpg" gives ".jpg" and "*.*" gives ".*". Patterns of
            // two characters or fewer, like "*.", give "".
            if (value.Length > 2)
                return value.Remove(0, 1);
            else
                return "";
        }

        //Summary: Gets or sets the Description property.
        public String Description
        {
            get { return this.m_Description; }
            set { this.m_Description = value; }
        }

        //Summary: Gets or sets the FilterPattern property.
        public String FilterPattern
        {
            get { return this.m_FilterPattern; }
            set
            {
                this.m_FilterPattern = value;
                // Setting FilterPattern keeps Extension in step, and overwrites any Extension set
                // directly.
                this.Extension = this.GetExtensionFromFilterPattern(value);
            }
        }

        //Summary: Gets or sets the Extension property.
        //Remarks: Is the extension of the FilterPattern property.
        //ex. [Filter Pattern] = [*.jpg] 
        //ex. [Extension] = [.jpg] 
        public String Extension
        {
            get { return this.m_Extension; }
            set { this.m_Extension = value; }
        }
    }
}
