/*
 * Runs a blocking TCP server that accepts connections in a loop and gives each socket its own
 * thread. Each thread reads one framed file: a 4-byte name length, the ASCII name, a 4-byte data
 * length, then the data. The file is written under the static path after any older copy is
 * deleted. If its name matches the configured download file, it is also copied to a second folder
 * and renamed there, which sets the shared receiveFromEgas flag. Each handler replies "RECEIVED"
 * or "FAIL" from a thread-static field, so concurrent clients keep separate results.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using System.IO;
namespace AutoUpdate
{
    class ServerMulTcp
    {
        /// <summary>
        /// Each thread gets its own MessageCurrent, and the "" initializer applies only on the
        /// thread that runs the static initializer, so other handler threads start with null until
        /// HandleDevice assigns it.
        /// </summary>
        [ThreadStatic]
        public static string MessageCurrent = "";
        /// <summary>
        /// Shared by all threads and set to true here only after an update file is installed;
        /// nothing in this class sets it back.
        /// </summary>
        public static bool receiveFromEgas = false;
        private IPEndPoint endIP;
        private Socket sock; 
        /// <summary>
        /// Receive folder, which must be assigned before a client connects because HandleDevice
        /// builds every target path from it.
        /// </summary>
        public static string path;
        private ClsAppInfo clsInfo = new ClsAppInfo();
        private ClsEventLog Eventlog = new ClsEventLog();
        private ErrorLogger Errorlog = new ErrorLogger();
        /// <summary>
        /// Holds the last name parsed on the calling thread; outfNameRcvEgas returns that thread's
        /// own value, so a thread that never handled a client reads null.
        /// </summary>
        [ThreadStatic]
        private static string fName;

        public static string outfNameRcvEgas
        {
            get { return fName; }
        }

        /// <summary>
        /// Binds to every IPv4 interface on the port, then blocks inside StartListener. A bind
        /// failure is logged and the socket closed, leaving an object that does not listen.
        /// </summary>
        public ServerMulTcp(int port)
        {
            try
            {
                endIP = new IPEndPoint(IPAddress.Any, port);
                sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
                sock.Bind(endIP);
                StartListener(port);
            }
            catch (SocketException ex)
            {
                Errorlog.WriteToErrorLog("ServerMulTcp open port false", ex.Message, ex.StackTrace, ex.Source);
                sock.Close();
            }
        }

        ~ServerMulTcp()
        {

        }

        public void StartListener(int port)
        {

            try
            {
                // Each pass calls Listen again with a backlog of 100 and then waits for one
                // client.
                while (true)
                {
                    sock.Listen(100);
                    Eventlog.WriteToEventlog("Start listen, receive file from Egas", "tcp","", false);


                    Socket clientSocket = sock.Accept();  //Accept chờ có kết nối thì chạy tiếp

                    // The greeting is sent before the timeouts are set. After that, a Send or
                    // Receive blocked for over 10 s throws SocketException, which HandleDevice's
                    // catch logs before closing without a status reply.
                    clientSocket.Send(Encoding.ASCII.GetBytes("ACCEPT"));
                    clientSocket.SendTimeout = 10000;
                    clientSocket.ReceiveTimeout = 10000;

                    // One new thread per connection, so the accept loop goes straight back to
                    // waiting.
                    Thread clientThread = new Thread(new ParameterizedThreadStart(HandleDevice));
                    clientThread.Start(clientSocket);
                }
            }
            catch (SocketException ex)
            {
                Errorlog.WriteToErrorLog("Listen false", ex.Message, ex.StackTrace, ex.Source);
            }
        }

        public void HandleDevice(Object obj)
        {
            Socket clientSocket = (Socket)obj;
            try
            {
                BinaryWriter writer;

                // A single Receive copies at most 5,120,000 bytes; bigger frames arrive over
                // several reads appended to dataRev.
                byte[] buffer = new byte[5120000];

                List<byte> dataRev = new List<byte>();
                byte[] received;
                bool doneRev = false;
                // The 35 s deadline counts from the start of the handler, not from the last read.
                DateTime timeStart = DateTime.UtcNow;

                while (doneRev != true)
                {

                    // While the socket reports itself disconnected, the loop does nothing but wait
                    // for the deadline check below.
                    if (clientSocket.Connected)
                    {
                        int rec = clientSocket.Receive(buffer);
                        
                        
                        byte[] dataTemp = new byte[rec];
                        Array.Copy(buffer, dataTemp, rec);

                        dataRev.AddRange(dataTemp); //add mảng cần lấy vào đây
                        received = dataRev.ToArray(); // xuất byte
                        
                        int receivedSize = received.Length;
                        // Keeps reading while bytes still arrive before the deadline and the
                        // header is incomplete. For the name "a.bin", that needs 4 + 5 + 4 = 13
                        // bytes; BitConverter reads the lengths in machine byte order.
                        if (rec > 0 && (receivedSize < 8 || receivedSize < 8 + BitConverter.ToInt32(received, 0))
                            && DateTime.UtcNow.Subtract(timeStart).TotalMilliseconds <= 35000)
                        {
                            continue; // the name header has not all arrived yet
                        }

                        bool receiveOK = true;
                        // Example: name "a.bin" with 100 data bytes makes 113 bytes, and the frame
                        // is complete when 113 - 4 - 5 - 4 equals 100. Until then doneRev stays
                        // false and the loop reads again, keeping everything gathered so far.
                        int lenName = BitConverter.ToInt32(received, 0);  // xác định len file name
                        fName = Encoding.ASCII.GetString(received, 4, lenName);
                        int lenData = BitConverter.ToInt32(received, 4 + lenName);  //xác đinh size file total
                       
     
                        if (lenData == (receivedSize - 4 - lenName - 4))
                        {
                            doneRev = true;

                            // The name must be a bare file name so the write stays inside path.
                            if (!IsPlainFileName(fName))
                            {
                                receiveOK = false;
                                MessageCurrent = "FAIL";
                                Eventlog.WriteToEventlog("Fail Receive File from Egas", "tcp", "", false);
                            }
                            else if(File.Exists(path + "\\" + fName))
                            {
                                // The old copy is deleted first so the Append open below starts
                                // from an empty file; a failed delete rejects the transfer.
                                if (deletefile2(path + "\\" + fName))
                                {
                                    receiveOK = true;
                                }
                                else
                                {
                                    receiveOK = false;
                                    MessageCurrent = "FAIL";
                                    Eventlog.WriteToEventlog("Fail Receive File from Egas", "tcp", "", false);

                                }
                            }

                            if (receiveOK == true)
                            {
                                writer = new BinaryWriter(File.Open(path + "/" + fName, FileMode.Append));
                                writer.Write(received, 4 + lenName + 4, lenData);  //sau 4+ lenName+ 4 sẽ là data
                                writer.Close();
                                // Only the file named by outstrFileDownload is installed: copied
                                // into outresourceDownloadHandle, the old outstrFileUpdated there
                                // deleted, then the copy renamed. The delete must come first
                                // because File.Move fails when the target exists, and && skips
                                // Rename if the delete fails.
                                if(fName == clsInfo.outstrFileDownload)
                                {
                                    if (CopyFile(path + fName, clsInfo.outresourceDownloadHandle))
                                    {
                                        if (deletefile(clsInfo.outresourceDownloadHandle + clsInfo.outstrFileUpdated)
                                            && Rename(clsInfo.outresourceDownloadHandle + fName, clsInfo.outresourceDownloadHandle + clsInfo.outstrFileUpdated))
                                        {
                                            MessageCurrent = "RECEIVED";
                                            receiveFromEgas = true;
                                            Eventlog.WriteToEventlog("Receive File Update from Egas Success", "tcp", "", false);
                                        }
                                        else
                                        {
                                            // Removes the copied file so a failed install leaves
                                            // nothing under the received name in that folder.
                                            deletefile(clsInfo.outresourceDownloadHandle + fName);
                                            Eventlog.WriteToEventlog("Receive File Update from Egas Fail", "tcp", "", false);
                                            MessageCurrent = "FAIL";
                                        }
                                    }
                                    else
                                    {
                                        Eventlog.WriteToEventlog("Receive File Update from Egas Fail", "tcp", "", false);
                                        MessageCurrent = "FAIL";
                                    }
                                }
                                else
                                {
                                    MessageCurrent = "RECEIVED";
                                    Eventlog.WriteToEventlog("Receive File from Egas Success", "tcp", "", false);
                                }
                            }
                            dataRev.Clear();
                        }

                        // Checked after every read, so a frame finishing after 35 s is reported as
                        // FAIL even if it was already written.
                        if (DateTime.UtcNow.Subtract(timeStart).TotalMilliseconds > 35000)
                        {
                            doneRev = true;
                            MessageCurrent = "FAIL";
                            Errorlog.WriteToErrorLog("Timeout", "miss data","","");
                            dataRev.Clear();
                        }

                    }

                    if (DateTime.UtcNow.Subtract(timeStart).TotalMilliseconds > 35000)
                    {
                        doneRev = true;
                        MessageCurrent = "FAIL";
                        dataRev.Clear();
                        Errorlog.WriteToErrorLog("Timeout", "miss data Disconnect", "", "");
                        
                    }
                }

                // Every way out of the loop assigns MessageCurrent, so the reply is always
                // "RECEIVED" or "FAIL".
                byte[] msg = Encoding.ASCII.GetBytes(MessageCurrent);
                clientSocket.Send(msg);
                clientSocket.Close();
            }

            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("HandleDeivce tcp", ex.Message, ex.StackTrace, ex.Source);
                clientSocket.Close();
            }

        }

        /// <summary>
        /// Rejects null or empty names, invalid characters, "." and "..", and anything with a
        /// folder part: "a.bin" passes, "sub\\a.bin" fails.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "." && name != ".."
                && Path.GetFileName(name) == name;
        }

        /// <summary>
        /// A missing file counts as success; only a thrown exception returns false, logged as
        /// "DeleteFile-Tcp2".
        /// </summary>
        private bool deletefile2(string pathfile)
        {
            bool ret = true;
            try
            {
                if (File.Exists(pathfile))
                {
                    File.Delete(pathfile);
                }
            }
            catch (Exception ex)
            {
                ret = false;
                Errorlog.WriteToErrorLog("DeleteFile-Tcp2", ex.Message, ex.StackTrace, ex.Source);
            }
            return ret;
        }

        /// <summary>
        /// Returns the same object for a given filename, creating it on the first request; the
        /// dictionary belongs to the instance and has no locking of its own.
        /// </summary>
        private object GetLock(string filename)
        {
            if (!_locks.ContainsKey(filename)) _locks.Add(filename, new object());
            return _locks[filename];
        }
        private Dictionary<string, object> _locks = new Dictionary<string, object>();
        /// <summary>
        /// Same behaviour as deletefile2, with a different log tag.
        /// </summary>
        private bool deletefile(string pathfile)
        {
            bool ret = true;
            try
            {
                if (File.Exists(pathfile))
                {

                    File.Delete(pathfile);
                }
            }
            catch (Exception ex)
            {
                ret = false;
                Errorlog.WriteToErrorLog("DeleteFile-Tcp", ex.Message, ex.StackTrace, ex.Source);
            }
            return ret;
        }

        /// <summary>
        /// Any failure of File.Move, including an existing target, is logged and returns false.
        /// </summary>
        private bool Rename(string oldName, string newName)
        {
            bool ret = true;
            try
            {
                File.Move(oldName, newName);
            }
            catch (Exception ex)
            {
                ret = false;
                Errorlog.WriteToErrorLog("Rename-Tcp", ex.Message, ex.StackTrace, ex.Source);
            }
            return ret;
        }

        /// <summary>
        /// Returns true without copying when the source file or target folder is missing; only an
        /// exception gives false. path2 is concatenated directly, so it must end with a separator,
        /// as in "C:\\x\\" + "f.bin".
        /// </summary>
        private bool CopyFile(string path1, string path2)
        {
            bool ret = true;
            try
            {
                if (File.Exists(path1) && Directory.Exists(path2))
                {
                    File.Copy(path1, path2 + Path.GetFileName(path1), true);
                }
            }
            catch (Exception ex)
            {
                ret = false;
                Errorlog.WriteToErrorLog("CopyFile-tcp", ex.Message, ex.StackTrace, ex.Source);
            }
            return ret;

        }

        /// <summary>
        /// Recreates the folder tree, then copies files with overwrite, mapping each path by
        /// replacing Source with Destination. With Source "C:\\a" and Destination "D:\\b",
        /// "C:\\a\\x\\f.txt" becomes "D:\\b\\x\\f.txt". A missing Source returns true with nothing
        /// copied.
        /// </summary>
        private bool CopyAllFileinFolder(string Source, string Destination)
        {
            bool ret = true;
            try
            {
                if (Directory.Exists(Source))
                {
                    if (!Directory.Exists(Destination))
                        Directory.CreateDirectory(Destination);

                    foreach (var item in Directory.GetDirectories(Source, "*", SearchOption.AllDirectories))
                        Directory.CreateDirectory(item.Replace(Source, Destination));

                    foreach (var item in Directory.GetFiles(Source, "*.*", SearchOption.AllDirectories))
                        File.Copy(item, item.Replace(Source, Destination), true);
                }
            }
            catch (Exception ex)
            {
                ret = false;
                Errorlog.WriteToErrorLog("CopyAllFileinFolder-tcp", ex.Message, ex.StackTrace, ex.Source);
            }
            return ret;
        }
    }
}
