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
            string[] FileFilter = FilterString.Split('|');

            int Count = 0;
            string TempString = "";

            foreach (string tempstring in FileFilter)
            {
                if (Count == 0)
                {
                    TempString = tempstring + "|";
                    Count++;
                }
                else
                {
                    TempString += tempstring;
                    Count = 0;

                    FilterCollection.Add(new FileFilter(TempString));
                }
            }
        }
    }
}
