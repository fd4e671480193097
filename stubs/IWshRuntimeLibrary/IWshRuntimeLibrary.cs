// Stand-in for the Windows Script Host object model (the COM reference IWshRuntimeLibrary),
// which does not exist off Windows. Only the members that DiscMounter calls are here. A shortcut
// is kept in a plain format of its own: one "Name=Value" line for each field.
namespace IWshRuntimeLibrary
{
    using System.IO;

    public interface IWshShell_Class
    {
        object CreateShortcut(string PathLink);
    }

    public class IWshShell_ClassClass : IWshShell_Class
    {
        /// <summary>
        /// Builds the shortcut in memory, with the fields of an existing file of that name.
        /// </summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshShortcut
    {
        private readonly string fullName;

        internal WshShortcut(string fullName)
        {
            this.fullName = fullName;
            if (File.Exists(fullName))
            {
                foreach (string line in File.ReadAllLines(fullName))
                {
                    int split = line.IndexOf('=');
                    string value = split < 0 ? "" : line.Substring(split + 1);
                    switch (split < 0 ? line : line.Substring(0, split))
                    {
                        case "Description": this.Description = value; break;
                        case "TargetPath": this.TargetPath = value; break;
                        case "WorkingDirectory": this.WorkingDirectory = value; break;
                        case "Arguments": this.Arguments = value; break;
                    }
                }
            }
        }

        public string Description { get; set; } = "";

        public string TargetPath { get; set; } = "";

        public string WorkingDirectory { get; set; } = "";

        public string Arguments { get; set; } = "";

        /// <summary>
        /// Writes the fields to the file, replacing it.
        /// </summary>
        public void Save()
        {
            File.WriteAllLines(this.fullName, new string[]
            {
                "Description=" + this.Description,
                "TargetPath=" + this.TargetPath,
                "WorkingDirectory=" + this.WorkingDirectory,
                "Arguments=" + this.Arguments,
            });
        }
    }
}
