/*
 * Keeps a most-recent-first list of file paths, capped at ten, in the RecentFiles section of the
 * shared XML config. The constructor loads existing FileName entries and writes the cap as a
 * FileNumbers attribute. AddTop edits the list and rewrites the section, but the file changes only
 * on Save.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows.Forms;

namespace EltaVik.SigmaDrawerUtil
{
    public class RecentFileConfig : XmlConfig
    {
        private List<string>? files;
        /// <summary>
        /// Derived initializers run before the base constructor, so XmlConfig already sees this
        /// name when it opens the section.
        /// </summary>
        public override string SectionName { get; set; } = "RecentFiles";
        private int maxFiles = 10;
        public RecentFileConfig()
        {
            SectionAttributes.Add(new XAttribute("FileNumbers", maxFiles));
            ResetAttributes();
            files = FindValues("FileName");
        }

        public List<String> Files
        {
            get
            {
                if (files == null)
                {
                    files = new List<String>();
                }
                return files;
            }
            set
            {
                files = value;
            }
        }

        public bool AddTop(string filePath)
        {
            if (Files.Count > 0)
            {
                if (Files[0].Equals(filePath, StringComparison.CurrentCultureIgnoreCase)
                    )
                {
                    return false;
                }
            }
            // Compares like the check above, so a path differing only in case is not listed twice.
            Files.RemoveAll(f => f.Equals(filePath, StringComparison.CurrentCultureIgnoreCase));
            Files.Insert(0, filePath);
            // Example: with ten paths, adding a new one makes eleven, and the oldest, now at index
            // 10, is dropped.
            if (Files.Count > maxFiles)
            {
                Files.RemoveAt(maxFiles);
            }
            ResetValues("FileName", Files);
            return true;
        }

    }
}
