/*
 * Holds the file name for an export; the constructor rejects a null or empty name with
 * ArgumentNullException, and the name cannot change afterwards.
 */
using System;

namespace DotNetBrowser.UserControls
{
    internal class ObjectListExportParams
    {
        private string _fileName;
        public ObjectListExportParams(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException();
            _fileName = fileName;
        }

        public string FileName { get { return _fileName; } }
    }
}
