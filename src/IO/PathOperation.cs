/*
 * Defines error categories for file and folder operations, and a struct that carries an error
 * message, its category and the caught exception.
 */
using System;
using PELDERIX.POST.Utility;

namespace PELDERIX.POST.Utility.IO
{
    /// <summary>
    /// 檔案錯誤屬性
    /// </summary>
    public enum IOErrorAttribute
    {
        CreateFolderError = 0,
        FolderNotExists = 1,
        SourceFileNotExists = 2,
        DestFileIsExists = 3
    }
    /// <summary>
    /// 檔案錯誤類別
    /// </summary>
    public struct IOError
    {
        public string ErrorMsg;
        public IOErrorAttribute IOErrAttr;
        public Exception IOErrorEx;
    }
}
