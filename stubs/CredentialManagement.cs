// Stand-in for CredentialManagement (the Windows Credential Manager wrapper): keeps each
// credential in a file of its own under the user's application-data folder.
using System;
using System.IO;
using System.Text;

namespace CredentialManagement
{
    public enum CredentialType { Generic = 1, DomainPassword, DomainCertificate, DomainVisiblePassword }

    public enum PersistanceType { Session = 1, LocalComputer, Enterprise }

    public class Credential
    {
        public string Target { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public CredentialType Type { get; set; }
        public PersistanceType PersistanceType { get; set; }

        private string Path()
        {
            string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Credentials");
            Directory.CreateDirectory(folder);
            string name = Convert.ToBase64String(Encoding.UTF8.GetBytes(Target ?? string.Empty)).Replace('/', '_');
            return System.IO.Path.Combine(folder, name);
        }

        public bool Save()
        {
            // Type and PersistanceType are ignored, and both values are written as plain text
            // lines, where the library stores the credential in Windows Credential Manager.
            File.WriteAllLines(Path(), new[] { Username ?? string.Empty, Password ?? string.Empty });
            return true;
        }

        public bool Load()
        {
            string path = Path();
            if (!File.Exists(path))
                return false;
            string[] lines = File.ReadAllLines(path);
            Username = lines.Length > 0 ? lines[0] : null;
            Password = lines.Length > 1 ? lines[1] : null;
            return true;
        }

        public bool Delete()
        {
            string path = Path();
            if (!File.Exists(path))
                return false;
            File.Delete(path);
            return true;
        }
    }
}
