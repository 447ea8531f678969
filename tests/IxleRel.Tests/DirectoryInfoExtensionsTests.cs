/*
 * Builds a throwaway temp tree that holds a read-only file, and checks that RecursiveDelete
 * removes all of it, or with true only its contents, and that a missing folder raises no error.
 */
using System;
using System.IO;
using EACommon.Utils;
using Xunit;

namespace IxleRel.Tests
{
    public class DirectoryInfoExtensionsTests
    {
        private static DirectoryInfo MakeTree()
        {
            var root = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            Directory.CreateDirectory(Path.Combine(root.FullName, "a", "b"));
            string readOnlyFile = Path.Combine(root.FullName, "a", "b", "locked.dat");
            File.WriteAllText(readOnlyFile, "x");
            // The read-only attribute checks that the delete still gets through such a file.
            File.SetAttributes(readOnlyFile, FileAttributes.ReadOnly);
            File.WriteAllText(Path.Combine(root.FullName, "top.dat"), "x");
            return root;
        }

        [Fact]
        public void DeletesTheWholeTree()
        {
            var root = MakeTree();

            root.RecursiveDelete();

            Assert.False(Directory.Exists(root.FullName));
        }

        [Fact]
        public void KeepParentLeavesTheFolderEmpty()
        {
            var root = MakeTree();

            root.RecursiveDelete(true);

            Assert.True(Directory.Exists(root.FullName));
            Assert.Empty(Directory.GetFileSystemEntries(root.FullName));
            // The kept root is removed here by hand.
            root.Delete();
        }

        [Fact]
        public void MissingFolderIsNoError()
        {
            // The test passes as long as no exception is thrown.
            new DirectoryInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).RecursiveDelete();
        }
    }
}
