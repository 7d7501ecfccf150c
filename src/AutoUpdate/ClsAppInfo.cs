/*
 * Collects the updater's settings in one object. The constructor builds the download folder paths
 * under the application startup path, then fills the other fields from a '|'-separated init.txt
 * beside the executable and the database server details from C:\init.xml. Failures inside the
 * constructor are swallowed, so a field that could not be read stays null, and callers only see
 * that through the read-only out… properties. ClsEventLog and ErrorLogger each create their own
 * instance, so both files are read again for every logger built.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace AutoUpdate
{
    class ClsAppInfo
    {
        /// <summary>
        /// Every field below stays null until the constructor or one of the two readers sets it,
        /// and nothing else writes them.
        /// </summary>
        string strProcessname;
        string Srvname;
        string pwd;
        string uid;
        string strDatbaseLog;
        string strDatabaseConfig;
        string AutoSendMaildir;
        string strEmailProcess;
        string strFileUpdated;
        string strFileDownload;
        string urlinit;
        string fileinit;
        string agasdir;
        string agaslogdir;
        string resourceDownloadFolder;
        string resourceDownloadHandle;
        string resourceDownloadFolderUnzip;
        string S3Mdir;
        string strS3MProcess;
        string GaldevioApiClouddir;
        string strGaldevioApiCloudProcess;


        /// <summary>
        /// The folder paths are built before either config file is read, so they are set even when
        /// both reads fail; an exception from either read ends construction quietly.
        /// </summary>
        public ClsAppInfo()
        {
            try
            {
                string strdownloaddir = Application.StartupPath + "\\GaldevioDownloads";
                if (!File.Exists(strdownloaddir)) Directory.CreateDirectory(strdownloaddir);
                resourceDownloadFolder = Application.StartupPath + "\\GaldevioDownloads\\";

                string strdownloadhandle = resourceDownloadFolder + "\\AutoHandle";
                if (!File.Exists(strdownloadhandle)) Directory.CreateDirectory(strdownloadhandle);
                resourceDownloadHandle = resourceDownloadFolder + "AutoHandle\\";

                // Unlike the two folder paths above, this path has no trailing backslash, and the
                // folder is not created here.
                resourceDownloadFolderUnzip = resourceDownloadHandle + "Unzip";


                ReadUrlInfo(Application.StartupPath + "\\init.txt");
                ReadDatabaseInfo();
            }
            catch
            {
            }
        }
        public string outstrProcessname { get { return strProcessname; } }
        public string outstrDatbaseLog { get { return strDatbaseLog; } }
        public string outstrDatabaseConfig { get { return strDatabaseConfig; } }

        public string outuid { get { return uid; } }
        public string outpwd { get { return pwd; } }
        public string outSrvname { get { return Srvname; } }
        public string outagaslogdir { get { return agaslogdir; } }
        public string outagasdir { get { return agasdir; } }
        public string outfileinit { get { return fileinit; } }
        public string outurlinit { get { return urlinit; } }
        public string outresourceDownloadFolderUnzip { get { return resourceDownloadFolderUnzip; } }
        public string outresourceDownloadFolder { get { return resourceDownloadFolder; } }
        public string outresourceDownloadHandle { get { return resourceDownloadHandle; } }

        public string outAutoSendMaildir { get { return AutoSendMaildir; } }
        public string outstrEmailProcess { get { return strEmailProcess; } }
        public string outstrFileUpdated { get { return strFileUpdated; } }
        public string outstrFileDownload { get { return strFileDownload; } }
        public string outS3Mdir { get { return S3Mdir; } }
        public string outstrS3MProcess { get { return strS3MProcess; } }
        public string outGaldevioApiClouddir { get { return GaldevioApiClouddir; } }
        public string outstrGaldevioApiCloudProcess { get { return strGaldevioApiCloudProcess; } }
        /// <summary>
        /// Reads the first three attributes of each DataInfo element by position, not by name, as
        /// server, password and user id. A later DataInfo element overwrites an earlier one, and a
        /// missing file or bad XML is caught and leaves the fields as they were.
        /// </summary>
        private void ReadDatabaseInfo()
        {
            XmlTextReader myReader = new XmlTextReader("C:\\init.xml");
            // A null resolver keeps the reader from fetching external resources, such as DTDs,
            // that the file refers to.
            myReader.XmlResolver = null;
            try
            {
                while (myReader.Read())
                {
                    switch (myReader.Name)
                    {
                        case "DataInfo":
                            // Name also matches the closing DataInfo tag, which has no attributes,
                            // so only start elements are read.
                            if (myReader.NodeType != XmlNodeType.Element) break;
                            Srvname = myReader.GetAttribute(0);
                            pwd = myReader.GetAttribute(1);
                            uid = myReader.GetAttribute(2);
                            break;
                    }
                }
                myReader.Close();
            }
            catch
            {
                myReader.Close();
            }
        }

        /// <summary>
        /// Expects the whole file as one run of fields separated by '|'. Indexes 0–8 and 11–14 are
        /// required, and 9 and 10 are not read. With fewer than 15 fields the index error is caught
        /// after the earlier fields have already been assigned, so the rest stay null.
        /// </summary>
        private void ReadUrlInfo(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    string str = File.ReadAllText(path);
                    if (str != null)
                    {
                        string[] div = str.Split('|');
                        urlinit = div[0];
                        fileinit = div[1];
                        agasdir = div[2];
                        agaslogdir = div[3];
                        strDatbaseLog = div[4];
                        strDatabaseConfig = div[5];
                        strProcessname = div[6];
                        AutoSendMaildir = div[7];
                        strEmailProcess = div[8];
                        strFileUpdated = div[11];
                        strFileDownload = div[12];
                        S3Mdir = div[13];
                        strS3MProcess = div[14];
                        // The two cloud fields are read only when both are present, at 17 or more
                        // fields; with 15 or 16 fields they stay null and the rest still loads.
                        if (div.Length >= 17)
                        {

                            GaldevioApiClouddir = div[15];
                            strGaldevioApiCloudProcess = div[16];

                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
