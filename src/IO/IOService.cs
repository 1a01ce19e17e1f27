/*
 * Static file helpers for folder checks, permission tests, zip packing and unpacking, copying,
 * moving and renaming, text reading and writing, and splitting a file into numbered parts and
 * merging them back. Most public methods report their outcome as a bool plus an out ErrorMsg;
 * SplitFile returns a part count or -1 instead. Copy, move and copy-to-folder all funnel into the
 * private CopyFile, which like CreateTxtFile relies on CheckDirectory to create a missing folder,
 * while CompressByFiles and MergeFile clear their target with DeleteFile first. SplitFile's
 * default part names, name.1, name.2 and so on, are the ones MergeFile's folder overload sorts
 * back into sequence.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Permissions;
using System.Security;
using System.Text.RegularExpressions;

using System.Web;
using System.IO.Compression;

namespace PELDERIX.POST.Utility.IO
{
    /// <summary>
    /// File IO Service
    /// </summary>
    public class IOService
    {


        /// <summary>
        /// check folder is exist ,and auto create folder
        /// </summary>
        /// <param name="FolderPath">PathFileName</param>
        /// <param name="IsAutoCreateFolder"> whether it should be auto create folder</param>
        /// <param name="ErrorMsg">MsgError</param>
        /// <returns>whether it file exist</returns>
        public static bool CheckDirectory(string FolderPath, bool IsAutoCreateFolder, out string ErrorMsg)
        {
            // Starts true so a folder that already exists succeeds with an empty ErrorMsg.
            bool result = true;
            ErrorMsg = string.Empty;
            //將FileName方向取BasePath,不處理UNC路徑
            if (Path.GetFileName(FolderPath).Contains(".")==true)
                FolderPath = new FileInfo(FolderPath).DirectoryName;

            // By now a path whose last segment contains a dot, such as C:\data\out.txt, has been
            // cut to its folder C:\data; a dotted folder name like C:\data\v1.2 without a trailing
            // separator is cut the same way, to C:\data.
            if (!Directory.Exists(FolderPath))
            {
                // A missing folder fails with an empty ErrorMsg when creation is not allowed; a
                // creation error fails with the exception's message.
                if (IsAutoCreateFolder)
                {
                    try
                    {

                        Directory.CreateDirectory(FolderPath);
                        result = true;
                    }
                    catch (IOException ioex)
                    {
                        ErrorMsg = ioex.Message;
                        result = false;
                    }
                    catch (Exception ex)
                    {
                        ErrorMsg = ex.Message;
                        result = false;
                    }
                }
                else
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Check I/O Permission
        /// </summary>
        /// <param name="Path">PathFile</param>
        /// <param name="LimitPermission">check permission,1=Discovery 2=Read 4=Write</param>
        /// <returns>permission</returns>
        public static int CheckIOPermission(string Path, int LimitPermission = 7)
        {
            int checkPassCount = 0;

            // Permissions are tested on the folder that holds Path, not on the file itself.
            Path = new FileInfo(Path).DirectoryName;
            // LimitPermission is a bit mask and the result holds the bits that passed, e.g. asking
            // 7 when discovery and read are granted but write is not gives 1+2=3; asking 4 gives 0
            // or 4.
            if ((LimitPermission & 1) == 1)
                checkPassCount += (CheckIOPermission(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, Path)) ? 1 : 0);

            if ((LimitPermission & 2) == 2)
                checkPassCount += (CheckIOPermission(new FileIOPermission(FileIOPermissionAccess.Read, Path)) ? 2 : 0);

            if ((LimitPermission & 4) == 4)
                checkPassCount += (CheckIOPermission(new FileIOPermission(FileIOPermissionAccess.Write, Path)) ? 4 : 0);

            return checkPassCount;
        }


        /// <summary>
        /// Compress a file  to zip
        /// </summary>
        /// <param name="FileName">need to be compressed filename</param>
        /// <param name="ZipFileName">out new filename</param>
        /// <returns>whether it is compress fail</returns>
        public static bool CompressByFile(string FileName, string ZipFileName, out string ErrorMsg)
        {
            // A single missing file stops the packing with an error, because IsErrorStop is passed
            // as true.
            return CompressByFiles(new string[] { FileName }, ZipFileName,true, out ErrorMsg);
        }

        /// <summary>
        /// Compress a list file to zip
        /// </summary>
        /// <param name="SourceFileName">need to be compressed filename</param>
        /// <param name="ZipFileName">out new filename</param>
        /// <param name="IsErrorStop">when a non-existent file, only whether to continue execution</param>
        /// <returns>whether it is compress fail</returns>
        public static bool CompressByFiles(string[] SourceFileName, string ZipFileName,bool IsErrorStop, out string ErrorMsg)
        {
            bool result = false;
            ErrorMsg = "";
            try
            {
                // An old archive with the target name is removed first, so the result never builds
                // on a previous zip.
                IOService.DeleteFile(ZipFileName);
                using (FileStream fs = File.Create(ZipFileName))
                {
                    using (ZipArchive za=new ZipArchive(fs, ZipArchiveMode.Create))
                    {
                        foreach (string sf in SourceFileName)
                        {
                            // Each existing file is stored at the archive root under its bare
                            // name, with no folder path.
                            if (File.Exists(sf))
                            {
                                FileInfo fi = new FileInfo(sf);
                                za.CreateEntryFromFile(fi.FullName,
                                    fi.Name);
                                // result turns true once any file is packed; with IsErrorStop
                                // false, missing files are skipped silently, so an all-missing or
                                // empty list returns false with an empty ErrorMsg.
                                result = true;
                            }
                            else
                            {
                                if (IsErrorStop)
                                {
                                    // Stopping leaves the entries packed so far in the archive
                                    // file while still reporting failure.
                                    result = false;
                                    ErrorMsg = string.Format("{0}檔案不存在",sf);
                                    break;
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                ErrorMsg = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Copy file
        /// </summary>
        /// <param name="SourceFile">SpurcePath FileName</param>
        /// <param name="DestFile">need to  create  EntirePath FileName</param>
        /// <param name="IsOverWrite">whether it is overwrite mode, true force copy file,false None</param>
        /// <param name="ErrorMsg">ErrorMessage</param>
        /// <returns></returns>
        public static bool CopyFile( string SourceFile, string DestFile,bool IsOverWrite, out string ErrorMsg)
        {
            // Public copies always allow the destination folder to be created and never remove the
            // source.
            return CopyFile(SourceFile, DestFile, true, IsOverWrite, false,out ErrorMsg);
        }


        public static bool CopyFileToFolder(string SourceFile, string DestFolder, bool IsOverWrite, out string ErrorMsg)
        {
            FileInfo srcFileInfo = new System.IO.FileInfo(SourceFile);
            //自動取出檔案名稱後，再組合路徑
            string destFilename= Path.Combine(DestFolder, srcFileInfo.Name);
            // The destination keeps the source's file name inside DestFolder, e.g. C:\in\a.txt
            // with D:\out gives D:\out\a.txt.
            return CopyFile(SourceFile, destFilename,IsOverWrite, out ErrorMsg);
        }

        /// <summary>
        /// Create TXT File
        /// </summary>
        /// <param name="FileName">PathFile Name</param>
        /// <param name="Encodeing">txtfile's Encodeing</param>
        /// <param name="IsOverWrite">IsOverWrite</param>
        /// <param name="Data">Data array</param>
        /// <param name="ErrorMsg">Message</param>
        /// <returns></returns>
        public static bool CreateTxtFile(string FileName, string Encodeing, bool IsOverWrite, StringBuilder Data, out string ErrorMsg)
        {
            // Encoding.GetEncoding throws for an unknown name before the other overload's error
            // handling runs, so that case reaches the caller as an exception rather than in
            // ErrorMsg.
            Encoding txtCoding = Encoding.GetEncoding(Encodeing);
            return CreateTxtFile(FileName, txtCoding, IsOverWrite, Data, out ErrorMsg);
        }

        /// <summary>
        /// Create Txt file for *.inf
        /// </summary>
        /// <param name="FileName">Filename</param>
        /// <param name="IsOverWrite">IsOverWrite</param>
        /// <param name="Data">Data</param>
        /// <param name="ErrorMsg">ErrorMsg</param>
        /// <returns></returns>
        public static bool CreateTxtFile(string FileName,Encoding txtCoding, bool IsOverWrite, StringBuilder Data, out string ErrorMsg)
        {
            bool result = false;
            FileInfo fi = new FileInfo(FileName);
            // An existing file is replaced only when IsOverWrite is set; otherwise the method
            // returns false with a message and leaves the file untouched.
            if (fi.Exists && !IsOverWrite)
                ErrorMsg = "檔案已存在,但不支援複寫";
            else
            {
                // Creates the missing folder before writing; a failure there returns its message
                // without writing. The trailing separator keeps a dotted folder name from being
                // read as a file name.
                if (CheckDirectory(fi.DirectoryName + Path.DirectorySeparatorChar, true, out ErrorMsg))
                {
                    try
                    {
                        // WriteAllText replaces the whole file using the given Encoding, including
                        // whatever preamble that Encoding object defines.
                        System.IO.File.WriteAllText(FileName, Data.ToString(), txtCoding);
                        result = true;
                    }
                    catch (Exception ex)
                    {
                        ErrorMsg = ex.Message;
                    }
                }
            }
            return result;
        }

        public static bool ReadAllLines(string FileName, Encoding coding, out string[] Data, out string ErrorMsg)
        {
            bool result = false;
            // A missing file returns false with Data null and ErrorMsg left empty; only a read
            // error fills ErrorMsg.
            Data = null;
            ErrorMsg = "";
            if (System.IO.File.Exists(FileName))
            {
                try
                {
                    Data = System.IO.File.ReadAllLines(FileName, coding);
                    result = true;
                }
                catch (Exception ex)
                {
                    ErrorMsg = ex.Message;
                }

            }
            return result;

        }


 

        /// <summary>
        ///  Uncompress all file to Path 
        /// </summary>
        /// <param name="ZipFileName">*.zip Filename</param>
        /// <param name="ExtractPath">Extract Path</param>
        /// <param name="ErrorMsg">Error Msg</param>
        /// <returns></returns>
        public static bool DecompressAllFile(string ZipFileName, string ExtractPath, out string ErrorMsg)
        {
            ErrorMsg = "";
            bool result = false;
            if (System.IO.File.Exists(ZipFileName))
            {
                // The target folder is created if needed before the archive is opened.
                try
                {
                    //check path exist
                    if (!System.IO.Directory.Exists(ExtractPath))
                        System.IO.Directory.CreateDirectory(ExtractPath);

                    using (ZipArchive za= ZipFile.OpenRead(ZipFileName))
                    {
                        foreach (var file in za.Entries)
                        {
                            // Folder entries have an empty Name and are skipped, and no subfolders
                            // are recreated: every file entry goes straight into ExtractPath under
                            // its bare name, overwriting an existing file, so two entries with the
                            // same name in different archive folders leave only the later one.
                            if (string.IsNullOrEmpty(file.Name))
                                continue;

                            //取出全檔名 
                            file.ExtractToFile(
                               Path.Combine(ExtractPath, file.Name), true);
                        }
                    }
                    // Reached only when every entry was extracted; a failure midway keeps the
                    // files already written and returns the exception's message.
                    result = true;
                }
                catch (Exception ex)
                {
                    ErrorMsg = ex.Message;
                }
            }
            else
                ErrorMsg = "找不到檔案";

            return result;
        }


        /// <summary>
        /// Delete File
        /// </summary>
        /// <param name="FileName">PathFileName</param>
        /// <returns></returns>
        public static bool DeleteFile( string FileName)
        {
            // Returns whether the file existed; the delete is not wrapped here, so a locked or
            // protected file throws to the caller.
            bool fileExist = true;

            FileInfo tfi = new FileInfo(FileName);

            if (tfi.Exists)
                tfi.Delete();
            else
                fileExist = false;

            return fileExist;

        }

        /// <summary>
        /// 檢查檔案是否存在
        /// </summary>
        /// <param name="FileName">哪詳細的路徑檔名</param>
        /// <returns>Y=exist，N=nonexist</returns>
        public static bool IsExists(string FileName)
        {
            return System.IO.File.Exists(FileName);
        }

        /// <summary>
        /// 檔案為分拆成N段，將N段檔名陣列合併回結果 
        /// </summary>
        /// <param name="SourceFolder">來源路徑</param>
        /// <param name="MergeFileName">合併檔的原始路徑</param>
        /// <param name="SaveNewName">目的合併的全名</param>
        /// <param name="IsDeleteSoruceFile">是否合併成功後，刪除來源檔；false=不刪除</param>
        /// <param name="ErrorMsg">錯誤訊息</param>
        /// <returns>是否成功，Y=No ,N=Error</returns>
        public static bool MergeFile(string SourceFolder, string MergeFileName, string SaveNewName, bool IsDeleteSoruceFile, out string ErrorMsg)
        {
            ErrorMsg = "";
            DirectoryInfo DI = new DirectoryInfo(SourceFolder);
            // MergeFileName is a search pattern; the parts are merged in part-number order, which
            // is a shorter name first, then by name (data.bin.2 before data.bin.10).
            FileInfo[] FI = DI.GetFiles(MergeFileName).OrderBy(r => r.Name.Length).ThenBy(r => r.Name, StringComparer.Ordinal).ToArray();
            // Full paths in the sorted order are handed to the array overload, which does the
            // merging and the optional deletion.
            string[] mergeFile = FI.Select(r => r.FullName).ToArray();
            return MergeFile(mergeFile, SaveNewName, IsDeleteSoruceFile, out ErrorMsg);
        }

        /// <summary>
        /// 取出路徑中的目錄；不含「\」時，原樣回傳
        /// </summary>
        /// <param name="FilePath">路徑檔名</param>
        /// <returns>目錄名稱</returns>
        public static string GetDir(string FilePath)
        {
            string result = "";
            if (!string.IsNullOrEmpty(FilePath))
            {
                // Only a backslash marks a folder, so a bare name such as a.txt, or one using
                // forward slashes, comes back unchanged, while C:\x\a.txt gives C:\x; null or
                // empty gives an empty string.
                if (FilePath.Count(r => r == '\\') < 1)
                    result = FilePath;
                else
                {
                    FileInfo fi = new FileInfo(FilePath);
                    result = fi.DirectoryName;
                }
            }
            return result;
        }

        /// <summary>
        /// 判斷是否為磁碟機
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool IsFloppy(string FileName)
        {
            bool result = false;
            // Matches a path that, upper-cased, starts with A:\ so a:\file and A:\dir\x both
            // count, but A: alone does not.
            if (!string.IsNullOrEmpty(FileName))
                result = Regex.IsMatch(FileName.ToUpper(), @"^(A:\\)");

            return result;
        }

        /// <summary>
        /// 檔案為分拆成N段，將N段合併回結果 
        /// </summary>
        /// <param name="SourceFile">來源檔名陣列</param>
        /// <param name="SaveNewName">目的合併的全名</param>
        /// <param name="IsDeleteSoruceFile">是否合併成功後，刪除原始檔；false=不刪除</param>
        /// <param name="ErrorMsg">錯誤訊息</param>
        /// <returns>是否成功，Y=No ,N=Error</returns>
        public static bool MergeFile(string[] SourceFile, string SaveNewName, bool IsDeleteSoruceFile, out string ErrorMsg)
        {
            ErrorMsg = "";
            try
            {
                //刪除目的檔名
                DeleteFile(SaveNewName);
                // OpenWrite does not truncate, so the preceding delete keeps a longer old file
                // from leaving stray bytes past the merged data; parts are appended in array
                // order.
                using (FileStream fs = System.IO.File.OpenWrite(SaveNewName))
                {
                    for (int i = 0; i < SourceFile.Length; i++)
                    {
                        // The first missing part stops the merge with its name in ErrorMsg; parts
                        // already written stay in the target file and no source is deleted.
                        if (System.IO.File.Exists(SourceFile[i]))
                        {
                            FileInfo fi = new FileInfo(SourceFile[i]);

                            // Each part is read whole into memory before being appended.
                            byte[] bytes = FileToByteArray(fi.FullName);

                            fs.Write(bytes, 0, bytes.Length);

                        }
                        else
                        {
                            ErrorMsg = string.Format("找不到檔案{0}", SourceFile[i]);
                            break;
                        }
                    }
                    fs.Close();
           
                }

                // Sources are deleted only when no part was missing and nothing threw, and success
                // is judged solely by ErrorMsg being empty.
                if (string.IsNullOrEmpty(ErrorMsg) && IsDeleteSoruceFile)
                {
                    //執行成功後，刪除來源檔
                    for (int i = 0; i < SourceFile.Length; i++)
                        System.IO.File.Delete(SourceFile[i]);
                }

            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
            }
            return (string.IsNullOrEmpty(ErrorMsg));
        }

        /// <summary>
        /// 取出解合併後的結果
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static byte[] FileToByteArray(string fileName)
        {
            byte[] buff = null;
            using (FileStream fs = System.IO.File.OpenRead(fileName))
            {
                BinaryReader br = new BinaryReader(fs);
                // The buffer size comes from the file length, and the whole file is read in one
                // ReadBytes call.
                long numBytes = new FileInfo(fileName).Length;
                buff = br.ReadBytes((int)numBytes);
            }
            return buff;
        }

       

        /// <summary>
        /// 移動檔案
        /// </summary>
        /// <param name="SourceFile">原始檔名</param>
        /// <param name="DestFile">目的檔名</param>
        /// <param name="IsOverWrite">true force copy file,false None</param>
        /// <param name="ErrorMsg">錯誤訊息</param>
        /// <returns></returns>
        public static bool MoveFile( string SourceFile, string DestFile,bool IsOverWrite, out string ErrorMsg)
        {
            // A move is a copy followed by deleting the source, so if the copy fails the source
            // stays in place.
            return CopyFile(SourceFile, DestFile,true,IsOverWrite, true, out ErrorMsg);
        }

       
        /// <summary>
        /// 更改檔名
        /// </summary>
        /// <param name="SourceName">原始檔名</param>
        /// <param name="NewName">更改的檔名</param>
        /// <param name="IsDeleteDestFile"> force copy file,false None</param>
        /// <param name="ErrorMsg">錯誤訊息</param>
        /// <returns></returns>
        public static bool ReName(string SourceName,string NewName, bool IsDeleteDestFile,out string ErrorMsg)
        {
            ErrorMsg = "";
            bool result = false;
            // A missing source fails before the target is touched.
            if (System.IO.File.Exists(SourceName))
            {
                //檔案存在，但允許刪除，判斷若目的檔名後，則刪除舊的檔
                try
                {
                    //delete the destFile
                    if (IsDeleteDestFile)
                        DeleteFile(NewName);

                    // With IsDeleteDestFile false, an existing target fails with a message instead
                    // of being replaced.
                    if (!System.IO.File.Exists(NewName))
                    {
                        FileInfo sourceFI = new FileInfo(SourceName);
                         //Move file
                        sourceFI.MoveTo(NewName);
                        result = true;
                    }
                    else
                        ErrorMsg = "目的檔案已存在";
                }
                catch (Exception ex) {
                    ErrorMsg = ex.Message;
                }
            }
            else
                ErrorMsg = "檔案不存在";
            return result;
        }				
        
      
        
        /// <summary>
        /// 將一個檔按指定大小拆包
        /// </summary>
        /// <param name="SourceFile">原始檔名</param>
        /// <param name="FileSize">每包大小，單位為 1000 bytes</param>
        /// <param name="DestPath">將拆包的目的路徑是哪裡，預設是原始檔的目錄下</param>
        /// <param name="SplitFileName">將拆包後的檔名型態是哪一類，預設是原始檔名 + .{0}，所以會是 *.??.{0}</param>
        /// <param name="IsDelSourceFile">是否將原始檔刪除</param>
        /// <returns>若回傳值>0，則是拆成幾包；反之，為失敗</returns>
        public static int SplitFile(string SourceFile, int FileSize ,string DestPath="", string SplitFileName="",bool IsDelSourceFile=false)
        {
            // Returns the number of parts, 1 when the file already fits and no parts are written,
            // or -1 when the source is missing or any step throws.
            int splitcount = 0;
            if (System.IO.File.Exists(SourceFile))
            {
                try
                {


                    FileInfo finfo = new FileInfo(SourceFile);
                    // Parts go next to the source unless DestPath is given, in which case that
                    // folder is created if missing.
                    if (string.IsNullOrEmpty(DestPath))
                        DestPath = finfo.DirectoryName;
                    else
                        if (!Directory.Exists(DestPath))
                            Directory.CreateDirectory(DestPath);

                    // SplitFileName is a format string whose {0} receives the part number counted
                    // from 1; the default turns data.bin into data.bin.1, data.bin.2 and so on,
                    // and a name without {0} gives every part the same file name.
                    if (string.IsNullOrEmpty(SplitFileName))
                        SplitFileName =  finfo.Name + ".{0}";

                    // FileSize counts units of 1000 bytes, e.g. FileSize 1 with a 2500-byte file
                    // gives ceil(2500/1000)=3 parts of 1000, 1000 and 500 bytes.
                    int outBytes = FileSize * 1000;
                    using (System.IO.FileStream fs = new System.IO.FileStream(SourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        if (fs.Length > outBytes)
                        {
                            //檔案比預計拆分大，才需要拆分檔案
                            int times = (int)Math.Ceiling((double)fs.Length / outBytes);
                            byte[] buffer;
                            for (int i = 0; i < times; i++)
                            {
                                // A fresh full-size buffer per part; after the read it is shrunk
                                // to the bytes actually read, so only the last part can be
                                // shorter.
                                buffer = new byte[outBytes];
                                int number = 0;
                                string DestFileName = Path.Combine(DestPath, string.Format(SplitFileName, (i + 1).ToString()));
                                if ((number = fs.Read(buffer, 0, outBytes)) > 0)
                                {
                                    if (File.Exists(DestFileName))
                                        File.Delete(DestFileName);

                                    //因為read會回傳一個整數，表示目前真正剩餘的檔案大小，所以需要*調整陣列的大小
                                    Array.Resize<byte>(ref buffer, number);
                                    File.WriteAllBytes(DestFileName, buffer);
                                }
                            }
                            // The count is the computed number of parts, not a tally of files
                            // written.
                            splitcount = times;
                        }
                        else
                            //實際檔案不大於分配檔，所以不需拆分檔案
                            splitcount = 1;
                        fs.Close();
                    }
                }
                catch (Exception)
                {
                    // Any exception, including one from creating DestPath, yields -1; parts
                    // written before it remain on disk.
                    splitcount = -1;
                }

            }
            else
                splitcount = -1;
            return splitcount;
        }



        /// <summary>
        /// 檢查I/O 權限
        /// </summary>
        /// <param name="ioPermission">Permission</param>
        /// <returns></returns>
        private static bool CheckIOPermission(FileIOPermission ioPermission)
        {
            //Check IO permission
            if (SecurityManager.IsGranted(ioPermission))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Copy File/Move File
        /// </summary>
        /// <param name="SourceFile">原始檔名</param>
        /// <param name="DestFile">目的檔名</param>
        /// <param name="IsAutoCreateFolder">自動要創目的檔目錄</param>
        /// <param name="IsOverWrite">IsOverWrite</param>
        /// <param name="IsDeleteSourceFile">是否刪除原來檔名</param>
        /// <param name="ErrorMsg">ErrorMessage</param>
        /// <returns>whether it is executing ok</returns>
        private static bool CopyFile( string SourceFile, string DestFile, bool IsAutoCreateFolder, bool IsOverWrite, bool IsDeleteSourceFile, out string ErrorMsg)
        {
            bool result = false;

                //使用FileInfo 取出原始的路徑及檔名
                FileInfo fi = new System.IO.FileInfo(SourceFile);

                //default error message
                ErrorMsg = "";

                //檢查原始路徑是否存在，否則代表沒有檔案可copy or move 
                if (fi.Directory.Exists)
                {
                    //且原始檔名存在
                    if (fi.Exists)
                    {
                        // Reached only when both the source folder and the source file exist; the
                        // destination's folder is checked next, and a missing one is an error
                        // unless IsAutoCreateFolder is set.
                        FileInfo tofi = new System.IO.FileInfo(DestFile);

                        //如果目的檔案是不存在，及不指定自動建目錄，則顯示錯誤訊息，否則建立目的路徑
                        if (!tofi.Directory.Exists)
                        {
                            // When CheckDirectory fails its message lands in ErrorMsg, which keeps
                            // the copy below from running.
                            if (!IsAutoCreateFolder)
                                ErrorMsg = "目的路徑不存在";
                            else
                                CheckDirectory(tofi.DirectoryName + Path.DirectorySeparatorChar, true, out ErrorMsg);

                        }

                        //無錯誤訊息，則開始COPY or Move file
                        if (string.IsNullOrEmpty(ErrorMsg))
                        {
                            try
                            {
                                // File.Copy refuses an existing destination unless IsOverWrite is
                                // true, and that error is returned as the message.
                                System.IO.File.Copy(SourceFile, DestFile, IsOverWrite);

                                //Move file
                                if (IsDeleteSourceFile)
                                    System.IO.File.Delete(SourceFile);

                                result = true;
                            }
                            catch (Exception ex)
                            {
                                ErrorMsg = ex.Message;
                            }
                        }
                    }
                    else
                        ErrorMsg = "來源檔案不存在";
                }
                else
                    ErrorMsg = "來源目錄不存在";

            return result;
        }

             /// <summary>
        /// SQL injection
        /// </summary>
        /// <param name="input">Sql String</param>
        /// <returns></returns>
        private static string ProtectSQLInjection(string input)
        {
            string safestring;
            safestring = System.Web.HttpUtility.HtmlEncode(input);

            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "'", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "%", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "--", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "<", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, ">", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "\"", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "&", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "&lt;", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "&gt;", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "&#39;", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "&quot;", string.Empty);
            safestring = System.Text.RegularExpressions.Regex.Replace(safestring, "&amp;", string.Empty);
            return System.Web.HttpUtility.HtmlDecode(safestring);
        }




        /// <summary>
        /// 自訂FileInfo
        /// </summary>
        public class GFileInfo
        {

            /// <summary>
            /// Holds the FileInfo built once in the constructor; it is not refreshed here, so later
            /// changes on disk may not show in Exists.
            /// </summary>
            private FileInfo _info;


            /// <summary>
            /// 檔案名稱
            /// </summary>
            public string Name
            {
                get { return _info.Name; }
            }

            /// <summary>
            /// 副檔名
            /// </summary>
            public string Extension
            {
                get { return _info.Extension; }
            }

            /// <summary>
            /// 是否為磁碟機
            /// </summary>
            public bool IsFloppy
            {
                get
                {
                    // Checks the folder part, upper-cased, for a leading A:\ in the same way as
                    // the static IsFloppy.
                    return Regex.IsMatch(_info.DirectoryName.ToUpper(), @"^(A:\\)");
                }
            }

            /// <summary>
            /// 是否存在
            /// </summary>
            public bool Exists
            {
                get { return _info.Exists; }
            }

            /// <summary>
            /// 完整檔名
            /// </summary>
            public string FullName
            {
                get { return _info.FullName; }
            }

            /// <summary>
            /// Ctor
            /// </summary>
            /// <param name="FileName">完整檔名</param>
            public GFileInfo(string FileName)
            {
                // The file need not exist; FileInfo only records the path.
                _info = new FileInfo(FileName);
            }
        }

    }
}
