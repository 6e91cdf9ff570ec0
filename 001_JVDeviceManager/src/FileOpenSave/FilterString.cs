using System;
using System.IO;
using System.Collections.Generic;

namespace JVDeviceManager.FileOpenSave
{
    //Summary:Represents a Filter String
    //Remarks:Takes the passed in string and breaks it into File Filters.
    public class FilterString
    {
        public System.Collections.Generic.List<FileFilter> FilterCollection = new List<FileFilter>();

        //Summary:Used by FileOpenSaveBox Class to creat a Filter String
        //Parameters:
        //          FilterString - Used by FileOpenSaveBox Class to creat a Filter String
        public FilterString(String FilterString)
        {
            // Parts are taken in pairs of description and pattern. "Text|*.txt|All|*.*" gives two
            // filters. A trailing unpaired part is dropped.
            string[] parts = FilterString.Split('|');

            int Count = 0;
            string filter = "";

            foreach (string part in parts)
            {
                if (Count == 0)
                {
                    filter = part + "|";
                    Count++;
                }
                else
                {
                    filter += part;
                    Count = 0;

                    FilterCollection.Add(new FileFilter(filter));
                }
            }
        }
    }
}
