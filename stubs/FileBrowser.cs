// Stand-in for the file browser plug-in (not the plug-in): the dialog is one line of standard
// input, the chosen path; an empty line cancels.
using System;

namespace AnotherFileBrowser.Windows
{
    public class BrowserProperties
    {
        public string filter;
        public int filterIndex;
    }

    public class FileBrowser
    {
        public void OpenFileBrowser(BrowserProperties browserProperties, Action<string> filepath)
        {
            string path = Console.ReadLine();
            if (!string.IsNullOrEmpty(path))
                filepath(path);
        }
    }
}
