using System.IO;
using Ionic.Zip;

namespace Cymevio.Framework.Compress
{
    public interface ICompress
    {
        Stream ExractFile(string zipFile, string entryName, string password);
        void SaveFile(string zipFile, string entryName, string password, Stream stream);
    }

    /// <summary>
    /// ICompress on DotNetZip; an empty password means no encryption of the entry.
    /// </summary>
    public class IonicZip : ICompress
    {
        public Stream ExractFile(string zipFile, string entryName, string password)
        {
            MemoryStream stream = new MemoryStream();
            using (ZipFile zip = ZipFile.Read(zipFile))
            {
                zip[entryName].ExtractWithPassword(stream, password.Length > 0 ? password : null);
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Writes a new zip file that holds the one entry.
        /// </summary>
        public void SaveFile(string zipFile, string entryName, string password, Stream stream)
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.Password = password.Length > 0 ? password : null;
                zip.AddEntry(entryName, stream);
                zip.Save(zipFile);
            }
        }
    }
}
