// Stand-in for the maker's torneTec.Common, torneTec.Common.Configuration and torneTec.Common.Foundation.* (not served
// by any registry): only what CoreAdapter calls.
namespace torneTec.Common
{
    using System;
    using System.Windows.Forms;

    // The file dialog the host shows: "picks" FileToPick (the file the host was told to pick); none set = cancelled.
    public class DSCFileDialogWrapper
    {
        public static string FileToPick;

        private bool m_Open;
        private string m_Filter;
        private string m_InitialDirectory;

        public string[] SelectedFiles { get; private set; } = new string[0];

        public void CreateFileDialog(bool open, string filter)
        {
            this.m_Open = open;
            this.m_Filter = filter;
        }

        public void SetInitialDirectory(string directory)
        {
            this.m_InitialDirectory = directory;
        }

        public DialogResult ShowDialog()
        {
            string file = FileToPick;
            Console.Out.WriteLine("FileDialog " + (this.m_Open ? "open" : "save") + " filter=" + this.m_Filter + " dir=" + this.m_InitialDirectory + " -> " + (file ?? "Cancel"));
            this.SelectedFiles = file == null ? new string[0] : new[] { file };
            return file == null ? DialogResult.Cancel : DialogResult.OK;
        }

        public void Destroy()
        {
            this.SelectedFiles = new string[0];
        }
    }
}

namespace torneTec.Common.Configuration
{
    public interface IEnvironmentAccessor
    {
        string ApplicationSettingsPath { get; }
    }
}

// Imported by HILAdapter; none of its types is used. A namespace exists in an assembly only through a type.
namespace torneTec.Common.Foundation.BasicDataStructureInterfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Foundation.BasicDataStructures.Enumerable
{
    using System.Collections;
    using System.Collections.Generic;

    public class EmptyEnumerable<T> : IEnumerable<T>
    {
        public IEnumerator<T> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
