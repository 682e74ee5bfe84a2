using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PADViewModel.Security
{
    /// <summary>
    /// The access to a folder that the program makes for its files (pictures, their working copies).
    /// </summary>
    public class ACL
    {
        public ACL(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// Gives the current user full control of the folder, inherited by what it holds.
        /// </summary>
        public void SetAccessibleToCurrentUser()
        {
            DirectoryInfo folder = new DirectoryInfo(Path);
            DirectorySecurity security = folder.GetAccessControl();
            security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().Name, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
            folder.SetAccessControl(security);
        }

        /// <summary>
        /// Makes the folder and the files in it writable.
        /// </summary>
        public void RemoveReadonlyAttribute()
        {
            DirectoryInfo folder = new DirectoryInfo(Path);
            folder.Attributes &= ~FileAttributes.ReadOnly;
            foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
                file.Attributes &= ~FileAttributes.ReadOnly;
        }
    }
}
