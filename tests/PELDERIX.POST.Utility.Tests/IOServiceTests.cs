/*
 * Tests the static IOService file helpers inside a temporary directory with a GUID in its name.
 * xUnit builds a new instance for each test, so each test gets its own directory, and Dispose
 * removes it. Most helpers return a bool and report a message through out err. Passing err as the
 * assertion message shows the cause when a call fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using PELDERIX.POST.Utility.IO;

namespace PELDERIX.POST.Utility.Tests
{
    public class IOServiceTests : IDisposable
    {
        /// <summary>
        /// The directory is not created here. Tests either create it through the helpers or on
        /// purpose, such as the CheckDirectory case that expects it to be missing.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "iosvc_" + Guid.NewGuid().ToString("N"));
        private string err;

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>
        /// The directory may not exist yet, so this also shows that CreateTxtFile makes any missing
        /// parent folders. The true argument allows overwriting.
        /// </summary>
        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(dir, name);
            Assert.True(IOService.CreateTxtFile(path, "utf-8", true, new StringBuilder(text), out err), err);
            return path;
        }

        [Fact]
        public void CheckDirectoryCreatesOnlyWhenAsked()
        {
            // With create false, a missing directory gives false. With true, the directory is
            // created, including a nested path whose segment contains a dot.
            Assert.False(IOService.CheckDirectory(dir, false, out err));
            Assert.True(IOService.CheckDirectory(dir, true, out err));
            Assert.True(Directory.Exists(dir));
            string dotted = Path.Combine(dir, "john.doe", "new");
            Assert.True(IOService.CheckDirectory(dotted, true, out err));
            Assert.True(Directory.Exists(dotted));
        }

        [Fact]
        public void TextFilesAreWrittenReadAndNotOverwrittenUnlessAllowed()
        {
            string path = WriteFile(Path.Combine("john.doe", "v1.2", "a.txt"), "line1\nline2");
            // Writing to an existing file with overwrite false fails and reports the
            // not-overwritable message.
            Assert.False(IOService.CreateTxtFile(path, Encoding.UTF8, false, new StringBuilder("other"), out err));
            Assert.Equal("檔案已存在,但不支援複寫", err);

            string[] lines;
            // Text written with "\n" is read back as two lines, and a missing file gives false.
            Assert.True(IOService.ReadAllLines(path, Encoding.UTF8, out lines, out err));
            Assert.Equal(new[] { "line1", "line2" }, lines);
            Assert.False(IOService.ReadAllLines(Path.Combine(dir, "none.txt"), Encoding.UTF8, out lines, out err));
        }

        [Fact]
        public void FilesAreCopiedMovedRenamedAndDeleted()
        {
            string src = WriteFile("a.txt", "A");
            string copy = Path.Combine(dir, "r.1", "b.txt");
            // CopyFile creates the missing destination folder, then refuses a second copy when
            // overwrite is false. CopyFileToFolder keeps the source file name. A missing source
            // reports the source-missing message.
            Assert.True(IOService.CopyFile(src, copy, false, out err), err);
            Assert.False(IOService.CopyFile(src, copy, false, out err));
            Assert.True(IOService.CopyFileToFolder(src, Path.Combine(dir, "folder"), false, out err), err);
            Assert.True(IOService.IsExists(Path.Combine(dir, "folder", "a.txt")));
            Assert.False(IOService.CopyFile(Path.Combine(dir, "none.txt"), copy, true, out err));
            Assert.Equal("來源檔案不存在", err);

            string moved = Path.Combine(dir, "moved.txt");
            Assert.True(IOService.MoveFile(src, moved, false, out err), err);
            Assert.False(IOService.IsExists(src));

            // ReName refuses an existing destination unless overwrite is true. The content "A"
            // survives the move and the rename.
            Assert.False(IOService.ReName(moved, copy, false, out err));
            Assert.Equal("目的檔案已存在", err);
            Assert.True(IOService.ReName(moved, copy, true, out err), err);
            Assert.Equal("A", File.ReadAllText(copy));

            // DeleteFile returns true once, then false when the file is already gone.
            Assert.True(IOService.DeleteFile(copy));
            Assert.False(IOService.DeleteFile(copy));
        }

        [Fact]
        public void FilesAreZippedAndUnzipped()
        {
            string a = WriteFile("a.txt", "A");
            string b = WriteFile("b.txt", "B");
            string zip = Path.Combine(dir, "all.zip");
            Assert.True(IOService.CompressByFile(a, Path.Combine(dir, "one.zip"), out err), err);
            // One missing input fails the whole archive, and the error names that file.
            Assert.False(IOService.CompressByFiles(new[] { a, Path.Combine(dir, "none.txt") }, zip, true, out err));
            Assert.Contains("none.txt", err);
            Assert.True(IOService.CompressByFiles(new[] { a, b }, zip, true, out err), err);

            string outDir = Path.Combine(dir, "out");
            // Extraction restores entries under their original names. A missing zip gives false.
            Assert.True(IOService.DecompressAllFile(zip, outDir, out err), err);
            Assert.Equal("B", File.ReadAllText(Path.Combine(outDir, "b.txt")));
            Assert.False(IOService.DecompressAllFile(Path.Combine(dir, "none.zip"), outDir, out err));
        }

        [Fact]
        public void SplitPartsMergeBackInPartNumberOrder()
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "data.bin");
            // The byte pattern changes along the file, so parts merged in the wrong order would
            // not equal the original.
            byte[] data = Enumerable.Range(0, 12500).Select(i => (byte)(i * 7 / 1000 + i)).ToArray();
            File.WriteAllBytes(path, data);
            string parts = Path.Combine(dir, "parts");
            // 12,500 bytes split with size 1 gives 13 parts, so one unit holds between 962 and
            // 1,041 bytes (12 × unit < 12,500 ≤ 13 × unit). Size 20 exceeds the file, so it gives
            // 1 part. A missing source returns -1.
            Assert.Equal(13, IOService.SplitFile(path, 1, parts));
            Assert.Equal(1, IOService.SplitFile(path, 20, parts));
            Assert.Equal(-1, IOService.SplitFile(Path.Combine(dir, "none.bin"), 1));

            string merged = Path.Combine(dir, "merged.bin");
            // The wildcard picks up data.bin.1 to data.bin.13. As text, data.bin.10 sorts before
            // data.bin.2, so an exact byte match shows the parts were joined in numeric order.
            Assert.True(IOService.MergeFile(parts, "data.bin.*", merged, false, out err), err);
            Assert.Equal(data, File.ReadAllBytes(merged));

            string[] files = Enumerable.Range(1, 13).Select(i => Path.Combine(parts, "data.bin." + i)).ToArray();
            // After this merge with true the part files are deleted. The repeated call with false
            // then fails, because the parts are gone and the target already exists.
            Assert.True(IOService.MergeFile(files, merged, true, out err), err);
            Assert.Equal(data, File.ReadAllBytes(merged));
            Assert.False(IOService.IsExists(files[0]));
            Assert.False(IOService.MergeFile(files, merged, false, out err));
        }

        [Fact]
        public void PathHelpersAndPermissions()
        {
            // GetDir returns "" for null and returns a bare file name unchanged.
            Assert.Equal("", IOService.GetDir(null));
            Assert.Equal("a.txt", IOService.GetDir("a.txt"));
            // IsFloppy goes by the drive letter, true for a: and false for C:.
            Assert.True(IOService.IsFloppy(@"a:\data.txt"));
            Assert.False(IOService.IsFloppy(@"C:\data.txt"));

            string path = WriteFile("a.txt", "A");
            var info = new IOService.GFileInfo(path);
            // GFileInfo reports the name, the extension with its dot, existence and the floppy
            // flag for the path.
            Assert.Equal("a.txt", info.Name);
            Assert.Equal(".txt", info.Extension);
            Assert.True(info.Exists);
            Assert.False(info.IsFloppy);

            // A freshly written file gives 7 with no second argument, and 2 when 2 is passed.
            Assert.Equal(7, IOService.CheckIOPermission(path));
            Assert.Equal(2, IOService.CheckIOPermission(path, 2));
        }
    }
}
